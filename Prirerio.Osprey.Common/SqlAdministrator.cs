/*
 * Builds DataSets that describe a SQL Server database's user tables, their columns, primary keys,
 * field descriptions and stored-procedure parameters, mostly by running catalog stored procedures
 * through a SqlDataAdapter. Each getter opens its own connection from the connection string, fills
 * a single named table, and drops catalog columns the caller does not use. GetFullTableDefinition
 * combines GetTableColumns, GetTablePrimaryKey and, for Osprey databases, GetFieldDescriptions. It
 * merges their tables, links them by column name, and flattens the links into KEY_FIELD and
 * DESC_FIELD columns. GetTableDescription returns a single string through ExecuteScalar.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Prirerio.Osprey.Common {
	/// <summary>
	/// responsible for returning various DataSets describing userTables, their column structures, and stored procedures
	/// </summary>
	public class SqlAdministrator {
		/// <summary>
		/// Returns one table, "UserTables", holding the table-name columns that remain once the
		/// catalog columns removed below are dropped.
		/// </summary>
		public static DataSet GetUserTables(string connString) {
			SqlConnection thisConnection = new SqlConnection(connString);
			SqlCommand thisCommand = new SqlCommand("sp_tables", thisConnection);
			thisCommand.CommandType = CommandType.StoredProcedure;

			thisCommand.Parameters.Add("@TABLE_TYPE", SqlDbType.VarChar, 100);
			// sp_tables takes its table types as a quoted, comma-separated list, so the single
			// quotes are part of the value.
			thisCommand.Parameters["@TABLE_TYPE"].Value = "'TABLE'";

			SqlDataAdapter thisAdapter = new SqlDataAdapter(thisCommand);
			DataSet thisDataSet = new DataSet();
			// Fill opens and closes the connection itself when it is closed, so no explicit Open
			// is needed here or in the other adapter-based methods.
			thisAdapter.Fill(thisDataSet, "UserTables");
			thisDataSet.Tables[0].Columns.Remove("TABLE_QUALIFIER");
			thisDataSet.Tables[0].Columns.Remove("TABLE_OWNER");
			thisDataSet.Tables[0].Columns.Remove("TABLE_TYPE");
			thisDataSet.Tables[0].Columns.Remove("REMARKS");

			return(thisDataSet);
		} //GetUserTables

		/// <summary>
		/// The table is named tableName + "Columns", and GetFullTableDefinition looks it up by that
		/// exact name.
		/// </summary>
		public static DataSet GetTableColumns(string tableName, string connString) {
			SqlConnection thisConnection = new SqlConnection(connString);
			SqlCommand thisCommand = new SqlCommand("sp_columns", thisConnection);
			thisCommand.CommandType = CommandType.StoredProcedure;

			thisCommand.Parameters.Add("@TABLE_NAME", SqlDbType.NVarChar, 384);
			thisCommand.Parameters["@TABLE_NAME"].Value = tableName;

			SqlDataAdapter thisAdapter = new SqlDataAdapter(thisCommand);

			DataSet thisDataSet = new DataSet(); //only ever return one table
			thisAdapter.Fill(thisDataSet, tableName + "Columns");

			//add columns filled by Conversion fns - convert from SQL_DATA_TYPE to native C type
			DataColumn dc = new DataColumn("C_DATA_TYPE");
			dc.DataType = System.Type.GetType("System.String");
			thisDataSet.Tables[0].Columns.Add(dc);

			dc = new DataColumn("DATAREADER_METHOD");
			dc.DataType = System.Type.GetType("System.String");
			thisDataSet.Tables[0].Columns.Add(dc);
			foreach(DataRow r in thisDataSet.Tables[0].Rows) { //iterate rows
				string sqlDataType = r["TYPE_NAME"].ToString();
				r["C_DATA_TYPE"] = TypeConversions.SqlDataTypeToC(sqlDataType);
				r["DATAREADER_METHOD"] = TypeConversions.SqlDataTypeToDataReaderGet(sqlDataType);
			}

			// The removals run after the loop, so they never drop TYPE_NAME, which the conversions
			// read.
			thisDataSet.Tables[0].Columns.Remove("TABLE_QUALIFIER");
			thisDataSet.Tables[0].Columns.Remove("TABLE_OWNER");
			thisDataSet.Tables[0].Columns.Remove("TABLE_NAME");
			thisDataSet.Tables[0].Columns.Remove("DATA_TYPE");
			thisDataSet.Tables[0].Columns.Remove("REMARKS");
			thisDataSet.Tables[0].Columns.Remove("COLUMN_DEF");
			thisDataSet.Tables[0].Columns.Remove("SQL_DATA_TYPE");
			thisDataSet.Tables[0].Columns.Remove("IS_NULLABLE");
			thisDataSet.Tables[0].Columns.Remove("SS_DATA_TYPE");

			return(thisDataSet);
		} //GetTableColumns

		/// <summary>
		/// The table is named tableName + "PrimaryKeys". Each key column gives one row, and
		/// COLUMN_NAME is kept so it can be matched against the column list.
		/// </summary>
		public static DataSet GetTablePrimaryKey(string tableName, string connString) {
			SqlConnection thisConnection = new SqlConnection(connString);
			SqlCommand thisCommand = new SqlCommand("sp_pkeys", thisConnection);
			thisCommand.CommandType = CommandType.StoredProcedure;

			thisCommand.Parameters.Add("@TABLE_NAME", SqlDbType.NVarChar, 384);
			thisCommand.Parameters["@TABLE_NAME"].Value = tableName;

			SqlDataAdapter thisAdapter = new SqlDataAdapter(thisCommand);
			DataSet thisDataSet = new DataSet(); //only ever return one table
			thisAdapter.Fill(thisDataSet, tableName + "PrimaryKeys");
			thisDataSet.Tables[0].Columns.Remove("TABLE_QUALIFIER");
			thisDataSet.Tables[0].Columns.Remove("TABLE_OWNER");
			thisDataSet.Tables[0].Columns.Remove("TABLE_NAME");

			return(thisDataSet);
		} //GetTablePrimaryKey

		/// <summary>
		/// Calls the database's own GetFieldDescriptions procedure. The table it fills is named
		/// strTable + "FieldDescriptions".
		/// </summary>
		public static DataSet GetFieldDescriptions(string strTable, string connString) {
			SqlConnection thisConnection = new SqlConnection(connString);
			SqlCommand thisCommand = new SqlCommand("GetFieldDescriptions", thisConnection);
			thisCommand.CommandType = CommandType.StoredProcedure;

			thisCommand.Parameters.Add("@strTable", SqlDbType.NVarChar, 30);
			thisCommand.Parameters["@strTable"].Value = strTable;

			SqlDataAdapter thisAdapter = new SqlDataAdapter(thisCommand);
			DataSet thisDataSet = new DataSet();
			thisAdapter.Fill(thisDataSet, strTable + "FieldDescriptions");

			return(thisDataSet);
		} //GetFieldDescriptions

		/// <summary>
		/// The result keeps the column rows from GetTableColumns, adds KEY_FIELD and DESC_FIELD to
		/// them, and renames the table to tableName + "FullDefinition".
		/// </summary>
		public static DataSet GetFullTableDefinition(string tableName, bool isOspreyDb, string connString) {
			DataSet thisDataSet;
			//get columns
			thisDataSet = GetTableColumns(tableName, connString);

			//get primary keys
			DataSet keyDataSet = GetTablePrimaryKey(tableName, connString);
			// Merge copies the key table into this DataSet beside the columns table, which puts
			// the key table at index 1.
			thisDataSet.Merge(keyDataSet);

			// The relation makes each column row the parent of any key row with the same
			// COLUMN_NAME, so GetChildRows can test key membership per column.
			thisDataSet.Relations.Add("keyRelation", thisDataSet.Tables[tableName+"Columns"].Columns["COLUMN_NAME"], thisDataSet.Tables[tableName+"PrimaryKeys"].Columns["COLUMN_NAME"]);
			
			//get field descriptions if it's an osprey database
			DataSet fldDataSet;				
			if(isOspreyDb) {
				fldDataSet = GetFieldDescriptions(tableName, connString);
				thisDataSet.Merge(fldDataSet);
				// Links each column row to the description rows whose field_name equals its
				// COLUMN_NAME.
				thisDataSet.Relations.Add("fldRelation", thisDataSet.Tables[tableName+"Columns"].Columns["COLUMN_NAME"], thisDataSet.Tables[tableName+"FieldDescriptions"].Columns["field_name"]);
			}

			DataColumn dc = new DataColumn("KEY_FIELD");
			dc.DataType = System.Type.GetType("System.Boolean");
			thisDataSet.Tables[0].Columns.Add(dc);

			//add implicit description field for later use
			dc = new DataColumn("DESC_FIELD");
			dc.DataType = System.Type.GetType("System.String");
			thisDataSet.Tables[0].Columns.Add(dc);

			DataRow[] childRows;
			DataRow[] fldChildRows;
			// Tables[0] is still the columns table here, because both merges appended after it.
			foreach(DataRow r in thisDataSet.Tables[0].Rows) { //iterate rows
				childRows = r.GetChildRows("keyRelation");
				// A column is marked as a key when it has at least one matching primary-key row.
				// For example, a column named id with one row in the key table gets true.
				if(childRows.Length < 1) {
					r["KEY_FIELD"] = false;
				} else {
					r["KEY_FIELD"] = true;
				}
				
				//if fldChildRows.Length == 0, no field description
				//if second field is null, no field description
				if(isOspreyDb) {
					fldChildRows = r.GetChildRows("fldRelation");
					if (fldChildRows.Length == 0) {
						r["DESC_FIELD"] = r["COLUMN_NAME"].ToString();
						continue;
					} else if (fldChildRows[0].ItemArray[1].ToString() == "") { 
						r["DESC_FIELD"] = r["COLUMN_NAME"].ToString();
						continue;
					} else {
						r["DESC_FIELD"] = fldChildRows[0].ItemArray[1].ToString();
					}
				}
			}
			
			// The key table is removed only after the relations are cleared, because a table still
			// used by a relation cannot be removed.
			thisDataSet.Tables[1].Constraints.Clear();
			thisDataSet.Relations.Clear();
			thisDataSet.Tables.RemoveAt(1);
			//rename the table here for easier client use
			thisDataSet.Tables[0].TableName = tableName+"FullDefinition";
			return(thisDataSet);
		}

		/// <summary>
		/// Works the same way as GetTableColumns, but for a stored procedure's parameters, in a
		/// table named storedProcedureName + "Params".
		/// </summary>
		public static DataSet GetSprocParams(string storedProcedureName, string connString) {
			SqlConnection thisConnection = new SqlConnection(connString);
			SqlCommand thisCommand = new SqlCommand("sp_sproc_columns", thisConnection);
			thisCommand.CommandType = CommandType.StoredProcedure;

			thisCommand.Parameters.Add("@PROCEDURE_NAME", SqlDbType.NVarChar, 390);
			thisCommand.Parameters["@PROCEDURE_NAME"].Value = storedProcedureName;

			SqlDataAdapter thisAdapter = new SqlDataAdapter(thisCommand);
			DataSet thisDataSet = new DataSet(); //only ever return one table
			thisAdapter.Fill(thisDataSet, storedProcedureName + "Params");

			//add columns filled by Conversion fns - convert from SQL_DATA_TYPE to native C type
			DataColumn dc = new DataColumn("C_DATA_TYPE");
			dc.DataType = System.Type.GetType("System.String");
			thisDataSet.Tables[0].Columns.Add(dc);
			dc = new DataColumn("DATAREADER_METHOD");
			dc.DataType = System.Type.GetType("System.String");
			thisDataSet.Tables[0].Columns.Add(dc);
			// Each parameter row gets the same two conversions from TYPE_NAME that GetTableColumns
			// applies.
			foreach(DataRow r in thisDataSet.Tables[0].Rows) { //iterate rows
				string sqlDataType = r["TYPE_NAME"].ToString();
				r["C_DATA_TYPE"] = TypeConversions.SqlDataTypeToC(sqlDataType);
				r["DATAREADER_METHOD"] = TypeConversions.SqlDataTypeToDataReaderGet(sqlDataType);
			}

			thisDataSet.Tables[0].Columns.Remove("PROCEDURE_QUALIFIER");
			thisDataSet.Tables[0].Columns.Remove("PROCEDURE_OWNER");
			thisDataSet.Tables[0].Columns.Remove("PROCEDURE_NAME");
			thisDataSet.Tables[0].Columns.Remove("DATA_TYPE");
			thisDataSet.Tables[0].Columns.Remove("REMARKS");
			thisDataSet.Tables[0].Columns.Remove("SQL_DATA_TYPE");
			thisDataSet.Tables[0].Columns.Remove("CHAR_OCTET_LENGTH");
			thisDataSet.Tables[0].Columns.Remove("IS_NULLABLE");
			thisDataSet.Tables[0].Columns.Remove("SS_DATA_TYPE");

			return(thisDataSet);
		} //GetSprocParams

		/// <summary>
		/// Unlike the other methods, this one opens the connection explicitly and closes it in the
		/// finally block, even when the call throws.
		/// </summary>
		public static string GetTableDescription(string strTable, string connString) {
			SqlConnection thisConnection = new SqlConnection(connString);
			SqlCommand thisCommand = new SqlCommand("GetTableDescription", thisConnection);
			thisCommand.CommandType = CommandType.StoredProcedure;

			// The return-value parameter is declared but never read. The result comes from
			// ExecuteScalar instead.
			thisCommand.Parameters.Add("@RETURN_VALUE", SqlDbType.Int);
			thisCommand.Parameters["@RETURN_VALUE"].Size = 4;
			thisCommand.Parameters["@RETURN_VALUE"].Precision = 10;
			thisCommand.Parameters["@RETURN_VALUE"].Scale = 0;
			thisCommand.Parameters["@RETURN_VALUE"].Direction = ParameterDirection.ReturnValue;

			thisCommand.Parameters.Add("@strTable", SqlDbType.VarChar);
			thisCommand.Parameters["@strTable"].Size = 30;
			thisCommand.Parameters["@strTable"].Value = strTable;

			thisCommand.Connection.Open();
			Object returnValue;
			try {
				// ExecuteScalar returns the first column of the first row in the procedure's
				// result set, or null when there are no rows.
				returnValue = thisCommand.ExecuteScalar();
			}
			finally {
				thisCommand.Connection.Close();
			}

			// A null result casts to a null string. A non-string value, including DBNull, throws
			// InvalidCastException.
			return((string)returnValue);
		} //GetTableDescription
	}//SqlAdministrator
}//Prirerio.Osprey.Common
