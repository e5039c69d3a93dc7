/*
 * Escapes single quotes by doubling them for SQL string literals.
 */
namespace OspreyReportUtils
{
    public static class CustomExtension
    {
        public static string SanitizeForSqlUse(this string str)
        {
            // For example, it's becomes it''s; a null string throws NullReferenceException.
            return str.Replace("'", "''");
        }
    }
}
