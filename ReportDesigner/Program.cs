using System;
using System.Windows.Forms;
using DevExpress.XtraReports.Extensions;
using DevExpress.XtraReports.UI;
using OspreyReportUtils;
using ReportDesigner.ReportDataWizard;

namespace ReportDesigner
{
    static class Program
    {
        /// <summary>
        /// The name under which LookupReportExtension is registered and new reports are associated
        /// with it.
        /// </summary>
        public const string LookupExtensionName = "LookupReportExtension";

        /// <summary>
        /// The first argument, when given, is the server address of the report service; it is kept
        /// in the registry for later starts. A new report goes through the data source wizard and
        /// then opens in the designer.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            if (args.Length > 0)
                WSProxySingleton.Settings.Write(WSProxySingleton.ServerAddressKey, args[0]);

            ReportStorageExtension.RegisterExtensionGlobal(new DataSetReportStorage());
            ReportDesignExtension.RegisterExtension(new LookupReportExtension(), LookupExtensionName);

            XReportOsprey report = new XReportOsprey(true);
            ReportDesignExtension.AssociateReportWithExtension(report, LookupExtensionName);
            using (ReportWizard wizard = new ReportWizard())
            {
                if (wizard.ShowDialog() == DialogResult.OK)
                    report.ReportMetadata = wizard.ReportMetadata;
            }

            ReportDesignTool designer = new ReportDesignTool(report);
            designer.NewReportPatternName = Constants.NewReportPatternName;
            designer.ShowDesignerDialog();
        }
    }
}
