// Stand-in for the DevExpress end-user report designer and its print preview (DevExpress is served
// by no registry; a whole design and rendering program is not rebuilt): a plain window that shows
// the report and calls the registered storage extension and the report's design extension exactly
// where the real designer calls them.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraReports.Extensions;
using DevExpress.XtraReports.Parameters;

namespace DevExpress.XtraReports.UI
{
    public class ReportDesignTool
    {
        public ReportDesignTool(XtraReport report)
        {
            Report = report;
            NewReportPatternName = "Report{0}";
        }

        public XtraReport Report { get; private set; }
        /// <summary>The default name offered when a new report is saved; {0} is a number.</summary>
        public string NewReportPatternName { get; set; }

        /// <summary>
        /// Here a plain window with a text listing of the report stands in for the DevExpress
        /// design surface, so no band or control can be drawn, moved or resized in it.
        /// </summary>
        public void ShowDesignerDialog()
        {
            using (ReportDesignerForm form = new ReportDesignerForm(Report, NewReportPatternName))
                form.ShowDialog();
        }
    }

    /// <summary>The designer window: a menu, the report's description and the controls that add parameters and subreports.</summary>
    public class ReportDesignerForm : Form
    {
        readonly string newReportPatternName;
        public readonly ToolStripMenuItem OpenItem = new ToolStripMenuItem("&Open...");
        public readonly ToolStripMenuItem SaveItem = new ToolStripMenuItem("&Save");
        public readonly ToolStripMenuItem SaveAsItem = new ToolStripMenuItem("Save &As...");
        public readonly ToolStripMenuItem PreviewItem = new ToolStripMenuItem("&Preview");
        public readonly ToolStripMenuItem AddSubreportItem = new ToolStripMenuItem("Add &subreport");
        public readonly TextBox Description = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill, TabStop = false };
        public readonly TextBox ParameterName = new TextBox { Width = 120 };
        public readonly ComboBox ParameterType = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 150 };
        public readonly Button AddParameterButton = new Button { Text = "Add parameter", Width = 110 };
        public readonly ComboBox SubreportSources = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 200 };
        public readonly Button PlaceSubreportButton = new Button { Text = "Place subreport", Width = 120, Enabled = false };
        readonly Panel valuePanel = new Panel { Width = 150, Height = 24 };
        readonly Dictionary<Type, string> parameterTypes = new Dictionary<Type, string>();
        XRSubreport pendingSubreport;

        public ReportDesignerForm(XtraReport report, string newReportPatternName)
        {
            this.newReportPatternName = newReportPatternName;
            Text = "Report Designer";
            Width = 760;
            Height = 560;
            MenuStrip menu = new MenuStrip();
            ToolStripMenuItem file = new ToolStripMenuItem("&File");
            file.DropDownItems.AddRange(new ToolStripItem[] { OpenItem, SaveItem, SaveAsItem, PreviewItem });
            ToolStripMenuItem insert = new ToolStripMenuItem("&Insert");
            insert.DropDownItems.Add(AddSubreportItem);
            menu.Items.AddRange(new ToolStripItem[] { file, insert });
            FlowLayoutPanel tools = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 70 };
            tools.Controls.AddRange(new Control[] { new Label { Text = "Parameter:", AutoSize = true }, ParameterName, ParameterType, valuePanel, AddParameterButton,
                new Label { Text = "Subreport source:", AutoSize = true }, SubreportSources, PlaceSubreportButton });
            Controls.Add(Description);
            Controls.Add(tools);
            Controls.Add(menu);
            MainMenuStrip = menu;

            OpenItem.Click += (s, e) => Open();
            SaveItem.Click += (s, e) => Save();
            SaveAsItem.Click += (s, e) => SaveAs();
            PreviewItem.Click += (s, e) => ShowPreview();
            AddSubreportItem.Click += (s, e) => AddSubreport();
            AddParameterButton.Click += (s, e) => AddParameter();
            PlaceSubreportButton.Click += (s, e) => PlaceSubreport();
            ParameterType.SelectedIndexChanged += (s, e) => ShowValueEditor();
            Report = report;
        }

        static ReportStorageExtension Storage
        {
            // With no registered storage this falls back to the base class, whose GetNewUrl and
            // SetNewData return empty strings, so Open does nothing and SaveAs leaves Url empty,
            // whereas the DevExpress designer then opens and saves layout files through file
            // dialogs.
            get { return ReportStorageExtension.RegisteredExtension ?? new ReportStorageExtension(); }
        }

        ReportDesignExtension DesignExtension
        {
            get { return ReportDesignExtension.GetExtension(Report) ?? new ReportDesignExtension(); }
        }

        XtraReport report;

        /// <summary>The report being edited.</summary>
        public XtraReport Report
        {
            get { return report; }
            private set
            {
                report = value;
                parameterTypes.Clear();
                DesignExtension.AddParameterTypes(parameterTypes);
                ParameterType.Items.Clear();
                ParameterType.Items.AddRange(parameterTypes.Cast<object>().ToArray());
                ParameterType.DisplayMember = "Value";
                ParameterType.SelectedIndex = ParameterType.Items.Count > 0 ? 0 : -1;
                ShowReport();
            }
        }

        /// <summary>Where the report is stored; empty until it is opened or saved.</summary>
        public string Url { get; private set; } = "";

        public Control ValueEditor
        {
            get { return valuePanel.Controls.Count > 0 ? valuePanel.Controls[0] : null; }
        }

        void ShowReport()
        {
            StringBuilder text = new StringBuilder();
            text.AppendLine("Report: " + Report.DisplayName);
            text.AppendLine("Storage url: " + Url);
            // The properties that the report's own type adds, such as its metadata.
            foreach (PropertyInfo property in Report.GetType().GetProperties().Where(p => p.DeclaringType.IsSubclassOf(typeof(XtraReport))))
                Describe(text, property.Name, property.GetValue(Report), "");
            text.AppendLine("Bands:");
            foreach (Band band in Report.Bands)
            {
                text.AppendLine(string.Format("  {0} ({1})", band.GetType().Name, band.HeightF));
                foreach (XRSubreport subreport in band.Controls)
                    text.AppendLine("    Subreport: " + subreport.ReportSourceUrl);
            }
            text.AppendLine("Parameters:");
            foreach (Parameter parameter in Report.Parameters)
                text.AppendLine(string.Format("  {0} ({1}) = {2}", parameter.Name, parameterTypes.TryGetValue(parameter.Type, out string name) ? name : parameter.Type.Name, parameter.Value ?? "(null)"));
            Description.Text = text.ToString();
        }

        /// <summary>A value with its public properties, and each item of an array.</summary>
        static void Describe(StringBuilder text, string name, object value, string indent)
        {
            if (value == null || value is string || value.GetType().IsPrimitive || value is Enum)
            {
                text.AppendLine(indent + name + ": " + (value ?? "(none)"));
                return;
            }
            text.AppendLine(indent + name + ":");
            if (value is Array array)
            {
                foreach (object item in array)
                    Describe(text, "-", item, indent + "  ");
                return;
            }
            foreach (PropertyInfo property in value.GetType().GetProperties().Where(p => p.GetIndexParameters().Length == 0))
                Describe(text, property.Name, property.GetValue(value), indent + "  ");
            foreach (FieldInfo field in value.GetType().GetFields())
                Describe(text, field.Name, field.GetValue(value), indent + "  ");
        }

        /// <summary>The storage's GetNewUrl, then GetData of that url loaded into a new report of the same type.</summary>
        public void Open()
        {
            string url = Storage.GetNewUrl();
            if (string.IsNullOrEmpty(url))
                return;
            XtraReport opened = (XtraReport)Activator.CreateInstance(Report.GetType());
            opened.LoadLayout(new MemoryStream(Storage.GetData(url)));
            Url = url;
            Report = opened;
        }

        /// <summary>SetData under the report's url; a report with no url yet is saved as a new one.</summary>
        public void Save()
        {
            if (string.IsNullOrEmpty(Url) || !Storage.CanSetData(Url))
                SaveAs();
            else
            {
                Storage.SetData(Report, Url);
                ShowReport();
            }
        }

        /// <summary>SetNewData with the default name; the url it returns is where later saves go.</summary>
        public void SaveAs()
        {
            string url = Storage.SetNewData(Report, string.Format(newReportPatternName, 1));
            if (!string.IsNullOrEmpty(url))
                Url = url;
            ShowReport();
        }

        Type SelectedType
        {
            get { return ParameterType.SelectedItem == null ? null : ((KeyValuePair<Type, string>)ParameterType.SelectedItem).Key; }
        }

        void ShowValueEditor()
        {
            valuePanel.Controls.Clear();
            if (SelectedType is Type type)
            {
                Control editor = DesignExtension.CreateEditor(new Parameter { Type = type }, Report).CreateEditor();
                editor.Dock = DockStyle.Fill;
                valuePanel.Controls.Add(editor);
            }
        }

        /// <summary>A parameter of the chosen type, its value taken from the type's editor.</summary>
        public void AddParameter()
        {
            if (!(SelectedType is Type type) || ParameterName.Text.Length == 0)
                return;
            object value = null;
            if (ValueEditor is ComboBox box)
                value = box.SelectedItem;
            else if (ValueEditor != null && ValueEditor.Text.Length > 0)
                value = TypeDescriptor.GetConverter(type).ConvertFromString(ValueEditor.Text);
            Report.Parameters.Add(new Parameter { Name = ParameterName.Text, Type = type, Value = value });
            ParameterName.Text = "";
            ShowReport();
        }

        /// <summary>A new subreport of this report; its possible sources come from the storage's GetStandardUrls.</summary>
        public void AddSubreport()
        {
            pendingSubreport = new XRSubreport { RootReport = Report };
            SubreportContext context = new SubreportContext(pendingSubreport);
            string[] urls = Storage.GetStandardUrlsSupported(context) ? Storage.GetStandardUrls(context) : new string[0];
            SubreportSources.Items.Clear();
            SubreportSources.Items.AddRange(urls);
            PlaceSubreportButton.Enabled = urls.Length > 0;
        }

        public void PlaceSubreport()
        {
            if (pendingSubreport == null || SubreportSources.SelectedItem == null || Report.Bands.Count == 0)
                return;
            pendingSubreport.ReportSourceUrl = (string)SubreportSources.SelectedItem;
            // A subreport always goes into the first band here, whereas in the DevExpress designer
            // it is dropped into whichever band the user chooses.
            Report.Bands[0].Controls.Add(pendingSubreport);
            pendingSubreport = null;
            PlaceSubreportButton.Enabled = false;
            ShowReport();
        }

        /// <summary>The preview of a copy of the report.</summary>
        public void ShowPreview()
        {
            using (PrintPreviewForm preview = new PrintPreviewForm(Report.Clone()))
                preview.ShowDialog(this);
        }

        class SubreportContext : ITypeDescriptorContext
        {
            public SubreportContext(XRSubreport subreport) { Instance = subreport; }
            public object Instance { get; private set; }
            public IContainer Container { get { return null; } }
            public PropertyDescriptor PropertyDescriptor { get { return null; } }
            public void OnComponentChanged() {}
            public bool OnComponentChanging() { return true; }
            public object GetService(Type serviceType) { return null; }
        }
    }

    /// <summary>
    /// The print preview: a box for each parameter raises the value-changed event as it changes;
    /// Submit raises the submit event and BeforePrint, then a plain page shows the bands and values.
    /// </summary>
    public class PrintPreviewForm : Form
    {
        public readonly Dictionary<string, TextBox> ParameterBoxes = new Dictionary<string, TextBox>();
        public readonly Button SubmitButton = new Button { Text = "Submit", Width = 90 };
        public readonly TextBox Page = new TextBox { Multiline = true, ReadOnly = true, Dock = DockStyle.Fill, ScrollBars = ScrollBars.Both };

        public PrintPreviewForm(XtraReport report)
        {
            Report = report;
            Text = "Preview";
            Width = 600;
            Height = 450;
            FlowLayoutPanel parameters = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 60 };
            foreach (Parameter parameter in report.Parameters)
            {
                // Every parameter gets a plain text box here, converted through its type's
                // TypeConverter with null for empty or unconvertible text, whereas the DevExpress
                // preview uses the editor that the report's design extension supplies.
                TextBox box = new TextBox { Width = 120, Text = Convert.ToString(parameter.Value) };
                Parameter changed = parameter;
                box.TextChanged += (s, e) => report.ChangeParameter(changed, ValueOf(changed.Type, box.Text));
                ParameterBoxes[parameter.Name] = box;
                parameters.Controls.Add(new Label { Text = parameter.Name, AutoSize = true });
                parameters.Controls.Add(box);
            }
            parameters.Controls.Add(SubmitButton);
            SubmitButton.Click += (s, e) => Submit();
            Controls.Add(Page);
            Controls.Add(parameters);
            if (report.Parameters.Count > 0)
                report.RequestParameters();
            else
                Submit();
        }

        /// <summary>The copy of the report that the preview shows.</summary>
        public XtraReport Report { get; private set; }

        static object ValueOf(Type type, string text)
        {
            try
            {
                return text.Length == 0 ? null : TypeDescriptor.GetConverter(type).ConvertFromString(text);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public void Submit()
        {
            if (Report.Parameters.Count > 0)
                Report.SubmitParameters();
            else
                Report.CreateDocument();
            StringBuilder page = new StringBuilder();
            page.AppendLine(Report.DisplayName);
            foreach (Band band in Report.Bands)
                page.AppendLine(string.Format("[{0}, {1} high]", band.GetType().Name, band.HeightF));
            foreach (Parameter parameter in Report.Parameters)
                page.AppendLine(parameter.Name + ": " + (parameter.Value ?? ""));
            Page.Text = page.ToString();
        }
    }
}
