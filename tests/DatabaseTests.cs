using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.UI.WebControls;
using Prirerio.Osprey.Common;
using Xunit;

namespace Osprey.Tests
{
    /// <summary>Prirerio.Osprey.Common's database operations against the SQL Server stand-in (started by stubs/services).</summary>
    public class DatabaseTests
    {
        /// <summary>
        /// Port 14330 on the loopback address; the settings test expects the connection string it
        /// gets to begin with this same prefix.
        /// </summary>
        internal const string ConnString = "Data Source=127.0.0.1,14330;Initial Catalog=osprey;user id=osprey;Password=osprey";

        /// <summary>
        /// Convert.ToString turns DBNull into an empty string and booleans into "True" or "False",
        /// which is why the expected arrays below hold those strings.
        /// </summary>
        static string[] Column(DataTable table, string name)
        {
            return table.Rows.Cast<DataRow>().Select(row => Convert.ToString(row[name])).ToArray();
        }

        [Fact]
        public void MetadataOfTablesAndProcedures()
        {
            DataTable tables = SqlOperations.GetUserTables(ConnString).Tables[0];
            Assert.Equal(new[] { "TABLE_NAME" }, tables.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Contains("client", Column(tables, "TABLE_NAME"));
            Assert.DoesNotContain("client_matters", Column(tables, "TABLE_NAME"));
            Assert.Equal(Column(tables, "TABLE_NAME"), Column(SqlAdministrator.GetUserTables(ConnString).Tables[0], "TABLE_NAME"));

            DataTable columns = SqlOperations.GetTableColumns("client", ConnString).Tables["clientColumns"];
            DataRow id = columns.Rows[0];
            Assert.Equal("int identity", id["TYPE_NAME"]);
            Assert.Equal("int", id["C_DATA_TYPE"]);
            Assert.Equal("GetInt32", id["DATAREADER_METHOD"]);
            Assert.Equal(new[] { "string", "string", "string", "DateTime" }, Column(columns, "C_DATA_TYPE").Skip(1));
            Assert.Equal(Column(columns, "DATAREADER_METHOD"), Column(SqlAdministrator.GetTableColumns("client", ConnString).Tables[0], "DATAREADER_METHOD"));

            Assert.Equal(new[] { "client_no", "matter_no" }, Column(SqlOperations.GetTablePrimaryKey("matter", ConnString).Tables[0], "COLUMN_NAME"));
            // The third column has no description, so its DBNull comes back as an empty string.
            Assert.Equal(new[] { "Client number", "Client name", "" }, Column(SqlAdministrator.GetFieldDescriptions("client", ConnString).Tables[0], "description"));

            foreach (DataTable full in new[] { SqlOperations.GetFullTableDefiniton("client", true, ConnString).Tables[0], SqlAdministrator.GetFullTableDefinition("client", true, ConnString).Tables[0] })
            {
                Assert.Equal("clientFullDefinition", full.TableName);
                Assert.Equal(new[] { "False", "True", "False", "False", "False" }, Column(full, "KEY_FIELD"));
                // Columns without a description are expected to show their own name in DESC_FIELD,
                // and only client_no to be a key.
                Assert.Equal(new[] { "id", "Client number", "Client name", "branch", "opened" }, Column(full, "DESC_FIELD"));
            }
            DataTable plain = SqlOperations.GetFullTableDefiniton("matter", false, ConnString).Tables[0];
            Assert.Equal(new[] { "True", "True", "False", "False", "False", "False", "False" }, Column(plain, "KEY_FIELD"));
            // Passing false leaves DESC_FIELD null on every row; the first two of matter's seven
            // columns form its key.
            Assert.All(plain.Rows.Cast<DataRow>(), row => Assert.Equal(DBNull.Value, row["DESC_FIELD"]));

            DataTable parameters = SqlOperations.GetSprocParams("fee_earner_totals", ConnString).Tables[0];
            // The return value comes first, then the declared parameters with their .NET type
            // names; the bit parameter's reader method is GetBoolean.
            Assert.Equal(new[] { "@RETURN_VALUE", "@feeearner", "@since", "@active" }, Column(parameters, "COLUMN_NAME"));
            Assert.Equal(new[] { "int", "string", "DateTime", "bool" }, Column(parameters, "C_DATA_TYPE"));
            Assert.Equal("GetBoolean", Column(SqlAdministrator.GetSprocParams("fee_earner_totals", ConnString).Tables[0], "DATAREADER_METHOD")[3]);

            Assert.Equal("The firm's clients", SqlOperations.GetTableDescription("client", ConnString));
            Assert.Null(SqlAdministrator.GetTableDescription("nothing", ConnString));
            Assert.True(SqlOperations.CheckSprocExists("matters_for_client", ConnString));
            Assert.False(SqlOperations.CheckSprocExists("no_such_proc", ConnString));
            Assert.True(SqlOperations.CheckTableExists("matter", ConnString));
            Assert.False(SqlOperations.CheckTableExists("client_matters", ConnString));
        }

        [Fact]
        public void QueriesExistenceChecksAndReaders()
        {
            Assert.True(SqlOperations.CheckClientExists("C002", ConnString));
            Assert.False(SqlOperations.CheckClientExists(null, ConnString));
            Assert.True(SqlOperations.CheckMatterExists("C001", 2, ConnString));
            Assert.False(SqlOperations.CheckMatterExists("C001", 3, ConnString));
            // Each ".." becomes a "%" wildcard and each single quote is doubled, so "ab..cd
            // O'Neil" gives "ab%cd O''Neil"; empty input gives a lone "%".
            Assert.Equal("ab%cd O''Neil", SqlOperations.BuildSearchString("ab..cd O'Neil"));
            Assert.Equal("%", SqlOperations.BuildSearchString(""));
            // Spaces around the key and value are expected to be trimmed, but the key written
            // "User ID" is expected to give an empty string.
            Assert.Equal("app", SqlOperations.ReturnDBUser("server=x;user id = app;pwd=y"));
            Assert.Equal("", SqlOperations.ReturnDBUser("server=x;User ID=app;"));

            using (SqlConnection connection = new SqlConnection(ConnString))
            {
                connection.Open();
                SqlCommand query = new SqlCommand("SELECT client_no, matter_no, value, opened, matter_guid FROM matter WHERE value > @min ORDER BY value DESC", connection);
                // AddWithValue sends 1000m as a decimal parameter. Two matters lie above it, the
                // larger (12500.00) first, and the second has a NULL opened date that arrives as
                // DBNull.
                query.Parameters.AddWithValue("@min", 1000m);
                DataTable matters;
                using (SqlDataReader reader = query.ExecuteReader())
                    matters = SqlOperations.ConvertDataReaderToDataSet(reader).Tables[0];
                Assert.Equal(2, matters.Rows.Count);
                Assert.Equal(12500.00m, matters.Rows[0]["value"]);
                Assert.Equal(new DateTime(2024, 2, 1, 9, 30, 0), matters.Rows[0]["opened"]);
                Assert.Equal(new Guid("a1b2c3d4-0000-4000-8000-000000000001"), matters.Rows[0]["matter_guid"]);
                Assert.Equal(DBNull.Value, matters.Rows[1]["opened"]);

                SqlCommand update = new SqlCommand("UPDATE sysinfo SET applicationtimeout = applicationtimeout WHERE applicationtimeout < 0", connection);
                using (SqlDataReader reader = update.ExecuteReader())
                {
                    // The UPDATE returns no result set, so ConvertDataReaderToDataSet is expected
                    // to build one RowsAffected column holding the affected-row count as text.
                    DataTable affected = SqlOperations.ConvertDataReaderToDataSet(reader).Tables[0];
                    Assert.Equal("RowsAffected", affected.Columns[0].ColumnName);
                    Assert.Equal("0", affected.Rows[0][0]);
                }

                Assert.Throws<SqlException>(() => new SqlCommand("no_such_proc", connection) { CommandType = CommandType.StoredProcedure }.ExecuteNonQuery());

                DropDownList earners = new DropDownList();
                // These readers are not disposed here. The next command on this connection can
                // only run once each reader is closed, since SqlClient allows one open reader per
                // connection without MARS, and this connection string does not turn MARS on.
                UIControlOperations.FillDropDownList(earners, new SqlCommand("SELECT name, code FROM fee_earner ORDER BY code", connection).ExecuteReader(), "name", "code");
                Assert.Equal(new[] { "Alan Brown", "Jane Smith", "Olive Dean" }, earners.Items.Cast<ListItem>().Select(i => i.Text));
                Assert.Equal("JS", earners.Items[1].Value);
                ListBox clients = new ListBox();
                UIControlOperations.FillListBox(clients, new SqlCommand("SELECT name, client_no FROM client ORDER BY client_no", connection).ExecuteReader(), "name", "client_no");
                Assert.Equal("O'Neil & Sons", clients.Items[1].Text);
                DropDownList both = new DropDownList();
                UIControlOperations.FillDropDownList(both, new SqlCommand("SELECT description, client_no, matter_no FROM matter ORDER BY client_no, matter_no", connection).ExecuteReader(), "description", "client_no", "matter_no");
                // With two value fields, the item value is expected to join them with " - ", here
                // client C001 and matter 2.
                Assert.Equal("C001 - 2", both.Items[1].Value);
            }
        }

        [Fact]
        public void SettingsComeFromTheSettingsDatabaseByHost()
        {
            // The assertions run as the callback given to WebSite.Run with the name "settingsdb".
            WebSite.Run("settingsdb", SettingsByHostInRequest);
        }

        static void SettingsByHostInRequest()
        {
            WebSite.Request("site.local");
            Assert.Equal("Site Group", ApplicationSettings.GroupName);
            Assert.Equal("127.0.0.1", ApplicationSettings.SMTPServer);
            Assert.StartsWith("Data Source=127.0.0.1,14330;Initial Catalog=osprey", ApplicationSettings.ConnString);
            Assert.Equal(45, ApplicationSettings.ApplicationTimeout);
            // A value placed in HttpRuntime.Cache under the host name plus "_ApplicationTimeout"
            // is expected to win over the 45 read from the settings database.
            HttpRuntime.Cache["site.local_ApplicationTimeout"] = 60;
            Assert.Equal(60, ApplicationSettings.ApplicationTimeout);
            // A second host is expected to get its own group name and no connection string.
            WebSite.Request("other.local");
            Assert.Equal("Other Group", ApplicationSettings.GroupName);
            Assert.Null(ApplicationSettings.ConnString);
        }
    }
}
