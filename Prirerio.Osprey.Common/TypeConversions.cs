using System;

namespace Prirerio.Osprey.Common
{
	/// <summary>
	/// Maps SQL Server column types, as sp_columns names them, to the C# type that holds them and to
	/// the SqlDataReader method that reads them.
	/// </summary>
	public sealed class TypeConversions
	{
		private TypeConversions()
		{
		}

		/// <summary>
		/// "int identity" and similar names count as their base type; the result is trimmed and in
		/// lower case.
		/// </summary>
		private static string BaseType(string sqlType)
		{
			string type = (sqlType ?? string.Empty).Trim().ToLower();
			int space = type.IndexOf(' ');
			int bracket = type.IndexOf('(');
			if (bracket >= 0 && (space < 0 || bracket < space))
				space = bracket;
			return space < 0 ? type : type.Substring(0, space);
		}

		/// <summary>
		/// The C# type as written in code, for example "int" for int and "DateTime" for datetime; an
		/// unknown type gives "object".
		/// </summary>
		public static string SqlDataTypeToC(string sqlType)
		{
			switch (BaseType(sqlType))
			{
				case "bigint": return "long";
				case "int": return "int";
				case "smallint": return "short";
				case "tinyint": return "byte";
				case "bit": return "bool";
				case "decimal":
				case "numeric":
				case "money":
				case "smallmoney": return "decimal";
				case "float": return "double";
				case "real": return "float";
				case "date":
				case "datetime":
				case "datetime2":
				case "smalldatetime": return "DateTime";
				case "datetimeoffset": return "DateTimeOffset";
				case "time": return "TimeSpan";
				case "char":
				case "nchar":
				case "varchar":
				case "nvarchar":
				case "text":
				case "ntext":
				case "xml":
				case "sysname": return "string";
				case "binary":
				case "varbinary":
				case "image":
				case "timestamp":
				case "rowversion": return "byte[]";
				case "uniqueidentifier": return "Guid";
				default: return "object";
			}
		}

		/// <summary>
		/// The SqlDataReader method that reads the type, for example "GetInt32" for int; an unknown
		/// type gives "GetValue".
		/// </summary>
		public static string SqlDataTypeToDataReaderGet(string sqlType)
		{
			switch (SqlDataTypeToC(sqlType))
			{
				case "long": return "GetInt64";
				case "int": return "GetInt32";
				case "short": return "GetInt16";
				case "byte": return "GetByte";
				case "bool": return "GetBoolean";
				case "decimal": return "GetDecimal";
				case "double": return "GetDouble";
				case "float": return "GetFloat";
				case "DateTime": return "GetDateTime";
				case "DateTimeOffset": return "GetDateTimeOffset";
				case "TimeSpan": return "GetTimeSpan";
				case "string": return "GetString";
				case "byte[]": return "GetSqlBinary";
				case "Guid": return "GetGuid";
				default: return "GetValue";
			}
		}
	}
}
