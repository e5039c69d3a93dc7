/*
 * Keeps reports for the DevExpress designer in an in-memory table that is filled from the web
 * service on first use. Reads find a row by Id or by "Name(Id)" and return its saved layout bytes.
 * Saves either overwrite a row's bytes or add a row with a fresh Guid, which is also kept in the
 * report's StorageID extension. New urls and names are chosen in StorageEditorForm dialogs that
 * list every stored url. SetData writes only to the table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using DevExpress.XtraReports.Extensions;
using DevExpress.XtraReports.UI;
using System.IO;
using ReportDesigner.Forms;
using System.Windows.Forms;
using ReportDesigner.Service;
using System.ComponentModel;

namespace ReportDesigner
{
    class DataSetReportStorage : ReportStorageExtension
    {
        /// <summary>
        /// Cache; null until Data is first read.
        /// </summary>
        DataSet data;

        public DataSetReportStorage()
            : base()
        {
        }

        /// <summary>
        /// Loads once; later reads return the same DataSet, so reports added on the service
        /// afterwards are not seen.
        /// </summary>
        DataSet Data
        {
            get
            {
                if (data == null)
                {
                    // Filled by the service through the ref argument on each call.
                    int totalRecords = 0;

                    data = new DataSet();
                    DataTable table = new DataTable("Reports");
                    table.Columns.Add("Name");
                    table.Columns.Add("Id");
                    // Holds the layout bytes written by SaveLayout and read back by GetData.
                    table.Columns.Add("Buffer", typeof(byte[]));
                    // The service gives fifteen reports a page; pages are read until all are in.
                    List<Service.Report> reports = new List<Service.Report>();
                    Service.Report[] page;
                    do
                    {
                        // The page index comes from the count already loaded: with 30 reports
                        // read, 30 / 15 asks for page 2.
                        page = WSProxySingleton.GetInstance().GetReports(reports.Count / 15, 15, string.Empty, string.Empty, string.Empty, null, Guid.Empty, ref totalRecords);
                        reports.AddRange(page);
                    }
                    while (page.Length == 15 && reports.Count < totalRecords);
                    foreach (Service.Report report in reports)
                    {
                        DataRow row = table.NewRow();
                        row["Name"] = report.Name;
                        row["Id"] = report.Id.ToString();
                        row["Buffer"] = report.ReportDefinitionStream;
                        table.Rows.Add(row);
                    }
                    data.Tables.Add(table);
                }
                return data;
            }
        }

        DataTable ReportStorage
        {
            get
            {
                return Data.Tables["Reports"];
            }
        }

        /// <summary>
        /// Saving is allowed for every url.
        /// </summary>
        public override bool CanSetData(string url)
        {
            return true;
        }

        public override bool IsValidUrl(string url)
        {
            return !string.IsNullOrEmpty(url);
        }

        public override byte[] GetData(string url)
        {
            // An unknown url gives an empty array, not null.
            DataRow row = FindRow(url);
            if (row == null)
            {
                return new byte[0];
            }
            return (byte[])row["Buffer"];
        }

        DataRow FindRow(string url)
        {
            // Apostrophes are doubled so a url cannot break the Select filter, and null is
            // searched as an empty Id. A url from GetStandardUrls, "Name(Id)", finds its row too.
            DataRow[] rows = ReportStorage.Select(string.Format("Id = '{0}' OR Name + '(' + Id + ')' = '{0}'", (url ?? string.Empty).Replace("'", "''")));
            if (rows.Length == 0)
            {
                return null;
            }
            // If several rows match, the first is used.
            return rows[0];
        }

        public override void SetData(XtraReport report, string url)
        {
            DataRow row = FindRow(url);
            // A known url keeps its row and name; only the bytes change.
            if (row != null)
            {
                row["Buffer"] = GetBuffer(report);
                return;
            }
            // The new Id is put in the report's extensions so SetNewData can return it and
            // GetStandardUrls can leave this report out.
            Guid Id = Guid.NewGuid();
            report.Extensions["StorageID"] = Id.ToString();
            row = ReportStorage.NewRow();
            // The name is the url as given.
            row["Name"] = url;
            row["Id"] = Id;
            row["Buffer"] = GetBuffer(report);
            ReportStorage.Rows.Add(row);
        }

        private byte[] GetBuffer(XtraReport report)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                report.SaveLayout(stream);
                return stream.ToArray();
            }
        }
        public override string GetNewUrl()
        {
            // The name box is disabled, so the user can only pick a stored report; cancelling
            // returns an empty string.
            using (StorageEditorForm form = CreateForm())
            {
                form.txtReportName.Enabled = false;

                if (form.ShowDialog() == DialogResult.OK)
                {
                    return form.SelectedReportId;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Fills the list with every stored "Name(Id)" url; the caller disposes the form.
        /// </summary>
        StorageEditorForm CreateForm()
        {
            StorageEditorForm form = new StorageEditorForm();
            foreach (string url in GetUrls())
            {
                form.lstReports.Items.Add(url);
            }
            return form;
        }

        public override string SetNewData(XtraReport report, string defaultUrl)
        {
            using (StorageEditorForm storageForm = CreateForm())
            {
                // The name box starts with the default url, and the list is disabled, so only a
                // new name can be given.
                storageForm.txtReportName.Text = defaultUrl;
                storageForm.lstReports.Enabled = false;

                if (storageForm.ShowDialog() == DialogResult.OK)
                {
                    string newUrl = storageForm.txtReportName.Text;
                    // Empty names and names already stored are rejected. The report is then not stored,
                    // and an empty string is returned. A stored report's url is its new Id, as FindRow
                    // and GetNewUrl expect.
                    if (!string.IsNullOrEmpty(newUrl) && ReportStorage.Select(string.Format("Name = '{0}'", newUrl.Replace("'", "''"))).Length == 0)
                    {
                        SetData(report, newUrl);
                        // Sets the report's DisplayName to the new name through its property
                        // descriptor.
                        TypeDescriptor.GetProperties(typeof(XtraReport))["DisplayName"].SetValue(report, newUrl);
                        return report.Extensions["StorageID"];
                    }
                    else
                        MessageBox.Show("Incorrect report name", "Error", MessageBoxButtons.OKCancel, MessageBoxIcon.Error);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Set by GetStandardUrls before the filter runs, and read by CanPassId.
        /// </summary>
        string storageID;

        public override bool GetStandardUrlsSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override string[] GetStandardUrls(ITypeDescriptorContext context)
        {
            // For a subreport control whose root report has a StorageID, the root report's own row
            // is left out of the list.
            if (context != null && context.Instance is XRSubreport)
            {
                XRSubreport subreport = context.Instance as XRSubreport;

                if (subreport.RootReport != null && subreport.RootReport.Extensions.TryGetValue("StorageID", out storageID))
                {
                    return GetUrlsCore(new Predicate<string>(CanPassId)).ToArray();
                }
            }
            // Any other context gets every url.
            return GetUrls();
        }

        private bool CanPassId(string id)
        {
            // Compares with the Id text held in each row.
            return id != storageID;
        }

        private string[] GetUrls()
        {
            return GetUrlsCore(null).ToArray();
        }

        /// <summary>
        /// A null predicate keeps every row; each entry is built as Name(Id), so Name "Sales" with
        /// Id "42" gives "Sales(42)".
        /// </summary>
        private List<string> GetUrlsCore(Predicate<string> method)
        {
            List<string> list = new List<string>();
            foreach (DataRow row in ReportStorage.Rows)
            {
                if (method == null || method(row["Id"].ToString()))
                {
                    list.Add(string.Format("{1}({0})", row["Id"].ToString(), row["Name"].ToString()));
                }
            }

            return list;
        }
    }
}
