namespace SoldaTix.DatabaseUtils
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using log4net;

    /// <summary>
    /// The SQL Server side of the paint databases: attaching a database from its data (.mdf) file,
    /// detaching and removing it, and finding what is attached. Every method takes the connection
    /// string of the instance (catalog master).
    /// </summary>
    public static partial class DatabaseUtility
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(DatabaseUtility));

        /// <summary>
        /// A formula book's database, named after its part number: the part's "CF", "CFL" or "CFH"
        /// prefix with the formula-book part type (705), dashes removed.
        /// </summary>
        private static readonly Regex PartNumberDatabaseName = new Regex(@"CF[LH]?" + Database.TypeFormulaBook, RegexOptions.IgnoreCase);

        private static SqlConnection Open(string connectionString)
        {
            var connection = new SqlConnection(connectionString);
            connection.Open();
            return connection;
        }

        private static string QuoteName(string name)
        {
            return "[" + name.Replace("]", "]]") + "]";
        }

        private static bool IsDatabaseAttached(SqlConnection connection, string databaseName)
        {
            using (var command = new SqlCommand("SELECT COUNT(*) FROM sys.databases WHERE name = @name", connection))
            {
                command.Parameters.AddWithValue("@name", databaseName);
                return Convert.ToInt32(command.ExecuteScalar()) > 0;
            }
        }

        public static bool IsDatabaseAttached(string connectionString, string databaseName)
        {
            using (var connection = Open(connectionString))
            {
                return IsDatabaseAttached(connection, databaseName);
            }
        }

        /// <summary>
        /// Attaches the data file under the given name; the server rebuilds a missing log file. A
        /// database already attached under that name counts as attached. A refusal by the server
        /// is logged and gives false.
        /// </summary>
        public static bool AttachDatabase(string databaseName, string mdfFilePath, string connectionString)
        {
            try
            {
                using (var connection = Open(connectionString))
                {
                    if (IsDatabaseAttached(connection, databaseName))
                    {
                        Log.Info(string.Format("Database [{0}] is already attached.", databaseName));
                        return true;
                    }
                    using (var command = new SqlCommand("sp_attach_db", connection) { CommandType = CommandType.StoredProcedure })
                    {
                        command.Parameters.AddWithValue("@dbname", databaseName);
                        command.Parameters.AddWithValue("@filename1", mdfFilePath);
                        command.ExecuteNonQuery();
                    }
                    Log.Info(string.Format("Attached [{0}] as database [{1}].", mdfFilePath, databaseName));
                    return true;
                }
            }
            catch (SqlException ex)
            {
                Log.Warn(string.Format("Could not attach [{0}] as database [{1}]: {2}", mdfFilePath, databaseName, ex.Message), ex);
                return false;
            }
        }

        /// <summary>
        /// Detaches the database, leaving its files in place. Other sessions on it are ended first,
        /// pooled connections of this process included. Nothing happens when it is not attached.
        /// </summary>
        public static void DetachDatabase(string databaseName, string connectionString)
        {
            using (var connection = Open(connectionString))
            {
                if (!IsDatabaseAttached(connection, databaseName))
                {
                    Log.Info(string.Format("Database [{0}] is not attached; nothing to detach.", databaseName));
                    return;
                }
                EndOtherSessions(connection, databaseName);
                using (var command = new SqlCommand("sp_detach_db", connection) { CommandType = CommandType.StoredProcedure })
                {
                    command.Parameters.AddWithValue("@dbname", databaseName);
                    command.ExecuteNonQuery();
                }
                Log.Info(string.Format("Detached database [{0}].", databaseName));
            }
        }

        /// <summary>
        /// Drops the database, which deletes its data and log files. Other sessions on it are
        /// ended first. Nothing happens when it is not attached.
        /// </summary>
        public static void RemoveDatabase(string databaseName, string connectionString)
        {
            using (var connection = Open(connectionString))
            {
                RemoveDatabase(connection, databaseName);
            }
        }

        private static void RemoveDatabase(SqlConnection connection, string databaseName)
        {
            if (!IsDatabaseAttached(connection, databaseName))
            {
                Log.Info(string.Format("Database [{0}] is not attached; nothing to remove.", databaseName));
                return;
            }
            EndOtherSessions(connection, databaseName);
            using (var command = new SqlCommand("DROP DATABASE " + QuoteName(databaseName), connection))
            {
                command.ExecuteNonQuery();
            }
            Log.Info(string.Format("Removed database [{0}].", databaseName));
        }

        private static void EndOtherSessions(SqlConnection connection, string databaseName)
        {
            SqlConnection.ClearAllPools();
            using (var command = new SqlCommand("ALTER DATABASE " + QuoteName(databaseName) + " SET SINGLE_USER WITH ROLLBACK IMMEDIATE", connection))
            {
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Removes every formula book's database (made again from its book); paint lines, fandecks,
        /// MatchRite, CUSTOMER and the system databases stay.
        /// </summary>
        public static void RemoveAllSQLPartNumberDatabases(string connectionString)
        {
            using (var connection = Open(connectionString))
            {
                var names = new List<string>();
                using (var command = new SqlCommand("SELECT name FROM sys.databases", connection))
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        names.Add(reader.GetString(0));
                    }
                }
                foreach (var name in names.Where(n => PartNumberDatabaseName.IsMatch(n)))
                {
                    RemoveDatabase(connection, name);
                }
            }
        }

        /// <summary>
        /// Deletes every log (.ldf) file in the folder, whichever database it belonged to.
        /// </summary>
        public static void DeleteAllLdfFiles(string directory)
        {
            foreach (var file in Directory.GetFiles(directory).Where(f => string.Equals(Path.GetExtension(f), ".ldf", StringComparison.OrdinalIgnoreCase)))
            {
                File.Delete(file);
            }
        }
    }
}
