/*
 * Gets the next counter value by running a parameterless stored procedure and reading its scalar
 * result as an integer. Each GetNumber call opens and disposes its own connection, so no
 * connection state is kept between calls. Failures are logged and surface as
 * GlobalCounterException.
 */
using Serilog;
using System;
using System.Data;
using System.Data.SqlClient;

namespace Sydevan.CAM.Common.GlobalCounter
{
    public class StoredProcedureCounterSource : ICounterSource
    {
        private readonly string _connectionString;
        private readonly string _storedProcedureName;

        public StoredProcedureCounterSource(
            string connectionString, string storedProcedureName, bool failOnBadRead)
        {
            // Only null is rejected at construction; an empty connection string or procedure name
            // is not checked here and only fails once GetNumber runs.
            _connectionString = connectionString ?? throw new GlobalCounterException("connectionString is null");
            _storedProcedureName = storedProcedureName ?? throw new GlobalCounterException("storedProcedureName is null");
        }

        public int GetNumber()
        {
            try
            {
                Log.Debug("Trying to login in SQL database");

                using (SqlConnection conn = new SqlConnection(_connectionString))
                {
                    Log.Debug($"Connected to database, now executing stored procedure {_storedProcedureName}");

                    using (SqlCommand cmd = new SqlCommand(_storedProcedureName, conn))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;

                        conn.Open();
                        // ExecuteScalar returns the first column of the first row, and null when
                        // there are no rows. A DBNull value is not null, so it reaches the parse
                        // below and fails there.
                        object scalarResult = cmd.ExecuteScalar() ?? throw new GlobalCounterException("The stored procedure did not return a result.");

                        // Parsing the text form accepts any type whose string is an integer: a
                        // bigint 42 gives "42" and returns 42, while a decimal 42.5 fails.
                        if (int.TryParse(scalarResult.ToString(), out int number))
                        {
                            return number;
                        }
                        else
                        {
                            throw new GlobalCounterException($"The stored procedure did not return a valid integer value. But returned {scalarResult}");
                        }

                    }
                }

            }
            catch (Exception ex)
            {
                // The exceptions thrown above are caught here too, so they come back wrapped
                // again, with the message prefixed and the first exception kept as InnerException.
                string msg = "Error when using stored procedure for global counter with message " + ex.Message;
                Log.Error(ex, msg);
                throw new GlobalCounterException(msg, ex);

            }
        }
    }
}
