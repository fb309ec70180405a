/*
 * Backs up the database named by the configured connection string to the file path in folder, by
 * opening that connection and running a parameterized BACKUP DATABASE command.
 */
using System.Data.SqlClient;

namespace Sydevan.Asms2.DataModelling
{
    public static class BackUp
    {
        public static void BackUpDatabase(string folder)
        {
            var con = new SqlConnection(ASMS2.Common.ConfigManager.ConnectionStringASMS2);
            var Database = con.Database;

            var q = @"BACKUP DATABASE  @database
                TO DISK = @folder";
            using (var cmd = new SqlCommand(q, con))
            {
                cmd.Parameters.AddWithValue("@database", Database);
                // A null folder is sent as an empty string so the parameter always carries a
                // value.
                cmd.Parameters.AddWithValue("@folder", (object)folder ?? string.Empty);
                con.Open();
                cmd.ExecuteNonQuery();
            }
        }
    }
}
