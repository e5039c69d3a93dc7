/*
 * Exercises XReportOsprey: builds a report with metadata, a parameter and three event handlers,
 * saves its layout to a byte array, loads those bytes into a new report and prints the metadata
 * and band count read back. It then clones the original and creates the clone's document while the
 * handlers print which events fire. It ends by printing what SanitizeForSqlUse makes of a name
 * with an apostrophe.
 */
using System;
using System.IO;
using DevExpress.XtraReports.Parameters;
using OspreyReportUtils;

namespace ReportUtilsExample
{
    /// <summary>Saves an XReportOsprey with its metadata, loads it back, clones it and prints what came back.</summary>
    class Program
    {
        static void Main()
        {
            XReportOsprey report = new XReportOsprey(true);
            report.ReportMetadata = new ReportMetadata { Name = "Client list", EntityName = "client", EntityType = DatabaseObjectType.Table, Filtering = "name LIKE 'A%'" };
            report.Parameters.Add(new Parameter { Name = "Branch", Value = "London" });
            report.ParametersRequestBeforeShow += (s, e) => Console.WriteLine("event: ParametersRequestBeforeShow");
            report.ParametersRequestSubmit += (s, e) => Console.WriteLine("event: ParametersRequestSubmit");
            // The sender tells the original from the clone, so the output shows whether the
            // clone's BeforePrint reaches this handler.
            report.BeforePrint += (s, e) => Console.WriteLine("event: BeforePrint on " + (s == report ? "the report" : "the clone"));

            byte[] layout;
            using (MemoryStream stream = new MemoryStream())
            {
                report.SaveLayout(stream);
                layout = stream.ToArray();
            }
            Console.WriteLine("layout saved: {0} bytes", layout.Length);

            XReportOsprey loaded = new XReportOsprey();
            loaded.LoadLayout(new MemoryStream(layout));
            ReportMetadata metadata = loaded.ReportMetadata;
            Console.WriteLine("metadata read back: Name={0}, EntityName={1}, EntityType={2}, Filtering={3}", metadata.Name, metadata.EntityName, metadata.EntityType, metadata.Filtering);
            Console.WriteLine("bands read back: {0}", loaded.Bands.Count);

            XReportOsprey clone = (XReportOsprey)report.Clone();
            Console.WriteLine("clone made; creating its document:");
            clone.CreateDocument();
            Console.WriteLine("SanitizeForSqlUse: {0}", "O'Neil".SanitizeForSqlUse());
        }
    }
}
