/*
 * Runs DatabaseUtility and Database operations against real SQL Server instances. Each test
 * creates a paint-line database whose files sit in a per-test temporary folder. A removal action
 * is queued for every database, and Dispose runs those actions before deleting the folder. Data
 * added through the optional SQL statements lets queries be checked after detach, attach and
 * lookup.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using SoldaTix;
using SoldaTix.DatabaseUtils;
using Tests.WombatDao;
using WombatDao;
using WombatLegacy.BaseBarcode;
using Xunit;

namespace Tests.SqlServer
{
    /// <summary>
    /// The SQL Server jobs through the SQL Server stand-in that build.sh starts: databases by part
    /// number attached, detached and removed, queries with parameters, both instances, errors.
    /// </summary>
    [Collection("SqlServer")]
    public class SqlServerTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own uniquely named
        /// folder.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "sqltests-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Each entry removes one database that CreatePaintLine made.
        /// </summary>
        private readonly List<Action> _cleanup = new List<Action>();

        public SqlServerTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            // Databases are removed first because while attached they keep their mdf and ldf files
            // in the folder.
            foreach (var action in _cleanup) action();
            Directory.Delete(_folder, true);
        }

        /// <summary>A paint line in its own folder whose SQL database exists, created from paintline.mdf.</summary>
        private IDatabase CreatePaintLine(EApplicationType applicationType, string part = null, params string[] sql)
        {
            // Each line gets its own subfolder. Unless a part is given, it also gets "CFH903-"
            // plus 8 random hex characters, so SQL database names never collide between tests.
            var database = new Database("Test line", Path.Combine(_folder, Guid.NewGuid().ToString("N")),
                part ?? "CFH903-" + Guid.NewGuid().ToString("N").Substring(0, 8), "1", EDatabaseType.PaintLine);
            Directory.CreateDirectory(database.Path);
            string connectionString = SqlConnectionProvider.GetConnectionString(applicationType);
            // The database files are placed inside the line's folder, where Attach and Delete
            // later look for paintline.mdf.
            SqlServerFixture.Execute(connectionString, "CREATE DATABASE [" + database.SqlServerDatabaseName() + "] ON PRIMARY (NAME = N'paintline', FILENAME = N'" +
                Path.Combine(database.Path, "paintline.mdf") + "') LOG ON (NAME = N'paintline_log', FILENAME = N'" + Path.Combine(database.Path, "paintline_log.ldf") + "')");
            // The removal is queued right after creation, so the database is removed even if a
            // later statement fails.
            _cleanup.Add(() => DatabaseUtility.RemoveDatabase(database.SqlServerDatabaseName(), connectionString));
            using (var connection = database.CreateNewSqlConnection(applicationType))
            {
                connection.Open();
                // The extra statements run in the order given, on the new database.
                foreach (var statement in sql) new SqlCommand(statement, connection).ExecuteNonQuery();
            }
            return database;
        }

        /// <summary>
        /// Runs one query through the Matchrite instance and returns the first column of the first
        /// row.
        /// </summary>
        private static object Scalar(IDatabase database, string sql)
        {
            using (var connection = database.CreateNewSqlConnection(EApplicationType.Matchrite))
            {
                connection.Open();
                return new SqlCommand(sql, connection).ExecuteScalar();
            }
        }

        [Fact]
        public void DatabaseIsDetachedAttachedAgainFromItsMdfAndDeleted()
        {
            var database = CreatePaintLine(EApplicationType.Matchrite, null, "CREATE TABLE COLORS (ColorId int NOT NULL PRIMARY KEY, ColorName nvarchar(255))",
                "INSERT INTO COLORS (ColorId, ColorName) VALUES (1, N'Harbour Blue')");
            string connectionString = SqlConnectionProvider.GetConnectionString(EApplicationType.Matchrite);
            string mdf = Path.Combine(database.Path, "paintline.mdf");
            Assert.True(DatabaseUtility.IsDatabaseAttached(connectionString, database.SqlServerDatabaseName()));

            // Detach leaves the mdf in place. The ldf files are then deleted, so Attach must
            // rebuild the database from the mdf alone.
            database.Detach(EApplicationType.Matchrite);
            DatabaseUtility.DeleteAllLdfFiles(database.Path);
            Assert.False(DatabaseUtility.IsDatabaseAttached(connectionString, database.SqlServerDatabaseName()));
            Assert.True(database.IsSQLServerDatabaseFilesExist());
            Assert.Empty(Directory.GetFiles(database.Path, "*.ldf"));

            database.Attach(EApplicationType.Matchrite);
            // The row inserted before detaching survives the round trip.
            Assert.Equal("Harbour Blue", Scalar(database, "SELECT ColorName FROM COLORS WHERE ColorId = 1"));

            // Delete both drops the registration and removes the mdf file.
            database.Delete(EApplicationType.Matchrite);
            Assert.False(DatabaseUtility.IsDatabaseAttached(connectionString, database.SqlServerDatabaseName()));
            Assert.False(File.Exists(mdf));
        }

        [Fact]
        public void AttachRefusesAMissingFileAndAcceptsAnAttachedDatabase()
        {
            var database = CreatePaintLine(EApplicationType.Matchrite);
            string connectionString = SqlConnectionProvider.GetConnectionString(EApplicationType.Matchrite);

            // Attaching a database that is already attached still reports success.
            Assert.True(DatabaseUtility.AttachDatabase(database.SqlServerDatabaseName(), Path.Combine(database.Path, "paintline.mdf"), connectionString));
            // An mdf that does not exist gives false, and no database is registered under that
            // name.
            Assert.False(DatabaseUtility.AttachDatabase("CFH903MISSING", Path.Combine(_folder, "missing.mdf"), connectionString));
            Assert.False(DatabaseUtility.IsDatabaseAttached(connectionString, "CFH903MISSING"));
        }

        [Fact]
        public void RemoveAllPartNumberDatabasesKeepsTheOthers()
        {
            // The 705 part has a tick-based suffix so repeated runs produce a different name.
            var book = CreatePaintLine(EApplicationType.Mrdc, "CFH705-" + (DateTime.Now.Ticks % 1000000));
            var other = CreatePaintLine(EApplicationType.Mrdc);
            string connectionString = SqlConnectionProvider.GetConnectionString(EApplicationType.Mrdc);

            // The 705 database is removed along with its mdf, while the 903 line created next to
            // it stays attached.
            DatabaseUtility.RemoveAllSQLPartNumberDatabases(connectionString);

            Assert.False(DatabaseUtility.IsDatabaseAttached(connectionString, book.SqlServerDatabaseName()));
            Assert.False(File.Exists(Path.Combine(book.Path, "paintline.mdf")));
            Assert.True(DatabaseUtility.IsDatabaseAttached(connectionString, other.SqlServerDatabaseName()));
        }

        [Fact]
        public void BaseBarcodeReaderFindsTheBarcodeWithParameters()
        {
            var database = CreatePaintLine(EApplicationType.Matchrite, null,
                "CREATE TABLE BASES (BaseId int NOT NULL PRIMARY KEY, BaseName nvarchar(100), DisplayName nvarchar(100), CalsetName nvarchar(255))",
                "CREATE TABLE PRODUCTLINES (ProductLineId int NOT NULL PRIMARY KEY, BaseId int, Option1 nvarchar(100), Option2 nvarchar(100), Option3 nvarchar(100), Option4 nvarchar(100), ProductName nvarchar(255))",
                "CREATE TABLE UPCSET (SetId int NOT NULL PRIMARY KEY, SetName nvarchar(100), IsDefault char(1))",
                "CREATE TABLE UPCVALUES (SetId int NOT NULL, ProductId int, CanSize int, UPCCode nvarchar(100))",
                "INSERT INTO BASES VALUES (1, N'Pastel', N'Pastel', NULL); INSERT INTO BASES VALUES (2, N'Deep', N'Deep', NULL)",
                "INSERT INTO PRODUCTLINES VALUES (10, 1, N'Interior', N'Flat', NULL, NULL, N'Interior Flat'); INSERT INTO PRODUCTLINES VALUES (11, 2, N'Interior', N'Flat', NULL, NULL, N'Interior Flat')",
                "INSERT INTO UPCSET VALUES (1, N'Retail', 'Y'); INSERT INTO UPCSET VALUES (2, N'Trade', 'N')",
                "INSERT INTO UPCVALUES VALUES (1, 10, 2, N'012345678905'); INSERT INTO UPCVALUES VALUES (1, 11, 2, N'099999999997'); INSERT INTO UPCVALUES VALUES (2, 10, 2, N'055555555553')");
            string connectionString = SqlConnectionProvider.GetConnectionString(EApplicationType.Matchrite);
            var selections = new List<string> { "Interior", "Flat" };

            var trade = new BaseBarcodeReaderFactory().CreateSQLBaseBarCodeReader(database, connectionString, "Trade");
            Assert.Equal("055555555553", trade.GetBarcodeFor(selections, "Pastel", 2));
            // No UPC row has can size 3, so the answer is empty.
            Assert.Equal("", trade.GetBarcodeFor(selections, "Pastel", 3));

            // A set the database does not hold falls back to the one flagged as default.
            var unknown = new BaseBarcodeReaderFactory().CreateSQLBaseBarCodeReader(database, connectionString, "Gone");
            Assert.Equal("099999999997", unknown.GetBarcodeFor(selections, "Deep", 2));
            // Set names are listed for the paint line whatever set the reader was created for.
            Assert.Equal(new[] { "Retail", "Trade" }, unknown.GetBarcodeSetNamesForPaintLine(database));
        }

        [Fact]
        public void BothInstancesAnswerAsSqlConnectionProviderNamesThem()
        {
            var database = CreatePaintLine(EApplicationType.Matchrite);
            // Each application type's connection string must reach its own named instance.
            foreach (var (type, instance) in new[] { (EApplicationType.Matchrite, "MATCHRITE"), (EApplicationType.Mrdc, "MRDC") })
            {
                using (var connection = new SqlConnection(SqlConnectionProvider.GetConnectionString(type)))
                {
                    connection.Open();
                    Assert.Equal(instance, new SqlCommand("SELECT SERVERPROPERTY('InstanceName')", connection).ExecuteScalar());
                }
            }
            // The line was created on the Matchrite instance only, so the MRDC instance does not
            // see it.
            Assert.False(DatabaseUtility.IsDatabaseAttached(SqlConnectionProvider.GetConnectionString(EApplicationType.Mrdc), database.SqlServerDatabaseName()));
        }

        [Fact]
        public void UnknownTableArrivesAsSqlException()
        {
            var database = CreatePaintLine(EApplicationType.Matchrite);
            var error = Assert.Throws<SqlException>(() => Scalar(database, "SELECT COUNT(*) FROM NOSUCHTABLE"));
            // 208 is SQL Server's error number for an invalid object name, and it reaches the
            // caller in SqlException.Number.
            Assert.Equal(208, error.Number);
        }
    }
}
