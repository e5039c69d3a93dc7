/*
 * Reads schema details from SQL Server through its catalog procedures sp_tables, sp_columns,
 * sp_pkeys and sp_sproc_columns, plus application procedures, and returns them as DataSets trimmed
 * to the columns callers use. Each query method builds its own connection from the given string;
 * adapter-based methods let Fill open and close it, while scalar ones open it themselves and close
 * it in a finally block. GetFullTableDefiniton chains GetTableColumns, GetTablePrimaryKey and, for
 * the application's own database, GetFieldDescriptions, and relies on the table names those
 * methods assign. The rest are helpers for existence checks, search patterns, reading the user
 * from a connection string and copying a reader into a DataSet.
 */
namespace Prirerio.Osprey.Common
{
	using System;
	using System.Data;
	using System.Data.Sql;
	using System.Data.SqlClient;
	using System.Text;
	
	public class SqlOperations
	{
		#region Static Methods
		public static DataSet GetUserTables( string connString ) 
		{
			SqlConnection conn = new SqlConnection( connString );
			SqlCommand cmd = new SqlCommand("sp_tables", conn);
			
			cmd.CommandType = CommandType.StoredProcedure;
			cmd.Parameters.Add("@TABLE_TYPE", SqlDbType.VarChar, 100);
			// The quotes are part of the value, which is the form sp_tables takes for its list of
			// table types.
			cmd.Parameters["@TABLE_TYPE"].Value = "'TABLE'";
			
			DataSet ds;
			SqlDataAdapter da = new SqlDataAdapter(cmd);
				
			ds = new DataSet();
			da.Fill(ds, "UserTables");

			// Columns.Remove throws if a named column is absent, so these names must match the
			// procedure's result set exactly.
			ds.Tables[0].Columns.Remove("TABLE_QUALIFIER");
			ds.Tables[0].Columns.Remove("TABLE_OWNER");
			ds.Tables[0].Columns.Remove("TABLE_TYPE");
			ds.Tables[0].Columns.Remove("REMARKS");

			return ds;
		}

		public static DataSet GetTableColumns(string tableName, string connString)
		{
			SqlConnection conn = new SqlConnection( connString );
			SqlCommand cmd = new SqlCommand("sp_columns", conn);
				
			cmd.CommandType = CommandType.StoredProcedure;
			cmd.Parameters.Add("@TABLE_NAME", SqlDbType.NVarChar, 384);
			cmd.Parameters["@TABLE_NAME"].Value = tableName;
				
			DataSet ds;
			SqlDataAdapter da = new SqlDataAdapter(cmd);
				
			ds = new DataSet();
			// The table is named tableName + "Columns", the name GetFullTableDefiniton looks up
			// when it builds its relations.
			da.Fill(ds, tableName + "Columns");

			// These two columns are added after Fill, so every existing row starts with DBNull in
			// them until the loop below fills them from TYPE_NAME.
			DataColumn dc = new DataColumn("C_DATA_TYPE");
			dc.DataType = System.Type.GetType("System.String");
			ds.Tables[0].Columns.Add(dc);

			dc = new DataColumn("DATAREADER_METHOD");
			dc.DataType = System.Type.GetType("System.String");
			ds.Tables[0].Columns.Add(dc);

			string temp;
			foreach (DataRow row in ds.Tables[0].Rows)
			{
				temp = row["TYPE_NAME"].ToString();
				row["C_DATA_TYPE"] = TypeConversions.SqlDataTypeToC( temp );
				row["DATAREADER_METHOD"] = TypeConversions.SqlDataTypeToDataReaderGet( temp );
			}

			// The unused catalog columns are removed only after the loop, and TYPE_NAME is kept in
			// the result.
			ds.Tables[0].Columns.Remove("TABLE_QUALIFIER");
			ds.Tables[0].Columns.Remove("TABLE_OWNER");
			ds.Tables[0].Columns.Remove("TABLE_NAME");
			ds.Tables[0].Columns.Remove("DATA_TYPE");
			ds.Tables[0].Columns.Remove("REMARKS");
			ds.Tables[0].Columns.Remove("COLUMN_DEF");
			ds.Tables[0].Columns.Remove("SQL_DATA_TYPE");
			ds.Tables[0].Columns.Remove("IS_NULLABLE");
			ds.Tables[0].Columns.Remove("SS_DATA_TYPE");

			return ds;
		}

		public static DataSet GetTablePrimaryKey( string tableName, string connString )
		{
			SqlConnection conn = new SqlConnection( connString );
			SqlCommand cmd = new SqlCommand("sp_pkeys", conn);
							
			cmd.CommandType = CommandType.StoredProcedure;
			cmd.Parameters.Add("@TABLE_NAME", SqlDbType.NVarChar, 384);
			cmd.Parameters["@TABLE_NAME"].Value = tableName;
							
			DataSet ds;
			SqlDataAdapter da = new SqlDataAdapter(cmd);
							
			ds = new DataSet();
			// The table name tableName + "PrimaryKeys" and the kept COLUMN_NAME column are both
			// needed for the key relation in GetFullTableDefiniton.
			da.Fill(ds, tableName + "PrimaryKeys");

			ds.Tables[0].Columns.Remove("TABLE_QUALIFIER");
			ds.Tables[0].Columns.Remove("TABLE_OWNER");
			ds.Tables[0].Columns.Remove("TABLE_NAME");

			return ds;
		}

		public static DataSet GetFieldDescriptions( string strTable, string connString )
		{
			SqlConnection conn = new SqlConnection( connString );
			SqlCommand cmd = new SqlCommand("GetFieldDescriptions", conn);
							
			cmd.CommandType = CommandType.StoredProcedure;
			// The parameter size is 30, so longer table names are cut to 30 characters when sent.
			cmd.Parameters.Add("@strTable", SqlDbType.NVarChar, 30);
			cmd.Parameters["@strTable"].Value = strTable;
							
			DataSet ds;
			SqlDataAdapter da = new SqlDataAdapter(cmd);
							
			ds = new DataSet();
			da.Fill(ds, strTable + "FieldDescriptions");

			return ds;
		}

		public static DataSet GetFullTableDefiniton( string tableName, bool isOspreyDb, string connString )
		{
			DataSet ds = GetTableColumns( tableName, connString );
			DataSet ds2 = GetTablePrimaryKey( tableName, connString );

			// Merge appends the key table after the columns table, so Tables[0] stays the columns
			// table that gets the new fields.
			ds.Merge ( ds2 );

			// create relation columnName -> primaryKeyColumn
			ds.Relations.Add("keyRelation", ds.Tables[tableName + "Columns"].Columns["COLUMN_NAME"], 
				ds.Tables[tableName + "PrimaryKeys"].Columns["COLUMN_NAME"] );
			
			// fields that are not in the Osprey database have no field descriptions
			DataSet ds3;
			if ( isOspreyDb )
			{
				ds3  = GetFieldDescriptions( tableName, connString );
				ds.Merge ( ds3 );
				// create relation from Column name -> FieldDescription
				ds.Relations.Add("fldRelation", ds.Tables[tableName + "Columns"].Columns["COLUMN_NAME"], 
					ds.Tables[tableName + "FieldDescriptions"].Columns["field_name"] );
			}
						
			// add new bool columns for keys and optional fields
			DataColumn dc = new DataColumn("KEY_FIELD");
			// Both new columns go on Tables[0], the columns table, and start as DBNull.
			dc.DataType = System.Type.GetType("System.Boolean");
			ds.Tables[0].Columns.Add(dc);
			DataColumn dc2 = new DataColumn("DESC_FIELD");
			dc2.DataType = System.Type.GetType("System.String");
			ds.Tables[0].Columns.Add(dc2);

			// now set the values
			DataRow[] keyRow;
			DataRow[] descRow;

			foreach (DataRow row in ds.Tables[0].Rows)
			{
				// Each column row is the parent, and its child rows are matching primary-key rows.
				// For example, with columns id and name and primary key id, id gets KEY_FIELD true
				// and name gets false.
				keyRow = row.GetChildRows("keyRelation");

				if ( keyRow.Length < 1 )
				{
					row["KEY_FIELD"] = false;
				}
				else
					row["KEY_FIELD"] = true;

				descRow = row.GetChildRows("fldRelation");

				if ( isOspreyDb )
				{
					if ( descRow.Length != 0 )
					{
						// An empty or DBNull value in the description row's second field falls
						// back to the column name. For example, a field cust_no with a blank
						// description gets DESC_FIELD "cust_no".
						if (descRow[0].ItemArray[1].ToString() == "")
							row["DESC_FIELD"] = row["COLUMN_NAME"].ToString();
						else
							row["DESC_FIELD"] = descRow[0].ItemArray[1].ToString();
					}
					else
						row["DESC_FIELD"] = row["COLUMN_NAME"].ToString();
				}
			}  // end foreach

			// The foreign-key constraint and the relations that point at the key table must be
			// dropped first, or the table collection refuses to remove it.
			ds.Tables[1].Constraints.Clear();
			ds.Relations.Clear();
			ds.Tables.RemoveAt( 1 );
			ds.Tables[0].TableName = tableName + "FullDefinition";
			return ds;
		}

		public static DataSet GetSprocParams( string storedProcedureName, string connString )
		{
			SqlConnection conn = new SqlConnection( connString );
			SqlCommand cmd = new SqlCommand("sp_sproc_columns", conn);
							
			cmd.CommandType = CommandType.StoredProcedure;
			cmd.Parameters.Add("@PROCEDURE_NAME", SqlDbType.NVarChar, 390);
			cmd.Parameters["@PROCEDURE_NAME"].Value = storedProcedureName;

			DataSet ds;
			SqlDataAdapter da = new SqlDataAdapter(cmd);
							
			ds = new DataSet();
			// This follows the same pattern as GetTableColumns, with the table named
			// storedProcedureName + "Params" and C_DATA_TYPE and DATAREADER_METHOD derived from
			// TYPE_NAME.
			da.Fill(ds, storedProcedureName + "Params");

			DataColumn dc = new DataColumn("C_DATA_TYPE");
			dc.DataType = System.Type.GetType("System.String");
			ds.Tables[0].Columns.Add(dc);

			dc = new DataColumn("DATAREADER_METHOD");
			dc.DataType = System.Type.GetType("System.String");
			ds.Tables[0].Columns.Add(dc);

			string temp;
			foreach (DataRow row in ds.Tables[0].Rows)
			{
				temp = row["TYPE_NAME"].ToString();
				row["C_DATA_TYPE"] = TypeConversions.SqlDataTypeToC( temp );
				row["DATAREADER_METHOD"] = TypeConversions.SqlDataTypeToDataReaderGet( temp );
			}

			ds.Tables[0].Columns.Remove("PROCEDURE_QUALIFIER");
			ds.Tables[0].Columns.Remove("PROCEDURE_OWNER");
			ds.Tables[0].Columns.Remove("PROCEDURE_NAME");
			ds.Tables[0].Columns.Remove("DATA_TYPE");
			ds.Tables[0].Columns.Remove("REMARKS");
			ds.Tables[0].Columns.Remove("SQL_DATA_TYPE");
			ds.Tables[0].Columns.Remove("CHAR_OCTET_LENGTH");
			ds.Tables[0].Columns.Remove("IS_NULLABLE");
			ds.Tables[0].Columns.Remove("SS_DATA_TYPE");

			return ds;
		}

		public static string GetTableDescription( string strTable, string connString )
		{
			SqlConnection conn = new SqlConnection( connString );
			SqlCommand cmd = new SqlCommand("GetTableDescription", conn);
							
			cmd.CommandType = CommandType.StoredProcedure;
			cmd.Parameters.Add("@RETURN_VALUE", SqlDbType.Int);
			cmd.Parameters["@RETURN_VALUE"].Size = 4;
			cmd.Parameters["@RETURN_VALUE"].Precision = 10;
			cmd.Parameters["@RETURN_VALUE"].Scale = 0;
			cmd.Parameters["@RETURN_VALUE"].Direction = ParameterDirection.ReturnValue;
			cmd.Parameters.Add("@strTable", SqlDbType.VarChar);
			cmd.Parameters["@strTable"].Size = 30;
			cmd.Parameters["@strTable"].Value = strTable;
							
			// Unlike Fill, ExecuteScalar needs an already open connection, and the finally block
			// closes it even when execution throws.
			cmd.Connection.Open();
			object temp;
			try
			{
				temp = cmd.ExecuteScalar();
			}
			finally
			{
				cmd.Connection.Close();
			}

			// The result is the first column of the first row the procedure selects, not its
			// return value. No row gives null, and a DBNull value makes the cast throw.
			return (string)temp;
		}

		public static bool CheckSprocExists( string procName, string connString )
		{
			SqlConnection conn = new SqlConnection( connString );
			SqlCommand cmd = new SqlCommand("CheckSprocExists", conn);
				
			cmd.CommandType = CommandType.StoredProcedure;
			cmd.Parameters.Add("@procName", SqlDbType.VarChar, 50);
			cmd.Parameters["@procName"].Value = procName;
					
			conn.Open();
			bool procExists;
			try
			{
				// Unboxing to bool requires the procedure to select a bit value. If it selects no
				// row, the result is null and the cast throws.
				procExists = (bool) cmd.ExecuteScalar();
			}
			finally
			{
				conn.Close();
			}
			return procExists;		
		}

		public static bool CheckTableExists( string tableName, string connString )
		{
			SqlConnection conn = new SqlConnection( connString );
			SqlCommand cmd = new SqlCommand("CheckTableExists", conn);
				
			cmd.CommandType = CommandType.StoredProcedure;
			cmd.Parameters.Add("@tableName", SqlDbType.VarChar, 50);
			cmd.Parameters["@tableName"].Value = tableName;
					
			conn.Open();
			bool tableExists;
			try
			{
				// This has the same rule as CheckSprocExists: the procedure must select a single
				// bit value.
				tableExists = (bool) cmd.ExecuteScalar();
			}
			finally
			{
				conn.Close();
			}
			return tableExists;		
		}
		
		public static bool CheckClientExists( string clientNo, string connString )
		{
			SqlConnection conn = new SqlConnection( connString );
			StringBuilder sqlString = new StringBuilder();
			sqlString.Append( "Select client_no from client where client_no = @clientNo" );

			SqlCommand cmd = new SqlCommand( sqlString.ToString(), conn );
			cmd.CommandType = CommandType.Text;
			// A null client number is sent as an empty string, so the check returns false instead
			// of failing.
			cmd.Parameters.AddWithValue( "@clientNo", clientNo ?? string.Empty );

			conn.Open();
			bool exists;
			try
			{
				// ExecuteScalar returns null only when no row matches, so any returned row means
				// the client exists.
				exists = cmd.ExecuteScalar() == null ? false : true ;
			}
			finally
			{
				conn.Close();
			}

			return exists;
		}

		public static bool CheckMatterExists( string clientNo, int mattNo, string connString )
		{
			SqlConnection conn = new SqlConnection( connString );
			StringBuilder sqlString = new StringBuilder();
			sqlString.Append( "Select matter_no from matter where client_no = @clientNo and matter_no = @mattNo" );

			SqlCommand cmd = new SqlCommand( sqlString.ToString(), conn );
			cmd.CommandType = CommandType.Text;
			cmd.Parameters.AddWithValue( "@clientNo", clientNo ?? string.Empty );
			// A matter exists only when both the client number and the matter number match one
			// row.
			cmd.Parameters.AddWithValue( "@mattNo", mattNo );

			conn.Open();
			bool exists;
			try
			{
				exists = cmd.ExecuteScalar() == null ? false : true ;
			}
			finally
			{
				conn.Close();
			}

			return exists;
		}

		/// <summary>
		/// Turns user input into a LIKE pattern. For example, "..smith" becomes "%smith", "o'neil"
		/// becomes "o''neil", and an empty string becomes "%", which matches everything. A null
		/// input throws on Length.
		/// </summary>
		public static string BuildSearchString( string searchStr )
		{
			string newStr = searchStr;
			if (searchStr.Length > 0)
			{
				// convert .. to SQL wildcard %
				newStr = newStr.Replace("..", "%");
				// escape any single quotes
				newStr = newStr.Replace("'", "''");
			}
			else
				newStr = "%";

			return newStr;
		}
		
		public static string ReturnDBUser(string connString)
		{			
			//This routine strips out the DB user 
			try 
			{ 
				int intStart;
				int intEnd;
				// The lookup is case-sensitive. For example, "server=s;user id=bob;pwd=x" gives
				// "user id=bob", then "bob". "User ID", or a missing semicolon after the user,
				// makes IndexOf return -1, and the next call throws, which the catch turns into an
				// empty string.
				intStart = connString.IndexOf("user id");
				intEnd = connString.IndexOf(";",intStart);
				string strUser = connString.Substring(intStart,intEnd-intStart);
				intStart = strUser.IndexOf("=");
				strUser = strUser.Substring(intStart+1);
				if (strUser.IndexOf(";") > 0) {
					strUser = strUser.Substring(0,strUser.Length-1);
				}
				// Trim removes the spaces in forms such as "user id = bob".
				strUser = strUser.Trim();
				return strUser;
			} 
			catch
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// The reader must be positioned before its first result set. The do loop handles that set
		/// before NextResult moves to the next one, and the method adds one table per result set.
		/// </summary>
		public static DataSet ConvertDataReaderToDataSet(SqlDataReader reader)
		{
			DataSet dataSet = new DataSet();

			do  
			{ 

				// Create new data table 
				DataTable schemaTable = reader.GetSchemaTable();
				DataTable dataTable = new DataTable();

				if (schemaTable != null) 
				{ 
					// A query returning records was executed 
					for(int i = 0; i < schemaTable.Rows.Count; i ++) 
					{
						DataRow dataRow  = schemaTable.Rows[i]; 
						string columnName = (string)dataRow["ColumnName"]; 
						// Add the column definition to the data table 
						DataColumn column = new DataColumn(columnName, (Type)dataRow["DataType"]); 
						dataTable.Columns.Add(column); 
					}

					dataSet.Tables.Add(dataTable); 

					// Fill the data table we just created 
					while ( reader.Read() ) 
					{
						DataRow dataRow = dataTable.NewRow(); 

						for ( int i = 0; i < reader.FieldCount; i ++ ) 
							dataRow[i] = reader.GetValue( i );

						dataTable.Rows.Add( dataRow ); 
					} 
				} 
				else 
				{
					// No records were returned 
					DataColumn column = new DataColumn("RowsAffected"); 
					dataTable.Columns.Add(column);
					dataSet.Tables.Add(dataTable); 
					DataRow dataRow = dataTable.NewRow(); 
					dataRow[0] = reader.RecordsAffected; 
					dataTable.Rows.Add( dataRow ); 
				} 
			} 
			while ( reader.NextResult() ); 

			return dataSet; 
		}

		#endregion

	}
}
