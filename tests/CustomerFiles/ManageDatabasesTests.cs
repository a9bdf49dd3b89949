/*
 * Each test gets a freshly created CUSTOMER database with its data file in a temp folder, built
 * from the DataSet's tables minus the upgrade tables and columns. It drives ManageDatabases
 * through schema upgrade, backup and restore (plain, zipped, legacy archive and invalid file),
 * repair, compression, formula-book restore and scheduled backup. The results are checked with
 * direct SQL queries against the server. Backup copies that land in My Documents are recorded so
 * Dispose can delete them, then the database and folder are removed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using CustomerFiles;
using Ionic.Zip;
using Microsoft.Win32;
using PriviDor.Dao;
using SoldaTix.Utility;
using Tests.WombatDao;
using WombatDao.CustomerFiles;
using Xunit;

namespace Tests.CustomerFiles
{
    using CustomerFilesData = global::WombatDao.CustomerFiles.CustomerFiles;

    /// <summary>
    /// Customer database upkeep through ManageDatabases, handed the program's own CustomerFilesDao,
    /// on the SQL Server stand-in (localhost\MATCHRITE). Each test starts from a ColorDesigner-era
    /// CUSTOMER database: the DataSet's tables without what the Wombat and 2.0 upgrades add, plus REFL16,
    /// with the shorter PIGMENTID and PRODLINE that the upgrades lengthen.
    /// </summary>
    [Collection("SqlServer")]
    public class ManageDatabasesTests : IDisposable
    {
        /// <summary>
        /// Connection to the server's master database. Other databases are reached by replacing
        /// "Master" in this string, so that word must stay in it.
        /// </summary>
        private const string MasterConnection = SqlServerFixture.MasterConnection;
        /// <summary>
        /// Pooling is off so a closed connection ends its server session at once; a pooled session
        /// would keep CUSTOMER in use and block DROP DATABASE and restore.
        /// </summary>
        private const string CustomerConnection = "Data Source=localhost\\MATCHRITE;Initial Catalog=CUSTOMER;User ID=sa;Password=x;Pooling=false";
        /// <summary>
        /// Tables left out of the starting schema because the upgrade creates them; each name must
        /// match a DataSet table name exactly to be skipped.
        /// </summary>
        private static readonly string[] UpgradeTables = { "FORMULAWithCustomerID", "CanSizeView", "CustomerFormulaView", "AVAILABLECANSIZES", "ALLCOLORANTS", "REFLECTANCES" };
        /// <summary>
        /// Columns removed from every remaining table, whichever table they belong to, since the
        /// upgrade adds them.
        /// </summary>
        private static readonly string[] UpgradeColumns = { "DATABASEPARTNUMBER", "DATABASEVERSIONNUMBER", "COLORANTFILE", "BASE803ID", "CALSETID", "WHILECOLORANTID", "TOPOFFCOLORANTID", "OVERFILLPERCENT", "PREFILLPERCENT" };
        /// <summary>
        /// Type overrides applied in any table that has a column of this name. The upgrade test
        /// checks that they grow to 50 and 255 characters.
        /// </summary>
        private static readonly Dictionary<string, string> ColorDesignerTypes = new Dictionary<string, string> { { "PIGMENTID", "nvarchar(20)" }, { "PRODLINE", "nvarchar(40)" } };

        /// <summary>
        /// Holds the CUSTOMER data file, backups, the install tree and archives for one test.
        /// Deleted in Dispose.
        /// </summary>
        private readonly string _folder;
        private readonly ManageDatabases _manage;
        /// <summary>
        /// My Documents paths of backup copies made during the test, deleted in Dispose whether or
        /// not the test passed.
        /// </summary>
        private readonly List<string> _myDocumentsFiles = new List<string>();

        public ManageDatabasesTests()
        {
            _folder = Path.Combine(Path.GetTempPath(), "customerfiles-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_folder);
            // A database left behind by an earlier failed run is dropped first, so CREATE DATABASE
            // cannot collide.
            SqlServerFixture.Execute(MasterConnection, "IF DB_ID('CUSTOMER') IS NOT NULL DROP DATABASE [CUSTOMER]");
            // The data file is placed in the test folder so the compression test can measure
            // customer.mdf directly.
            SqlServerFixture.Execute(MasterConnection, string.Format("CREATE DATABASE [CUSTOMER] ON PRIMARY (NAME = N'CUSTOMER', FILENAME = N'{0}')", Path.Combine(_folder, "customer.mdf")));
            var sql = new StringBuilder();
            foreach (DataTable table in new CustomerFilesData().Tables.Cast<DataTable>().Where(t => !UpgradeTables.Contains(t.TableName)))
            {
                var columns = table.Columns.Cast<DataColumn>().Where(c => !UpgradeColumns.Contains(c.ColumnName));
                // One CREATE TABLE per table. Column types come from
                // CustomerDatabaseFixture.SqlType unless overridden, e.g. COLORANT.PIGMENTID
                // becomes nvarchar(20).
                sql.AppendFormat("CREATE TABLE {0} ({1});\n", table.TableName, string.Join(", ", columns.Select(c => c.ColumnName + " " + (ColorDesignerTypes.TryGetValue(c.ColumnName, out var type) ? type : CustomerDatabaseFixture.SqlType(c)))));
            }
            // CONFIG is not among the DataSet's tables, so it is created by hand.
            sql.Append("CREATE TABLE CONFIG (NAME nvarchar(50), VALUE nvarchar(255));\n");
            // Sixteen float columns in 20-step wavelengths: i = 0 gives R400, i = 15 gives R700
            // (400 + 20 × 15).
            sql.Append("CREATE TABLE REFL16 (COLORID uniqueidentifier, TYPE smallint, " + string.Join(", ", Enumerable.Range(0, 16).Select(i => "R" + (400 + 20 * i) + " float")) + ");\n");
            // The whole schema goes in one batch, sent over CustomerConnection because the
            // database now exists.
            SqlServerFixture.Execute(CustomerConnection, sql.ToString());

            // The data-access object finds installed paint lines through an InstalledDatabasesDao
            // rooted at the test folder.
            _manage = new ManageDatabases(new FileUtils())
            {
                CustomerFilesDao = CustomerFilesDaoFactory.CreateCustomerFilesDao(null, new InstalledPaintLineFactory(new InstalledDatabasesDao(_folder)), null)
            };
        }

        /// <summary>
        /// The My Documents files are deleted before the try block, so they go even if the drop or
        /// folder delete fails.
        /// </summary>
        public void Dispose()
        {
            foreach (var file in _myDocumentsFiles) FileUtils.DeleteFileIfExists(file);
            try
            {
                // Cleanup errors are swallowed, so a failed drop or folder delete does not hide
                // the test's own result. IF DB_ID covers tests that already dropped CUSTOMER.
                SqlServerFixture.Execute(MasterConnection, "IF DB_ID('CUSTOMER') IS NOT NULL DROP DATABASE [CUSTOMER]");
                Directory.Delete(_folder, true);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Queries CUSTOMER unless another connection string is passed.
        /// </summary>
        private static object Scalar(string sql, string connectionString = CustomerConnection)
        {
            return SqlServerFixture.Scalar(connectionString, sql);
        }

        /// <summary>
        /// Used for COUNT(*) results and also for CHARACTER_MAXIMUM_LENGTH values.
        /// </summary>
        private static int Count(string sql, string connectionString = CustomerConnection)
        {
            return Convert.ToInt32(Scalar(sql, connectionString));
        }

        /// <summary>
        /// The schema conversion runs before the customer-database update; the tests then expect
        /// version "2.0".
        /// </summary>
        private void Upgrade()
        {
            _manage.UpdateDatabaseFromColorDesignerToWombat();
            _manage.UpdateCustomerDatabase();
        }

        /// <summary>Backs up CUSTOMER into a folder of the test; the backup left in My Documents is removed after the test.</summary>
        private string Backup()
        {
            // The backup goes to a folder inside the test folder, so Dispose removes it.
            string target = Path.Combine(_folder, "backups");
            Directory.CreateDirectory(target);
            string myDocumentsFile;
            // BackupDatabase reports success and hands back the path of the copy it left in My
            // Documents; that path is recorded for Dispose.
            Assert.True(_manage.BackupDatabase(target, null, out myDocumentsFile));
            _myDocumentsFiles.Add(myDocumentsFile);
            // The copy in the target folder carries the same file name as the My Documents file.
            string copy = Path.Combine(target, Path.GetFileName(myDocumentsFile));
            Assert.True(File.Exists(copy));
            return copy;
        }

        /// <summary>
        /// The outcome is captured through the two callbacks and read as soon as RestoreDatabase
        /// returns, so only callbacks invoked before it returns are seen.
        /// </summary>
        private Exception Restore(string file, out bool completed)
        {
            bool done = false;
            Exception error = null;
            _manage.RestoreDatabase(file, null, ok => done = ok, ex => error = ex);
            completed = done;
            return error;
        }

        [Fact]
        public void TestConnectionIsTrueOnlyWhileTheCustomerDatabaseExists()
        {
            // True with CUSTOMER present, false once it is dropped. A ".invalid" host name never
            // resolves, so an unreachable server also gives false.
            Assert.True(_manage.TestConnection());
            SqlServerFixture.Execute(MasterConnection, "DROP DATABASE [CUSTOMER]");
            Assert.False(_manage.TestConnection());
            Assert.False(new ManageDatabases("nosuchserver.invalid", new FileUtils()).TestConnection());
        }

        [Fact]
        public void ListedServersAreLocalhostAndThoseWhoseMatchriteInstanceHoldsTheCustomerDatabase()
        {
            // This first listing runs while CUSTOMER exists, so instance probes can find it.
            var withCustomer = _manage.ListAvailableSQLServers();
            // The probes' pooled sessions would keep the database in use.
            SqlConnection.ClearAllPools();
            SqlServerFixture.Execute(MasterConnection, "DROP DATABASE [CUSTOMER]");
            var withoutCustomer = _manage.ListAvailableSQLServers();

            // The stand-in's browser names localhost for both of its instances, so it is probed twice more.
            Assert.Equal(new[] { "localhost", "localhost", "localhost" }, withCustomer);
            // With CUSTOMER gone no probe succeeds, leaving only the localhost entry that is
            // listed regardless.
            Assert.Equal(new[] { "localhost" }, withoutCustomer);
        }

        [Fact]
        public void UpgradeBringsAColorDesignerDatabaseToVersion2AndCanRunAgain()
        {
            var colorId = Guid.NewGuid();
            // R and B of -1 mark missing channels. The upgrade turns them into NULL and leaves G =
            // 20 alone, as checked below.
            SqlServerFixture.Execute(CustomerConnection, string.Format("INSERT INTO COLOR (COLORID, CUSTOMERID, R, G, B) VALUES ('{0}', '{1}', -1, 20, -1)", colorId, Guid.NewGuid()));
            // The REFL16 row has value i/100 in column R(400 + 20i), so R700 (i = 15) holds 0.15.
            // The upgrade must move it to a REFLECTANCES row with Wavelength '700'.
            SqlServerFixture.Execute(CustomerConnection, string.Format("INSERT INTO REFL16 (COLORID, TYPE, {0}) VALUES ('{1}', 2, {2})",
                string.Join(", ", Enumerable.Range(0, 16).Select(i => "R" + (400 + 20 * i))), colorId, string.Join(", ", Enumerable.Range(0, 16).Select(i => (i / 100.0).ToString(System.Globalization.CultureInfo.InvariantCulture)))));

            Upgrade();

            Assert.Equal(1, Count("SELECT COUNT(*) FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = 'FORMULA' AND COLUMN_NAME = 'DATABASEPARTNUMBER'"));
            Assert.Equal(1, Count("SELECT COUNT(*) FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = 'FORMULA' AND COLUMN_NAME = 'COLORANTFILE'"));
            // Lengths of the two columns the starting schema created shorter.
            Assert.Equal(50, Count("SELECT CHARACTER_MAXIMUM_LENGTH FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = 'COLORANT' AND COLUMN_NAME = 'PIGMENTID'"));
            Assert.Equal(255, Count("SELECT CHARACTER_MAXIMUM_LENGTH FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = 'PRODUCTINFO' AND COLUMN_NAME = 'PRODLINE'"));
            Assert.Equal(2, Count("SELECT COUNT(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_TYPE = 'VIEW' AND TABLE_NAME IN ('CustomerFormulaView', 'CanSizeView')"));
            Assert.Equal(1, Count("SELECT COUNT(*) FROM COLOR WHERE R IS NULL AND B IS NULL AND G = 20"));
            Assert.Equal(16, Count(string.Format("SELECT COUNT(*) FROM REFLECTANCES WHERE ColorID = '{0}' AND Type = 2", colorId)));
            // Compared to six decimal places, since the value went through a float column.
            Assert.Equal(0.15, Convert.ToDouble(Scalar(string.Format("SELECT Value FROM REFLECTANCES WHERE ColorID = '{0}' AND Wavelength = '700'", colorId))), 6);
            Assert.Equal("2.0", Scalar("SELECT Version FROM CustomerDatabaseVersion"));
            // PRICEBANDS is looked for in the second database, reached by swapping "Master" in the
            // connection string.
            Assert.Equal(1, Count("SELECT COUNT(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'PRICEBANDS'", MasterConnection.Replace("Master", "MatchRite")));

            // A second pass finds the version table and the new tables, and only rebuilds the view.
            Upgrade();
            // After the second pass there is still a single version row and no duplicated
            // reflectance rows.
            Assert.Equal(1, Count("SELECT COUNT(*) FROM CustomerDatabaseVersion"));
            Assert.Equal(16, Count("SELECT COUNT(*) FROM REFLECTANCES"));
            Assert.Equal(0, _manage.CustomerFilesDao.GetFormulaCount());
        }

        [Fact]
        public void BackupAndRestoreBringBackTheCustomersOfTheBackup()
        {
            Upgrade();
            // One customer exists when the backup is taken; a second is added after it, so a
            // restored count of 1 shows the backup's state came back.
            _manage.CustomerFilesDao.AddNewCustomer("Lee", "Ann", "555-0100");
            string backup = Backup();
            _manage.CustomerFilesDao.AddNewCustomer("Roe", "Bob", "555-0101");
            Assert.Equal(2, _manage.CustomerFilesDao.GetCustomerCount());

            bool completed;
            Assert.Null(Restore(backup, out completed));
            Assert.True(completed);
            Assert.Equal(1, _manage.CustomerFilesDao.GetCustomerCount());
            // The only customer left is the one added before the backup.
            Assert.Equal("Lee", Scalar("SELECT LASTNAME FROM CUSTOMER"));
            // The copy made for the server is removed again.
            Assert.False(File.Exists(Path.Combine(new FileUtils().MyDocumentsFolder, Path.GetFileName(backup))));
        }

        [Fact]
        public void RestoreFromAZippedBackupExtractsItFirst()
        {
            Upgrade();
            _manage.CustomerFilesDao.AddNewCustomer("Lee", "Ann", "555-0100");
            string backup = Backup();
            string zip = Path.Combine(_folder, "customers.zip");
            using (var archive = new ZipFile())
            {
                // The entry name CustomerDB.cdb is what the restore finds inside the archive.
                archive.AddEntry("CustomerDB.cdb", File.ReadAllBytes(backup));
                archive.Save(zip);
            }
            // Emptying CUSTOMER means the count of 1 below can only come from the zipped backup.
            SqlServerFixture.Execute(CustomerConnection, "DELETE FROM CUSTOMER");

            bool completed;
            Assert.Null(Restore(zip, out completed));
            Assert.True(completed);
            Assert.Equal(1, _manage.CustomerFilesDao.GetCustomerCount());
        }

        [Fact]
        public void RestoreFromAFileThatIsNotABackupEndsInTheError()
        {
            string notABackup = Path.Combine(_folder, "notes.cdb");
            File.WriteAllText(notABackup, "not a backup");
            // Restoring copies the file into My Documents under its own name, so that path is
            // recorded for Dispose.
            _myDocumentsFiles.Add(Path.Combine(new FileUtils().MyDocumentsFolder, "notes.cdb"));

            bool completed;
            var error = Restore(notABackup, out completed);

            // An invalid file ends in FailedOperationException passed to the error callback, and
            // the completion flag stays false.
            Assert.IsType<Microsoft.SqlServer.Management.Smo.FailedOperationException>(error);
            Assert.False(completed);
        }

        [Fact]
        public void RepairEndsOtherSessionsAndKeepsTheData()
        {
            Upgrade();
            _manage.CustomerFilesDao.AddNewCustomer("Lee", "Ann", "555-0100");
            using (var other = new SqlConnection(CustomerConnection))
            {
                // An open session on CUSTOMER; repair must end it, so its next command fails.
                other.Open();
                _manage.RepairDatabase();
                Assert.ThrowsAny<Exception>(() => new SqlCommand("SELECT COUNT(*) FROM CUSTOMER", other).ExecuteScalar());
            }
            // The customer added before the repair is still there.
            Assert.Equal(1, _manage.CustomerFilesDao.GetCustomerCount());
        }

        [Fact]
        public void RepairWithoutACustomerDatabaseThrows()
        {
            SqlServerFixture.Execute(MasterConnection, "DROP DATABASE [CUSTOMER]");
            // Without the database, repair throws instead of reporting failure quietly.
            Assert.ThrowsAny<Exception>(() => _manage.RepairDatabase());
        }

        [Fact]
        public void CompressGivesBackTheSpaceOfDeletedRows()
        {
            using (var connection = new SqlConnection(CustomerConnection))
            {
                connection.Open();
                var command = new SqlCommand("INSERT INTO CUSTOMER (CUSTOMERID, LASTNAME, STREET) VALUES (@id, @name, @street)", connection);
                command.Parameters.Add("@id", SqlDbType.UniqueIdentifier);
                command.Parameters.AddWithValue("@name", new string('x', 50));
                command.Parameters.AddWithValue("@street", new string('y', 100));
                // 2000 rows, each with 50 + 100 characters of text, make the data file grow.
                for (int i = 0; i < 2000; i++)
                {
                    command.Parameters["@id"].Value = Guid.NewGuid();
                    command.ExecuteNonQuery();
                }
            }
            // Deleting the rows frees pages inside the file but leaves the file's size as it was.
            SqlServerFixture.Execute(CustomerConnection, "DELETE FROM CUSTOMER");
            long before = new FileInfo(Path.Combine(_folder, "customer.mdf")).Length;

            _manage.CompressDatabase();

            // Compression must return more than half of that size to the disk.
            Assert.True(new FileInfo(Path.Combine(_folder, "customer.mdf")).Length < before / 2);
        }

        [Fact]
        public void Schema1FormulaBookIsRestoredByPartNumberIntoItsExistingFolder()
        {
            string install = Path.Combine(_folder, "install");
            // Backups are looked up under the install path in a folder named after the part
            // number.
            string backupFolder = Path.Combine(install, "MTCHRITE-SQL-Backups", "703-5");
            Directory.CreateDirectory(backupFolder);
            SqlServerFixture.Execute(MasterConnection, "IF DB_ID('P703SOURCE') IS NOT NULL DROP DATABASE [P703SOURCE]");
            SqlServerFixture.Execute(MasterConnection, string.Format("CREATE DATABASE [P703SOURCE] ON PRIMARY (NAME = N'P703SOURCE', FILENAME = N'{0}')", Path.Combine(_folder, "source.mdf")));
            // The source database holds one FORMULABOOK row, whose name identifies the restored
            // copy.
            SqlServerFixture.Execute(MasterConnection.Replace("Master", "P703SOURCE"), "CREATE TABLE FORMULABOOK (FormulaBookName nvarchar(255)); INSERT INTO FORMULABOOK VALUES ('Book 703')");
            SqlServerFixture.Execute(MasterConnection, string.Format("BACKUP DATABASE [P703SOURCE] TO DISK = N'{0}'", Path.Combine(backupFolder, "formulabook.mdf.bak")));
            // The source is dropped after its backup, and any leftover target database 7035 too,
            // so only the restore can create 7035.
            SqlServerFixture.Execute(MasterConnection, "DROP DATABASE [P703SOURCE]; IF DB_ID('7035') IS NOT NULL DROP DATABASE [7035]");
            try
            {
                using (var key = Registry.LocalMachine.CreateSubKey("Software\\AlraLio\\MatchRite ColorDesigner"))
                {
                    // The restore reads the install path from this registry value.
                    key.SetValue("InstallPath", install);
                }
                // The destination folder must already exist: without it the error is only logged.
                _manage.RestoreSchema1FormulaBook("703-5");
                // DB_ID is NULL here, so no database was created while the destination folder was
                // missing.
                Assert.IsType<DBNull>(Scalar("SELECT DB_ID('7035')", MasterConnection));

                string destination = Path.Combine(install, "MTCHRITE", "705", "5");
                Directory.CreateDirectory(destination);
                _manage.RestoreSchema1FormulaBook("703-5");

                // The test expects database 7035 from part number "703-5", holding the backed-up
                // row.
                Assert.Equal("Book 703", Scalar("SELECT FormulaBookName FROM FORMULABOOK", MasterConnection.Replace("Master", "7035")));
                Assert.True(File.Exists(Path.Combine(destination, "formulabook.mdf")));
            }
            finally
            {
                // The restored database is dropped even when an assertion above fails.
                SqlServerFixture.Execute(MasterConnection, "IF DB_ID('7035') IS NOT NULL DROP DATABASE [7035]");
            }
        }

        [Fact]
        public void ScheduledBackupRunsAtOnceWhenTheLastOneIsOlderThanTheInterval()
        {
            Upgrade();
            string target = Path.Combine(_folder, "auto");
            // The last backup is set three days back, beyond the interval "2" passed below, so a
            // backup is due at once.
            new AutoBackupSettings { LastBackupTime = DateTime.Now.AddDays(-3) }.Save();
            var started = DateTime.Now;

            _manage.ActivateBackupAgents("2", target);

            string[] files = new string[0];
            // Polls for up to 30 seconds (300 × 100 ms) until the background backup writes its
            // file.
            for (int i = 0; i < 300 && files.Length == 0; i++)
            {
                Thread.Sleep(100);
                files = Directory.GetFiles(target, "CustomerDB-*.cdb");
            }
            // Exactly one backup file appears, not one per check.
            Assert.Single(files);
            _myDocumentsFiles.Add(Path.Combine(new FileUtils().MyDocumentsFolder, Path.GetFileName(files[0])));
            // The stored time must have moved to about the start of the run; one second of slack
            // allows for clock rounding.
            Assert.True(new AutoBackupSettings().LastBackupTime >= started.AddSeconds(-1));
        }

        [Fact]
        public void LegacyArchiveIsImportedIntoTheCustomerTables()
        {
            Upgrade();
            // A customer that exists before the import; the count of 2 below shows it is not kept
            // after the archive is read.
            _manage.CustomerFilesDao.AddNewCustomer("Old", "Entry", "555-0000");
            string archive = Path.Combine(_folder, "legacy.zip");
            var records = new StringBuilder();
            // Each line is a record type letter, a tab and one XML record: C for a customer, F for
            // a formula.
            records.AppendLine("C\t<Customer><LastName>Lee</LastName><FirstName>Ann</FirstName><PhoneNumber>555-0100</PhoneNumber><Contractor>1</Contractor>"
                + "<Street>1 Main St</Street><CityStateZip>Springfield</CityStateZip><EMail>ann@example.com</EMail><RecordIndex>1</RecordIndex></Customer>");
            records.AppendLine("F\t" + LegacyFormula("F100", "Sea Mist", "#102030", "45000.5"));
            records.AppendLine("F\t" + LegacyFormula("F101", "Côte d'Azur", "#405060", "45001.5"));
            // A formula with no saved time is imported; a customer record that can't be read is passed over, the next one is not.
            records.AppendLine("F\t" + LegacyFormula("F102", "Dune", "#708090", null));
            records.AppendLine("C\t<Customer><LastName>Broken");
            records.AppendLine("C\t<Customer><LastName>Roe</LastName><FirstName>Bob</FirstName><RecordIndex>2</RecordIndex></Customer>");
            using (var zip = new ZipFile())
            {
                // UTF-8 without a byte-order mark, so the first record starts at the file's first
                // byte.
                zip.AddEntry("CUSTFILE.DBD", new UTF8Encoding(false).GetBytes(records.ToString()));
                zip.Save(archive);
            }

            bool completed;
            Assert.Null(Restore(archive, out completed));

            Assert.True(completed);
            // The two readable customers, with the broken one skipped; all three formulas count,
            // the one without a saved time included.
            Assert.Equal(2, _manage.CustomerFilesDao.GetCustomerCount());
            Assert.Equal(3, _manage.CustomerFilesDao.GetFormulaCount());
            Assert.Equal("Bob", Scalar("SELECT FIRSTNAME FROM CUSTOMER WHERE LASTNAME = 'Roe'"));
            Assert.Equal("Ann", Scalar("SELECT FIRSTNAME FROM CUSTOMER WHERE LASTNAME = 'Lee'"));
            // The non-ASCII name with an apostrophe survives the XML escape and the import.
            Assert.Equal("Côte d'Azur", Scalar("SELECT COLORNAME FROM FORMULA WHERE FORMULACODE = 'F101'"));
            // The can size marked default="TRUE" becomes DEFAULTCAN, and its Volume of 128 becomes
            // BASEAMT.
            Assert.Equal("Gallon", Scalar("SELECT DEFAULTCAN FROM FORMULA WHERE FORMULACODE = 'F100'"));
            Assert.Equal(128.0, Convert.ToDouble(Scalar("SELECT BASEAMT FROM FORMULA WHERE FORMULACODE = 'F100'")));
            // #102030 gives green 0x20 = 32.
            Assert.Equal(32, Convert.ToInt32(Scalar("SELECT COLOR.G FROM COLOR INNER JOIN FORMULA ON FORMULA.COLORID = COLOR.COLORID WHERE FORMULACODE = 'F100'")));
            Assert.Equal(12, Convert.ToInt32(Scalar("SELECT COLORANT.MINOR FROM COLORANT INNER JOIN FORMULA ON FORMULA.FORMULAID = COLORANT.FORMULAID WHERE FORMULACODE = 'F100' AND PIGMENTID = 'B'")));
            // Three formulas with two can sizes each give six rows.
            Assert.Equal(6, Count("SELECT COUNT(*) FROM CANSIZE"));
            // The 16 values of F100's spectrum, in the wavelength order CustomerFileToFormulaItemCreator reads them in.
            var wavelengths = new List<string>();
            var values = new List<double>();
            using (var connection = new SqlConnection(CustomerConnection))
            {
                connection.Open();
                using (var reader = new SqlCommand("SELECT Wavelength, Value FROM REFLECTANCES ORDER BY Wavelength", connection).ExecuteReader())
                {
                    while (reader.Read())
                    {
                        wavelengths.Add(reader.GetString(0));
                        values.Add(reader.GetDouble(1));
                    }
                }
            }
            // Only F100 has a spectrum, so these are its rows. Sorting the strings matches numeric
            // order because every wavelength has three digits.
            Assert.Equal(Enumerable.Range(0, 16).Select(i => "R" + (400 + 20 * i)), wavelengths);
            // The values are i/20 for i = 1 to 16, from 0.05 to 0.8, as LegacyFormula writes them.
            Assert.Equal(Enumerable.Range(1, 16).Select(i => i / 20.0), values);
        }

        private static string LegacyFormula(string code, string colorName, string rgb, string savedTime)
        {
            // Builds one unit element of the Delimiters block, with empty prefix and suffix.
            string Unit(string name, string unit, string title) =>
                string.Format("<{0}><unit>{1}</unit><Title>{2}</Title><prefix></prefix><suffix></suffix></{0}>", name, unit, title);
            // The colour name is XML-escaped, so the apostrophe in "Côte d'Azur" becomes &apos;. A
            // null savedTime leaves out SavedTime entirely. Spectral values are written in the
            // invariant culture so they always use a decimal point.
            return "<FormulaInfo Code=\"" + code + "\"><Formula><JobID>Kitchen</JobID><ColorID>walls</ColorID><GlossValue>Eggshell</GlossValue><Notes>two coats</Notes>"
                + "<CanSize default=\"TRUE\"><Name>Gallon</Name><Volume>128</Volume><Barcode>0123</Barcode><Base>Deep</Base><AlternateBaseName>Deep B</AlternateBaseName>"
                + "<Pigment ID=\"B\"><MajorAmount>1</MajorAmount><MinorAmount>12</MinorAmount><SubMinorAmount>0</SubMinorAmount><SubSubMinorAmount>0</SubSubMinorAmount><RGB>#0000FF</RGB></Pigment></CanSize>"
                + "<CanSize><Name>Quart</Name><Volume>32</Volume><Barcode>0124</Barcode></CanSize></Formula>"
                + "<DisplayData><OnScreenColorRGB>" + rgb + "</OnScreenColorRGB><ColorName>" + System.Security.SecurityElement.Escape(colorName) + "</ColorName><ColorNumber>SW 1</ColorNumber>"
                + "<ColorSource>Fandeck</ColorSource><Illuminant>Daylight</Illuminant><Mode>Match</Mode><PaintSource>Acme</PaintSource>"
                + "<Product ID=\"0\">Interior</Product><Product ID=\"1\">Eggshell</Product><Product ID=\"2\">Premium</Product><BaseName>Deep</BaseName></DisplayData>"
                + "<Delimiters>" + Unit("Major", "1", "oz") + Unit("Minor", "48", "48th") + Unit("SubMinor", "none", "") + Unit("SubSubMinor", "", "") + "<TerminationString></TerminationString></Delimiters>"
                + (savedTime == null ? "" : "<SavedTime VariantTime=\"" + savedTime + "\"/>")
                + (code == "F100" ? "<Spectral Type=\"Reflectance\">" + string.Concat(Enumerable.Range(1, 16).Select(i => "<R>" + (i / 20.0).ToString(System.Globalization.CultureInfo.InvariantCulture) + "</R>")) + "</Spectral>" : "")
                + "</FormulaInfo>";
        }
    }
}
