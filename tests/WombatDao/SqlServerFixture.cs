/*
 * Creates the MatchRite database on the MATCHRITE instance from WombatDao's resource scripts. Its
 * files go into a temp folder. xUnit builds one instance for the "SqlServer" collection and
 * disposes it after the collection's last test. Static helpers run SQL over short-lived
 * connections and remove a test's part-number database.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Resources;
using SoldaTix;
using SoldaTix.DatabaseUtils;
using WombatDao;
using Xunit;

namespace Tests.WombatDao
{
    /// <summary>
    /// The MatchRite database on the SQL Server stand-in's MATCHRITE instance, created from
    /// WombatDao's own CreateSql script in a temp folder; shared by the tests of the collection.
    /// </summary>
    public class SqlServerFixture : IDisposable
    {
        /// <summary>
        /// With Pooling=false, closing a SqlConnection ends its session, so DROP DATABASE is not
        /// blocked by pooled connections still open.
        /// </summary>
        public const string MasterConnection = "Data Source=localhost\\MATCHRITE;Initial Catalog=Master;User ID=sa;Password=x;Pooling=false";

        public SqlServerFixture()
        {
            Folder = Path.Combine(Path.GetTempPath(), "wombatdao-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            // A MatchRite database left over from an earlier run is dropped first, so the create
            // does not fail.
            Execute(MasterConnection, "IF DB_ID('MatchRite') IS NOT NULL DROP DATABASE [MatchRite]");
            // The create script is formatted with the database name and a file path inside Folder.
            Execute(MasterConnection, string.Format(Script("CreateMatchriteSqlDatabase"), "MatchRite", Path.Combine(Folder, "MatchRite")));
            // Replace changes Initial Catalog to MatchRite, so CreateSql runs inside the new
            // database rather than master.
            Execute(MasterConnection.Replace("Master", "MatchRite"), Script("CreateSql"));
        }

        public string Folder { get; private set; }

        public static string Script(string name)
        {
            // GetString returns null for a resource name that is not there.
            return new ResourceManager("WombatDao.Properties.Resources", typeof(SqlConnectionProvider).Assembly).GetString(name);
        }

        public static void Execute(string connectionString, string sql)
        {
            using (var connection = new SqlConnection(connectionString))
            {
                connection.Open();
                using (var command = new SqlCommand(sql, connection))
                {
                    command.ExecuteNonQuery();
                }
            }
        }

        public static object Scalar(string connectionString, string sql)
        {
            using (var connection = new SqlConnection(connectionString))
            {
                connection.Open();
                using (var command = new SqlCommand(sql, connection))
                {
                    // ExecuteScalar gives the first column of the first row, or null when no row
                    // comes back.
                    return command.ExecuteScalar();
                }
            }
        }

        /// <summary>A test's part-number database on the MATCHRITE instance and its folder, removed.</summary>
        public static void RemovePartNumberDatabase(string part, string folder)
        {
            try
            {
                // The database goes before its folder; if RemoveDatabase throws, the folder is not
                // deleted, and the exception is swallowed.
                DatabaseUtility.RemoveDatabase(DatabaseUtility.GetDatabaseNameFromPartNumber(part), SqlConnectionProvider.GetConnectionString(EApplicationType.Matchrite));
                Directory.Delete(folder, true);
            }
            catch (Exception)
            {
            }
        }

        public void Dispose()
        {
            try
            {
                // The folder holding the database files is deleted after the drop; errors are
                // swallowed so teardown never fails.
                Execute(MasterConnection, "DROP DATABASE [MatchRite]");
                Directory.Delete(Folder, true);
            }
            catch (Exception)
            {
            }
        }
    }

    /// <summary>
    /// Binds the name "SqlServer" to SqlServerFixture; classes marked with this collection share
    /// one fixture instance.
    /// </summary>
    [CollectionDefinition("SqlServer")]
    public class SqlServerCollection : ICollectionFixture<SqlServerFixture>
    {
    }
}
