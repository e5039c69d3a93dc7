/*
 * Checks three behaviours of the report classes. A report's metadata and bands come back unchanged
 * after its layout is saved to a stream and loaded into a fresh instance. A clone raises its
 * events to the handlers added on the original. SQL sanitizing doubles single quotes. RoundTrip is
 * the save-and-load step the first test shares.
 */
using System.Collections.Generic;
using System.IO;
using DevExpress.XtraReports.Parameters;
using DevExpress.XtraReports.UI;
using OspreyReportUtils;
using Xunit;

namespace Osprey.Tests
{
    public class ReportUtilsTests
    {
        static XReportOsprey RoundTrip(XReportOsprey report)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                report.SaveLayout(stream);
                // Rewinds so that loading starts at the first byte that was written.
                stream.Position = 0;
                XReportOsprey loaded = new XReportOsprey();
                loaded.LoadLayout(stream);
                return loaded;
            }
        }

        [Fact]
        public void MetadataSurvivesTheLayout()
        {
            XReportOsprey report = new XReportOsprey(true);
            report.ReportMetadata = new ReportMetadata { Name = "Fees", EntityName = "client", EntityType = DatabaseObjectType.View, Filtering = "id > 1",
                Columns = new[] { "name", "branch" }, Filters = new[] { new Filter { Name = "@from", FilterType = "System.Int32", Value = "3" } } };

            XReportOsprey loaded = RoundTrip(report);

            Assert.Equal("Fees", loaded.ReportMetadata.Name);
            Assert.Equal("client", loaded.ReportMetadata.EntityName);
            Assert.Equal(DatabaseObjectType.View, loaded.ReportMetadata.EntityType);
            Assert.Equal("id > 1", loaded.ReportMetadata.Filtering);
            Assert.Equal(new[] { "name", "branch" }, loaded.ReportMetadata.Columns);
            Filter filter = Assert.Single(loaded.ReportMetadata.Filters);
            // Joins the four fields with spaces, so the trailing space with nothing after it shows
            // that Label came back empty or null.
            Assert.Equal("@from System.Int32 3 ", filter.Name + " " + filter.FilterType + " " + filter.Value + " " + filter.Label);
            // A metadata object with no columns keeps Columns null after the round trip, rather
            // than turning it into an empty array.
            Assert.Null(RoundTrip(new XReportOsprey(true) { ReportMetadata = new ReportMetadata() }).ReportMetadata.Columns);
            Assert.Equal(3, loaded.Bands.Count);
            Assert.IsType<DetailBand>(loaded.Bands[0]);
            Assert.Equal(100, loaded.Bands[1].Height);
            // A report that never had metadata set also has none after loading.
            Assert.Null(RoundTrip(new XReportOsprey(true)).ReportMetadata);
        }

        [Fact]
        public void CloneRaisesEventsToTheOriginalsSubscribers()
        {
            XReportOsprey report = new XReportOsprey(true);
            report.Parameters.Add(new Parameter { Name = "From", Type = typeof(int), Value = 3 });
            List<string> raised = new List<string>();
            report.ParametersRequestBeforeShow += (s, e) => raised.Add("BeforeShow");
            report.ParametersRequestSubmit += (s, e) => raised.Add("Submit");
            ((XtraReport)report).BeforePrint += (s, e) => raised.Add("base BeforePrint");
            report.BeforePrint += (s, e) => raised.Add("BeforePrint " + ((XReportOsprey)s != report));

            XReportOsprey copy = (XReportOsprey)report.Clone();
            copy.CreateDocument();

            // On the clone, the original's parameter-request handlers run and its own BeforePrint
            // handler gets the clone as sender, hence True. The handler on the base event does not
            // run.
            Assert.Equal(new[] { "BeforeShow", "Submit", "BeforePrint True" }, raised);
            Assert.Equal(3, copy.Parameters["From"].Value);
            raised.Clear();
            report.CreateDocument();
            // The original raises all four, with the base BeforePrint before its own.
            Assert.Equal(new[] { "BeforeShow", "Submit", "base BeforePrint", "BeforePrint False" }, raised);
        }

        [Fact]
        public void SanitizeForSqlUseDoublesSingleQuotes()
        {
            Assert.Equal("O''Neil''s", "O'Neil's".SanitizeForSqlUse());
        }
    }
}
