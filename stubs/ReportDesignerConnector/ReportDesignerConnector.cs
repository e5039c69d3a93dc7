// Stand-in for the firm server's report service (services/ReportDesignerConnector.asmx), which is
// not part of this project: the database objects and reports that the Report Designer asks for,
// read from the demo database through Prirerio.Osprey.Common's SqlOperations and the SQL Server
// stand-in.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web.Services;
using OspreyReportUtils;
using Prirerio.Osprey.Common;

namespace ReportDesignerConnector
{
    public class Report
    {
        public string Name;
        public Guid Id;
        public byte[] ReportDefinitionStream;
    }

    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    public class ReportDesignerConnector : WebService
    {
        static readonly Dictionary<string, string> ClrTypes = new Dictionary<string, string>
        {
            { "int", "System.Int32" }, { "long", "System.Int64" }, { "short", "System.Int16" }, { "byte", "System.Byte" },
            { "bool", "System.Boolean" }, { "decimal", "System.Decimal" }, { "double", "System.Double" }, { "float", "System.Single" },
            { "DateTime", "System.DateTime" }, { "DateTimeOffset", "System.DateTimeOffset" }, { "TimeSpan", "System.TimeSpan" },
            { "string", "System.String" }, { "byte[]", "System.Byte[]" }, { "Guid", "System.Guid" }
        };

        static string ConnString
        {
            get { return ApplicationSettings.ConnString; }
        }

        static string[] Names(DataTable table, string column)
        {
            return table.Rows.Cast<DataRow>().Select(row => row[column].ToString()).ToArray();
        }

        static DataTable Query(SqlCommand command)
        {
            using (SqlConnection connection = new SqlConnection(ConnString))
            {
                command.Connection = connection;
                connection.Open();
                using (SqlDataReader reader = command.ExecuteReader())
                    return SqlOperations.ConvertDataReaderToDataSet(reader).Tables[0];
            }
        }

        [WebMethod]
        public string[] GetTables()
        {
            return Names(SqlOperations.GetUserTables(ConnString).Tables[0], "TABLE_NAME");
        }

        [WebMethod]
        public string[] GetViews()
        {
            SqlCommand command = new SqlCommand("sp_tables") { CommandType = CommandType.StoredProcedure };
            command.Parameters.AddWithValue("@TABLE_TYPE", "'VIEW'");
            return Names(Query(command), "TABLE_NAME");
        }

        /// <summary>The procedures' names without SQL Server's ";1" group number.</summary>
        [WebMethod]
        public string[] GetStoredProcedures()
        {
            SqlCommand command = new SqlCommand("sp_stored_procedures") { CommandType = CommandType.StoredProcedure };
            return Names(Query(command), "PROCEDURE_NAME").Select(name => name.Split(';')[0]).ToArray();
        }

        [WebMethod]
        public string[] GetDataTableColumns(string entity)
        {
            return Names(SqlOperations.GetTableColumns(entity, ConnString).Tables[0], "COLUMN_NAME");
        }

        /// <summary>
        /// A filter for each parameter, without the return value; FilterType is the full name of
        /// the .NET type that holds it, such as System.Int32. An unknown procedure is an error.
        /// </summary>
        [WebMethod]
        public Filter[] GetStoredProcedureParameters(string procedure)
        {
            if (!SqlOperations.CheckSprocExists(procedure, ConnString))
                throw new ArgumentException("Could not find stored procedure '" + procedure + "'.");
            return SqlOperations.GetSprocParams(procedure, ConnString).Tables[0].Rows.Cast<DataRow>()
                .Where(row => Convert.ToInt32(row["COLUMN_TYPE"]) != 5)
                .Select(row => new Filter
                {
                    Name = row["COLUMN_NAME"].ToString(),
                    FilterType = ClrTypes.TryGetValue(row["C_DATA_TYPE"].ToString(), out string type) ? type : "System.Object",
                    Value = ""
                }).ToArray();
        }

        /// <summary>
        /// One page of the stored reports and, in totalCount, how many match. nameFilter keeps the
        /// names containing it ("" for all); orderBy is "Name" or "Id" ("" for Name); orderDirection
        /// is "ASC" or "DESC" ("" for ASC); names, when not null, keeps only those names; reportId,
        /// when not Guid.Empty, keeps only that report. (0, 15, "", "", "", null, Guid.Empty) is the
        /// first fifteen of all reports by name.
        /// </summary>
        [WebMethod]
        public Report[] GetReports(int pageIndex, int pageSize, string nameFilter, string orderBy, string orderDirection,
            string[] names, Guid reportId, ref int totalCount)
        {
            SqlCommand count = new SqlCommand();
            SqlCommand page = new SqlCommand();
            string where = " WHERE name LIKE @pattern";
            List<SqlParameter> parameters = new List<SqlParameter> { new SqlParameter("@pattern", "%" + (nameFilter ?? "") + "%") };
            if (names != null)
            {
                where += names.Length == 0 ? " AND 1 = 0" : " AND name IN (" + string.Join(", ", names.Select((n, i) => "@name" + i)) + ")";
                parameters.AddRange(names.Select((n, i) => new SqlParameter("@name" + i, n)));
            }
            if (reportId != Guid.Empty)
            {
                where += " AND id = @id";
                parameters.Add(new SqlParameter("@id", reportId));
            }
            string column = string.Equals(orderBy, "Id", StringComparison.OrdinalIgnoreCase) ? "id" : "name";
            string direction = string.Equals(orderDirection, "DESC", StringComparison.OrdinalIgnoreCase) ? "DESC" : "ASC";
            count.CommandText = "SELECT COUNT(*) AS total FROM reports" + where;
            page.CommandText = "SELECT name, id, layout FROM reports" + where + " ORDER BY " + column + " " + direction
                + " OFFSET @skip ROWS FETCH NEXT @take ROWS ONLY";
            foreach (SqlParameter parameter in parameters)
            {
                count.Parameters.Add(((ICloneable)parameter).Clone());
                page.Parameters.Add(parameter);
            }
            page.Parameters.AddWithValue("@skip", Math.Max(0, pageIndex) * pageSize);
            page.Parameters.AddWithValue("@take", pageSize);

            totalCount = Convert.ToInt32(Query(count).Rows[0]["total"]);
            return Query(page).Rows.Cast<DataRow>().Select(row => new Report
            {
                Name = row["name"].ToString(),
                Id = (Guid)row["id"],
                ReportDefinitionStream = row["layout"] as byte[]
            }).ToArray();
        }
    }
}
