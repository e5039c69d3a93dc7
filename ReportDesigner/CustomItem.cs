/*
 * Pairs a stored value with display text; list controls show Text, because ToString returns it.
 */
using DevExpress.XtraEditors.Repository;

namespace ReportDesigner {
    public class CustomItem {
        public string Value { get; set; }
        public string Text { get; set; }

        public override string ToString() {
            return Text;
        }

        public CustomItem(string value, string text) {
            Value = value;
            Text = text;
        }
    }
}
