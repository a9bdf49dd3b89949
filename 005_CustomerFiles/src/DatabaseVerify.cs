using System.Data.SqlClient;
using log4net;

namespace CustomerFiles
{
    /// <summary>
    /// Checks that a backup file is a complete, readable backup set (RESTORE VERIFYONLY) before it is
    /// kept. A bad file makes the server answer with an error, which is thrown as a SqlException.
    /// </summary>
    public class DatabaseVerify
    {
        private readonly ILog _log;

        public DatabaseVerify(ILog log)
        {
            _log = log;
        }

        public void VerifySQL_Database(string connectionString, string backupFile)
        {
            using (var connection = new SqlConnection(connectionString))
            {
                connection.Open();
                using (var command = new SqlCommand("RESTORE VERIFYONLY FROM DISK = @backupFile", connection) { CommandTimeout = 0 })
                {
                    command.Parameters.AddWithValue("@backupFile", backupFile);
                    command.ExecuteNonQuery();
                }
            }
            _log.Info("The backup set on " + backupFile + " is valid.");
        }
    }
}
