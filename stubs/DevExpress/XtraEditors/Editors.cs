// Stand-in for DevExpress.XtraEditors (DevExpress is served by no registry): the forms, buttons,
// labels and editors that the Report Designer uses, over System.Windows.Forms.
using System;
using System.Linq;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public class XtraForm : Form {}

    public class XtraUserControl : UserControl {}

    public class LabelControl : Label
    {
        public LabelControl()
        {
            AutoSize = true;
        }
    }

    public class AppearanceOptions
    {
        readonly Action changed;
        bool useFont;

        internal AppearanceOptions(Action changed)
        {
            this.changed = changed;
        }

        public bool UseFont
        {
            get { return useFont; }
            set { useFont = value; changed(); }
        }
    }

    /// <summary>A button's look; its font applies once Options.UseFont is set.</summary>
    public class AppearanceObject
    {
        readonly Control owner;
        Font font;

        internal AppearanceObject(Control owner)
        {
            this.owner = owner;
            Options = new AppearanceOptions(Apply);
        }

        public Font Font
        {
            get { return font ?? owner.Font; }
            set { font = value; Apply(); }
        }

        public AppearanceOptions Options { get; private set; }

        void Apply()
        {
            if (Options.UseFont && font != null)
                owner.Font = font;
        }
    }

    public class SimpleButton : Button
    {
        public SimpleButton()
        {
            Appearance = new AppearanceObject(this);
        }

        public AppearanceObject Appearance { get; private set; }
    }

    public class TextEdit : TextBox
    {
        public TextEdit()
        {
            Properties = new RepositoryItemTextEdit();
        }

        public RepositoryItemTextEdit Properties { get; private set; }
    }

    public class ComboBoxEdit : ComboBox
    {
        public ComboBoxEdit()
        {
            Properties = new RepositoryItemComboBox(this);
        }

        public RepositoryItemComboBox Properties { get; private set; }
    }
}

namespace DevExpress.XtraEditors.Controls
{
    public enum ButtonPredefines { Combo, Ellipsis, DropDown, OK, Close }
    public enum TextEditStyles { Standard, DisableTextEditor, HideTextEditor }

    public class EditorButton
    {
        public EditorButton(ButtonPredefines kind)
        {
            Kind = kind;
        }

        public ButtonPredefines Kind { get; private set; }
    }

    public class EditorButtonCollection : System.Collections.ObjectModel.Collection<EditorButton>
    {
        public void AddRange(EditorButton[] buttons)
        {
            foreach (EditorButton button in buttons)
                Add(button);
        }
    }
}

namespace DevExpress.XtraEditors.Repository
{
    /// <summary>An editor's settings, apart from the editor that shows them.</summary>
    public class RepositoryItem : Component, ISupportInitialize
    {
        public string NullText { get; set; }

        /// <summary>A control that edits a value with these settings.</summary>
        public virtual Control CreateEditor()
        {
            return new TextBox();
        }

        public void BeginInit() {}
        public void EndInit() {}
    }

    public class RepositoryItemTextEdit : RepositoryItem {}

    /// <summary>A combo box's settings: Items are the items its box shows and selects; DisableTextEditor makes it pick-only.</summary>
    public class RepositoryItemComboBox : RepositoryItemTextEdit
    {
        readonly ComboBox owner;
        TextEditStyles textEditStyle;

        public RepositoryItemComboBox() : this(new ComboBox()) {}

        internal RepositoryItemComboBox(ComboBox owner)
        {
            this.owner = owner;
            // Buttons are only kept in this list and none is drawn on the box, whereas DevExpress
            // shows each editor button on the edge of the editor.
            Buttons = new EditorButtonCollection();
        }

        public ComboBox.ObjectCollection Items { get { return owner.Items; } }
        public EditorButtonCollection Buttons { get; private set; }
        /// <summary>
        /// AutoComplete is only stored here and has no effect on the box, whereas in DevExpress it
        /// completes typed text from the items.
        /// </summary>
        public bool AutoComplete { get; set; }

        public TextEditStyles TextEditStyle
        {
            get { return textEditStyle; }
            set
            {
                textEditStyle = value;
                owner.DropDownStyle = value == TextEditStyles.Standard ? ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList;
            }
        }
    }

    /// <summary>The editor of a lookup value: a pick-only list that shows NullText while nothing is chosen.</summary>
    public class RepositoryItemLookUpEdit : RepositoryItemComboBox
    {
        public RepositoryItemLookUpEdit()
        {
            TextEditStyle = TextEditStyles.DisableTextEditor;
            NullText = "[EditValue is null]";
        }

        public override Control CreateEditor()
        {
            ComboBox editor = new ComboBox { DropDownStyle = ComboBoxStyle.DropDown, Text = NullText };
            editor.Items.AddRange(Items.Cast<object>().ToArray());
            return editor;
        }
    }
}

namespace DevExpress.XtraEditors.DXErrorProvider
{
    public class DXErrorProvider : ErrorProvider {}
}
