using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using SoldaTix;
using SoldaTix.DatabaseUtils;

namespace WombatDao
{
    /// <summary>
    /// The SQL Server side of an installed database: its catalogue name (the part number without
    /// dashes), connections to it, and attach, detach and delete of its data file, which lies in the
    /// database's folder (formulabook.mdf, fandeck.mdf or paintline.mdf by type).
    /// </summary>
    public static class DatabaseSqlExtensions
    {
        public static string SqlServerDatabaseName(this IDatabase database)
        {
            return DatabaseUtility.GetDatabaseNameFromPartNumber(database.Part);
        }

        /// <summary>
        /// A new, closed connection to the database on the application type's instance.
        /// </summary>
        public static SqlConnection CreateNewSqlConnection(this IDatabase database, EApplicationType applicationType)
        {
            return new SqlConnection(SqlConnectionProvider.GetConnectionStringForDatabase(applicationType, database.SqlServerDatabaseName()));
        }

        private static string DataFilePath(IDatabase database)
        {
            string fileName = database.Type == EDatabaseType.Fandeck ? "fandeck.mdf"
                : database.Type == EDatabaseType.PaintLine ? "paintline.mdf" : "formulabook.mdf";
            return Path.Combine(database.Path, fileName);
        }

        private static string LogFilePath(IDatabase database)
        {
            string dataFile = DataFilePath(database);
            return Path.Combine(Path.GetDirectoryName(dataFile), Path.GetFileNameWithoutExtension(dataFile) + "_log.ldf");
        }

        public static void Attach(this IDatabase database, EApplicationType applicationType)
        {
            if (!DatabaseUtility.AttachDatabase(database.SqlServerDatabaseName(), DataFilePath(database), SqlConnectionProvider.GetConnectionString(applicationType)))
            {
                throw new ApplicationException(string.Format("Could not attach {0} as SQL database {1}", DataFilePath(database), database.SqlServerDatabaseName()));
            }
        }

        public static void Detach(this IDatabase database, EApplicationType applicationType)
        {
            DatabaseUtility.DetachDatabase(database.SqlServerDatabaseName(), SqlConnectionProvider.GetConnectionString(applicationType));
        }

        /// <summary>
        /// Removes the SQL database, then any of its data or log file still left in the folder.
        /// </summary>
        public static void Delete(this IDatabase database, EApplicationType applicationType)
        {
            DatabaseUtility.RemoveDatabase(database.SqlServerDatabaseName(), SqlConnectionProvider.GetConnectionString(applicationType));
            foreach (var file in new[] { DataFilePath(database), LogFilePath(database) }.Where(File.Exists))
            {
                File.Delete(file);
            }
        }

        public static bool IsSQLServerDatabaseFilesExist(this IDatabase database)
        {
            return File.Exists(DataFilePath(database));
        }

        /// <summary>
        /// True when the folder holds the formula-book engine's store, whose files rest on its
        /// database definition (.dbd) files.
        /// </summary>
        public static bool IsGarroviaDatabaseFilesExist(this IDatabase database)
        {
            return Directory.Exists(database.Path) &&
                   Directory.GetFiles(database.Path).Any(f => string.Equals(Path.GetExtension(f), ".dbd", StringComparison.OrdinalIgnoreCase));
        }
    }
}
