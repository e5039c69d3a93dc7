using System;
using System.Data;
using System.Data.SqlClient;

namespace Prirerio.Osprey.Common
{
    /// <summary>
    /// Runs stored procedures with their parameter values given in order.
    /// </summary>
    public sealed class SqlHelper
    {
        private SqlHelper()
        {
        }

        /// <summary>
        /// Binds the values in order to the procedure's parameters as SqlCommandBuilder.DeriveParameters
        /// finds them (the return value left out) and returns the first column of the first row, or
        /// null when there is no row.
        /// </summary>
        public static object ExecuteScalar(string connectionString, string spName, params object[] parameterValues)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            using (SqlCommand command = new SqlCommand(spName, connection))
            {
                command.CommandType = CommandType.StoredProcedure;
                connection.Open();
                if (parameterValues != null && parameterValues.Length > 0)
                {
                    SqlCommandBuilder.DeriveParameters(command);
                    int index = 0;
                    foreach (SqlParameter parameter in command.Parameters)
                    {
                        if (parameter.Direction == ParameterDirection.ReturnValue)
                            continue;
                        if (index == parameterValues.Length)
                            throw new ArgumentException("Fewer values than the parameters of " + spName);
                        parameter.Value = parameterValues[index++] ?? DBNull.Value;
                    }
                    if (index != parameterValues.Length)
                        throw new ArgumentException("More values than the parameters of " + spName);
                }
                return command.ExecuteScalar();
            }
        }
    }
}
