using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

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
                    SqlParameter[] inputs = command.Parameters.Cast<SqlParameter>()
                        .Where(parameter => parameter.Direction != ParameterDirection.ReturnValue).ToArray();
                    if (inputs.Length != parameterValues.Length)
                        throw new ArgumentException("Parameter count does not match parameter value count for " + spName);
                    for (int i = 0; i < inputs.Length; i++)
                        inputs[i].Value = parameterValues[i] ?? DBNull.Value;
                }
                return command.ExecuteScalar();
            }
        }
    }
}
