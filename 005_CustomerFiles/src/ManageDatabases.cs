/*
 * Manages the customer database on a SQL Server instance whose address comes from ServerName. It
 * covers connection checks, restores from SQL Server backups or legacy zip archives, schema
 * upgrades, verified full backups, timed automatic backups and discovery of servers that can be
 * reached. Each operation opens its own ServerConnection with the sa login and the password from
 * settings, aimed at the instance named by ConnectionString. Restoring a SQL Server backup drops
 * the current CUSTOMER database, restores the file, and then, in the restore's Complete handler,
 * runs UpdateDatabaseFromColorDesignerToWombat followed by UpdateCustomerDatabase. Automatic
 * backup relies on the static _backupWorker and on _autoBackupPath, so ActivateBackupAgents must
 * run before the timer it creates can fire.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Sql;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Timers;
using CustomerFiles.Properties;
using Ionic.Zip;
using log4net;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;
using SoldaTix.Utility;
using WombatDao.CustomerFiles;
using WombatLegacy;
using Backup = Microsoft.SqlServer.Management.Smo.Backup;
using Database = Microsoft.SqlServer.Management.Smo.Database;
using Server = Microsoft.SqlServer.Management.Smo.Server;

namespace CustomerFiles
{
    public class ManageDatabases : IManageDatabases
    {
        /// <summary>
        /// Name of the customer table that AddPartNumberColumn and AddColorantFileColumn extend.
        /// </summary>
        private const string FormulaTableName = "Formula";
        private const string CustomerDatabaseName = "CUSTOMER";
        private static readonly ILog Log = LogManager.GetLogger(typeof(IManageDatabases));
        /// <summary>
        /// Static, so every instance shares it. ActivateBackupAgents assigns it, and both that
        /// method and the timer handler BackupCustomerFiles start it.
        /// </summary>
        private static BackgroundWorker _backupWorker;
        /// <summary>
        /// Set to a defaulted path by ActivateBackupAgents, or taken as given by SetAutoBackupPath.
        /// Backupworker reads it, and BackupDatabase(string, Backup) runs it through
        /// GetDefaultBackupPath again.
        /// </summary>
        private string _autoBackupPath;
        private readonly ImportLegacyColorDesigner _importLegacyColorDesigner;
        private readonly FileUtils _fileUtils;

        public ManageDatabases(string serverName, FileUtils fileUtils)
        {
            ServerName = serverName;
            _importLegacyColorDesigner = new ImportLegacyColorDesigner();
            _fileUtils = fileUtils;
        }

        /// <summary>
        /// Uses "localhost" as the server, so ConnectionString becomes "localhost\MATCHRITE".
        /// </summary>
        public ManageDatabases(FileUtils fu)
            : this("localhost", fu)
        {
        }

        public string ServerName { get; set; }

        public virtual void RepairDatabase()
        {
            var databaseUtils = new DatabaseUtils();
            databaseUtils.Repair();
        }

        public virtual void CompressDatabase()
        {
            var databaseUtils = new DatabaseUtils();
            databaseUtils.Shrink();
        }

        /// <summary>
        /// Returns true only when the connection succeeds and a CUSTOMER database exists. A failed
        /// connect is logged and returns false. A failed disconnect is only logged and leaves the
        /// result unchanged.
        /// </summary>
        public bool TestConnection()
        {
            var serverConnection = new ServerConnection(ConnectionString, "sa", Settings.Default.SaPassword);
            var isDatabasePresent = false;
            try
            {
                serverConnection.Connect();
                var server = new Server(serverConnection);
                var customerDatabase = server.Databases[CustomerDatabaseName];
                // A null lookup here means the server was reached but has no CUSTOMER database.
                isDatabasePresent = (customerDatabase != null);
            }
            catch (Exception exception)
            {
                Log.Error("Could not connect to server " + ServerName, exception);
                return false;
            }
            try
            {
                serverConnection.Disconnect();
            }
            catch (Exception exception)
            {
                Log.Error("Could not disconnect from server " + exception.Message, exception);
            }
            return isDatabasePresent;
        }

        /// <summary>
        /// Despite its name this is the server\instance address, not a full connection string.
        /// ServerName "localhost" gives "localhost\MATCHRITE".
        /// </summary>
        private string ConnectionString
        {
            get { return string.Format("{0}\\{1}", ServerName, "MATCHRITE"); }
        }

        public ICustomerFilesDao CustomerFilesDao { get; set; }

        public void RecreateCustomerFileView()
        {
            UpdateCustomerFilesView();
            UpdateCanSizeView();
        }

        /// <summary>
        /// Example: partNumber "ABC-123" reads
        /// &lt;install&gt;\MTCHRITE-SQL-Backups\ABC-123\formulabook.mdf.bak and restores it as
        /// database "ABC123" into &lt;install&gt;\MTCHRITE\705\123. A partNumber with no '-' makes
        /// IndexOf return -1, so Substring throws and the catch below logs the failure.
        /// </summary>
        public void RestoreSchema1FormulaBook(string partNumber)
        {
            Log.Info("Starting restore of database: " + partNumber);
            try
            {
                var serverConnection = new ServerConnection(ConnectionString, "sa", Settings.Default.SaPassword);
                var server = new Server(serverConnection);
                var backupPath = Path.Combine(WombatConfig.GetInstallDirectory(), "MTCHRITE-SQL-Backups");
                backupPath = Path.Combine(backupPath, partNumber);
                backupPath = Path.Combine(backupPath, "formulabook.mdf.bak");
                Log.InfoFormat("Attempting to restore database from {0}.", backupPath);

                var restoreDatabase = new Restore();
                restoreDatabase.Devices.AddDevice(backupPath, DeviceType.File);
                restoreDatabase.Action = RestoreActionType.Database;
                // Name of dataabse in backup file.
                var oldDatabaseName = partNumber.Substring(partNumber.IndexOf('-'), partNumber.Length - partNumber.IndexOf('-')).Replace("-", "");
                // Every dash is removed to form the new name. The name derived above keeps only
                // the text after the first dash and is used only as the folder name.
                var newDatabaseName = partNumber.Replace("-", "");

                restoreDatabase.Database = newDatabaseName;
                restoreDatabase.ReplaceDatabase = true;
                var restoreDirectory = Path.Combine(WombatConfig.GetInstallDirectory(), "MTCHRITE");
                restoreDirectory = Path.Combine(restoreDirectory, "705");
                restoreDirectory = Path.Combine(restoreDirectory, oldDatabaseName);
                // The destination folder must already exist. Throwing here skips the restore, and
                // the outer catch logs it.
                if (!Directory.Exists(restoreDirectory))
                {
                    throw new ApplicationException("Database destination no longer exists.");
                }
                var databaseFilePath = Path.Combine(restoreDirectory, "formulabook.mdf");
                var logFilePath = Path.Combine(restoreDirectory, "formulabook_log.LDF");

                // The logical names MatchRite and MatchRite_log must match those stored in the
                // backup file, or the restore cannot relocate the files.
                restoreDatabase.RelocateFiles.Add(new RelocateFile("MatchRite", databaseFilePath));
                restoreDatabase.RelocateFiles.Add(new RelocateFile("MatchRite_log", logFilePath));
                restoreDatabase.SqlRestore(server);
                Log.Info("Restore of database " + partNumber + " complete.");
            }
            catch (Exception exception)
            {
                // Failures are only logged, so the caller gets no indication that the restore did
                // not happen.
                Log.Error(string.Format("Unable to restore schema 1 databse {0}", partNumber), exception);
            }
        }

        /// <summary>
        /// Chooses the restore path with IsSQLServerBackup. All three callbacks may be null. An
        /// exception from either path goes to exceptionAction and skips the count logging.
        /// </summary>
        public void RestoreDatabase(string databaseFileName, PercentCompleteEventHandler percentCompleteEventHandler,
            Action<bool> restoreCompleteAction, Action<Exception> exceptionAction)
        {
            if (IsSQLServerBackup(databaseFileName))
            {
                try
                {
                    RestoreSQLServerBackup(databaseFileName, percentCompleteEventHandler, restoreCompleteAction);
                }
                catch (Exception ex)
                {
                    Log.Error("Exception while restoring SQL Server database", ex);
                    if (exceptionAction != null) exceptionAction(ex);
                    return;
                }
            }
            else
            {
                try
                {
                    _importLegacyColorDesigner.RestoreFromGarrovia(databaseFileName, CustomerFilesDao,
                        percentCompleteEventHandler, restoreCompleteAction);
                    // On the legacy path restoreCompleteAction is passed into RestoreFromGarrovia
                    // and is also called here with true once that call returns.
                    if (restoreCompleteAction != null) restoreCompleteAction(true);
                }
                catch (Exception ex)
                {
                    Log.Error("Exception while restoring from legacy format", ex);
                    if (exceptionAction != null) exceptionAction(ex);
                    return;
                }
            }
            try
            {
                // Logs row counts as a sanity check after a restore. A failure here still reaches
                // exceptionAction, even though completion may already have been reported.
                int customers = CustomerFilesDao.GetCustomerCount();
                int formulas = CustomerFilesDao.GetFormulaCount();
                Log.Info($"Customer File restore counts - Customers: {customers} Formulas: {formulas}");
            }
            catch (Exception ex)
            {
                Log.Warn("RestoreDatabase: ", ex);
                if (exceptionAction != null) exceptionAction(ex);
            }
        }

        /// <summary>
        /// Prepares a file the SQL Server service can read, drops the current CUSTOMER database,
        /// then restores. Upgrades and cleanup run from the Complete handler rather than after
        /// SqlRestore returns.
        /// </summary>
        private void RestoreSQLServerBackup(string databaseFileName, PercentCompleteEventHandler percentCompleteEventHandler,
            Action<bool> restoreCompleteAction)
        {
            var serverConnection = new ServerConnection(ConnectionString, "sa", Settings.Default.SaPassword);
            var server = new Server(serverConnection);
            // Extract from zip archive (will overwrite any existing file of the same path/name)
            var wasExtracted = _fileUtils.ExtractToTempBackupFile(ref databaseFileName);
            bool isMoved = false;
            // Copy the extracted file to a location accessible to the SQL Server process
            if (!wasExtracted)
            {
                var myDocumentPath = _fileUtils.MyDocumentsFolder;
                int lastSeperatorPos = databaseFileName.LastIndexOf(Path.DirectorySeparatorChar);
                // A file that was not extracted is copied to My Documents only when its path
                // contains a directory separator. Example: "D:\in\cust.cdb" becomes
                // "<MyDocuments>\cust.cdb" and isMoved is set. A bare file name is used where it
                // is.
                if (lastSeperatorPos > -1)
                {
                    _fileUtils.CopyFileToDirectory(databaseFileName, myDocumentPath);
                    databaseFileName = Path.Combine(myDocumentPath, databaseFileName.Substring(lastSeperatorPos + 1));
                    isMoved = true;
                }
            }

            Log.InfoFormat("Attempting to restore database from {0} Extracted from zip file = {1}", databaseFileName, wasExtracted);
            var oldDatabase = server.Databases[CustomerDatabaseName];
            // Drop the existing customer file database
            if (oldDatabase != null)
            {
                // SQL Server will not drop a database that still has open connections, so those
                // processes are killed first.
                if (oldDatabase.ActiveConnections > 0)
                {
                    server.KillAllProcesses(CustomerDatabaseName);
                }
                // Dropped before the restore starts, so if the restore then fails no CUSTOMER
                // database is left.
                oldDatabase.Drop();
            }

            var restoreDatabase = new Restore();
            restoreDatabase.PercentComplete += percentCompleteEventHandler;
            // Declared as null first so the lambda can refer to itself when it unsubscribes.
            ServerMessageEventHandler complete = null;
            complete = (sender, args) =>
            {
                // Only call this method once
                restoreDatabase.PercentComplete -= percentCompleteEventHandler;
                restoreDatabase.Complete -= complete;

                // Runs the schema upgrades on the freshly restored data. Each upgrade method opens
                // its own server connection.
                UpdateDatabaseFromColorDesignerToWombat();
                UpdateCustomerDatabase();
                // Deletes the temporary copy or extracted file. An extracted file's containing
                // directory is removed as well.
                if (isMoved || wasExtracted) _fileUtils.DeleteFile(databaseFileName);
                if (wasExtracted) _fileUtils.DeleteDirectory(_fileUtils.GetDirectoryName(databaseFileName));
                serverConnection.Disconnect();
                if (restoreCompleteAction != null) 
                    restoreCompleteAction(true);
            };
            restoreDatabase.Complete += complete;
            restoreDatabase.Devices.AddDevice(databaseFileName, DeviceType.File);
            // This line is needed, otherwise, restore defaults to performing a File Restore
            restoreDatabase.Action = RestoreActionType.Database;
            restoreDatabase.Database = CustomerDatabaseName;
            restoreDatabase.ReplaceDatabase = true;
            // The restored files go into the instance's InstallDataDirectory\DATA folder.
            var dataPath = Path.Combine(server.InstallDataDirectory, "DATA");
            var databaseFilePath = Path.Combine(dataPath, "CUSTOMER.mdf");
            var logFilePath = Path.Combine(dataPath, CustomerDatabaseName+"_log.LDF");
            // The logical names CUSTOMER and CUSTOMER_log must match those in the backup file for
            // the relocation to apply.
            restoreDatabase.RelocateFiles.Add(new RelocateFile(CustomerDatabaseName, databaseFilePath));
            restoreDatabase.RelocateFiles.Add(new RelocateFile(CustomerDatabaseName+"_log", logFilePath));
            restoreDatabase.SqlRestore(server);
        }

        /// <summary>
        /// Only a zip archive containing an entry whose upper-cased name ends in "DBD" counts as
        /// legacy. Any other input, including non-zip files and zips without such an entry, is
        /// treated as a SQL Server backup.
        /// </summary>
        private static bool IsSQLServerBackup(string databaseFileName)
        {
            if (ZipFile.IsZipFile(databaseFileName))
            {
                using (var zipFile = ZipFile.Read(databaseFileName))
                {
                    if (zipFile.Entries.Select(zipEntry => zipEntry.FileName.ToUpper()).Any(fileName => fileName.EndsWith("DBD")))
                        return false;
                }
            }
            return true;
        }

        // The customer files database that we installed was the same database used for colordesigner,
        // so it's missing some tables and columns.
        public void UpdateDatabaseFromColorDesignerToWombat()
        {
            var serverConnection = new ServerConnection(ConnectionString, "sa", Settings.Default.SaPassword);
            var server = new Server(serverConnection);

            // Looks the database up by two spellings of its name, and the fallback covers the case
            // where the first lookup finds nothing.
            var customerDatabase = server.Databases["Customer"] ?? server.Databases[CustomerDatabaseName];
            if (customerDatabase ==null || customerDatabase.Tables == null)
            {
                Log.Warn("Unable to access customer database on UpdateDatabaseFromColorDesignerToWombat");
                return;
            }

            if (!customerDatabase.Tables.Contains("AVAILABLECANSIZES"))
            {
                // Add new table to support specifying what can sizes are available to a given customer
                customerDatabase.ExecuteNonQuery(Resources.CreateAvailableCanSizeTable);
            }
            if (!customerDatabase.Tables.Contains("AllColorants"))
            {
                customerDatabase.ExecuteNonQuery(Resources.AllColorants);
                customerDatabase.ExecuteNonQuery(Resources.AllColorantsIndex);
            }
            if (!customerDatabase.Tables.Contains("BASE803"))
            {
                customerDatabase.ExecuteNonQuery(Resources.CreateBase803);
            }
            if (!customerDatabase.Tables.Contains("CANISTERSETTINGS"))
            {
                customerDatabase.ExecuteNonQuery(Resources.CreateCanisterSettingsTable);
            }

            // Support different databases for different customers.
            AddPartNumberColumn(customerDatabase);
            AddColorantFileColumn(customerDatabase);
            UpdateCustomerFilesView(customerDatabase);
            UpdateCanSizeView(customerDatabase);
 
            // Replaces the -1 placeholders with NULL. Running it again changes no rows, because no
            // -1 values remain.
            UpdateColorDataMissingRGBValues(customerDatabase);

            // Widens the three PRODUCTINFO text columns to NVARCHAR(255) on every call.
            UpdateProductLineMaxLength(customerDatabase);
            UpdateUseTypeMaxLength(customerDatabase);
            UpdateSheenMaxLength(customerDatabase);

            // Support available for formulation column on colorant costs
            var matchRiteDatabase = server.Databases["MatchRite"] ?? server.Databases["MATCHRITE"];
            if (matchRiteDatabase == null || matchRiteDatabase.Tables == null)
            {
                Log.Warn("Unable to access MatchRite database on UpdateDatabaseFromColorDesignerToWombat");
                return;
            }
            if (!matchRiteDatabase.Tables.Contains("PRICEBANDS"))
            {
                // Add new table
                matchRiteDatabase.ExecuteNonQuery(Resources.createpricebandstable);
            }
            if (!matchRiteDatabase.Tables.Contains("COLORHARMONYSETTINGS"))
            {
                // Add new table
                matchRiteDatabase.ExecuteNonQuery(Resources.createcolorharmonysettingstable);
            }
            // Column might already exist in new realeases
            AddIsAvailableForFormulationColumn(matchRiteDatabase);
        }

        /// <summary>
        /// The presence of the CustomerDatabaseVersion table marks a database as already upgraded
        /// to 2.0. That table is created last, so it appears only after the ALTERs and the
        /// REFLECTANCES conversion have run without throwing.
        /// </summary>
        public void UpdateCustomerDatabase()
        {
            Log.Info("Entered UpdateCustomerDatabase()");
            var serverConnection = new ServerConnection(ConnectionString, "sa", Settings.Default.SaPassword);
            var server = new Server(serverConnection);
            var customerDatabase = server.Databases["Customer"] ?? server.Databases[CustomerDatabaseName];
            if (!customerDatabase.Tables.Contains("CustomerDatabaseVersion"))
            {
                // Make some DB changes and moves in preparation for 2.0
                Log.Info("About to do ALTERs on tables COLORANTS and ALLCOLORANTS.");
                customerDatabase.ExecuteNonQuery(Resources.AlterColorantTables_20);
                ConvertRefl16TableToReflectancesTable(customerDatabase);
                Log.Info("Creating new CustomerDatabaseVersion table.");
                customerDatabase.ExecuteNonQuery(Resources.CreateCustomerDatabaseVersionTable_20);
                Log.Info("Upgrade of Customer database to version 2.0 complete.");
            }
            else
            {
                Log.Info("Customer database version >= 2.0");
            }

            // These PIGMENTID lengths are read only so they can be logged. Nothing here changes
            // them.
            int length = customerDatabase.Tables["COLORANT"].Columns["PIGMENTID"].DataType.MaximumLength;
            Log.Info("MaxLength of CUSTOMER.dbo.COLORANT column is " + length);
            length = customerDatabase.Tables["ALLCOLORANTS"].Columns["PIGMENTID"].DataType.MaximumLength;
            Log.Info("MaxLength of CUSTOMER.dbo.ALLCOLORANTS column is " + length);
        }

        /// <summary>
        /// Throws ArgumentException instead of returning when the database or its table list is not
        /// available.
        /// </summary>
        public static void ConvertRefl16TableToReflectancesTable(Database customerDatabase)
        {
            if ((customerDatabase == null) || (customerDatabase.Tables == null))
                throw new ArgumentException("Unable to access customer database");
            Log.Info("Creating new REFLECTANCES table and populating it with contents of REFL16 table.");
            customerDatabase.ExecuteNonQuery(Resources.CreateAndFillReflectancesTable_20);
        }

        /// <summary>
        /// Creates CanSizeView only when it is absent and never replaces an existing one. With no
        /// argument it opens its own connection through ConnectCustomerFiles.
        /// </summary>
        private void UpdateCanSizeView(Database customerDatabase = null)
        {
            if (customerDatabase == null)
            {
                customerDatabase = ConnectCustomerFiles();
            }
            if (!customerDatabase.Views.Contains("CanSizeView"))
            {
                Log.Info("Creating CanSizeView view");
                customerDatabase.ExecuteNonQuery(Resources.CreateCanSizeView);
            }
        }

        /// <summary>
        /// Unlike CanSizeView, this view is always dropped and recreated, so its definition follows
        /// the current resource script.
        /// </summary>
        private void UpdateCustomerFilesView(Database customerDatabase = null)
        {
            if (customerDatabase == null)
            {
                customerDatabase = ConnectCustomerFiles();
            }
            if (customerDatabase.Views.Contains("CustomerFormulaView"))
            {
                Log.Info("Dropping CustomerFormulaView view");
                customerDatabase.ExecuteNonQuery(Resources.DropCustomerFormulaView);
            }
            Log.Info("Creating CustomerFormulaView view");
            customerDatabase.ExecuteNonQuery(Resources.CreateCustomerFormulaView);
        }

        /// <summary>
        /// Logs a warning but still returns the lookup result, which may be null.
        /// </summary>
        private Database ConnectCustomerFiles()
        {
            var serverConnection = new ServerConnection(ConnectionString, "sa", Settings.Default.SaPassword);
            var server = new Server(serverConnection);
            var customerDatabase = server.Databases["Customer"] ?? server.Databases[CustomerDatabaseName];
            if (customerDatabase == null || customerDatabase.Tables == null)
            {
                Log.Warn("Unable to access customer databse on UpdateDatabaseFromColorDesignerToWombat");
            }
            return customerDatabase;
        }

        /// <summary>
        /// Writes a full backup to My Documents, verifies it, then copies it to databasePath.
        /// Unlike the other overload, databasePath is used without defaulting. dbFilePath reports
        /// the file in My Documents, not the copy.
        /// </summary>
        public virtual bool BackupDatabase(string databasePath, Backup backupDatabase, out string dbFilePath)
        {
            dbFilePath = "";
            try
            {
                // A Backup supplied by the caller, for example one with progress handlers
                // attached, is reused. Its Database, Action and Incremental settings are
                // overwritten below.
                if (backupDatabase == null)
                {
                    backupDatabase = new Backup();
                }

                var serverConnection = new ServerConnection(ConnectionString, "sa", Settings.Default.SaPassword);
                var server = new Server(serverConnection);
                backupDatabase.Database = CustomerDatabaseName;
                backupDatabase.Action = BackupActionType.Database;
                backupDatabase.Incremental = false;

                // The date and time parts are joined without zero padding, so 9:05:02 contributes
                // "952" to the name.
                dbFilePath = _fileUtils.MyDocumentsFolder + Path.DirectorySeparatorChar + "CustomerDB-" + DateTime.Now.Year + DateTime.Now.Month +
                             DateTime.Now.Day + "_" + DateTime.Now.Hour + DateTime.Now.Minute + DateTime.Now.Second + ".cdb";
                backupDatabase.Devices.AddDevice(dbFilePath, DeviceType.File);
                backupDatabase.BackupSetName = "Customer Database Backup";
                backupDatabase.BackupSetDescription = "Customer Database - Full Backup";

                backupDatabase.SqlBackup(server);
                // Verification runs against the file in My Documents before it is copied.
                var dbVerify = new DatabaseVerify(Log);
                dbVerify.VerifySQL_Database(serverConnection.ConnectionString, dbFilePath);
                //Move the file to the new location.
                _fileUtils.CopyFileToDirectory(dbFilePath, databasePath);
            }
            catch (Exception ex)
            {
                // Any failure returns false. dbFilePath may already hold a path by then.
                Log.Error("Error while backing up database " + ex, ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same steps as the overload above, but databasePath first goes through
        /// GetDefaultBackupPath, and the path of the temporary file is not returned.
        /// </summary>
        public virtual bool BackupDatabase(string databasePath, Backup backupDatabase)
        {
            try
            {
                databasePath = GetDefaultBackupPath(databasePath);

                if (backupDatabase == null)
                {
                    backupDatabase = new Backup();
                }

                var serverConnection = new ServerConnection(ConnectionString, "sa", Settings.Default.SaPassword);
                var server = new Server(serverConnection);
                backupDatabase.Database = CustomerDatabaseName;
                backupDatabase.Action = BackupActionType.Database;
                backupDatabase.Incremental = false;

                var dbFilePath = _fileUtils.MyDocumentsFolder + Path.DirectorySeparatorChar + "CustomerDB-" + DateTime.Now.Year + DateTime.Now.Month +
                             DateTime.Now.Day + "_" + DateTime.Now.Hour + DateTime.Now.Minute + DateTime.Now.Second + ".cdb";
                backupDatabase.Devices.AddDevice(dbFilePath, DeviceType.File);
                backupDatabase.BackupSetName = "Customer Database Backup";
                backupDatabase.BackupSetDescription = "Customer Database - Full Backup";

                backupDatabase.SqlBackup(server);
                var dbVerify = new DatabaseVerify(Log);
                dbVerify.VerifySQL_Database(serverConnection.ConnectionString, dbFilePath);
                //Move the file to the new location.
                _fileUtils.CopyFileToDirectory(dbFilePath, databasePath);
            }
            catch (Exception ex)
            {
                Log.Error("Error while backing up database " + ex, ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// A null or empty path becomes &lt;install&gt;\CustomerFileBackups. The directory is
        /// created if it is missing.
        /// </summary>
        private string GetDefaultBackupPath(string backupPath)
        {
            if (string.IsNullOrEmpty(backupPath))
            {
                backupPath = Path.Combine(WombatConfig.GetInstallDirectory(), "CustomerFileBackups");
            }
            if (!Directory.Exists(backupPath))
            {
                Directory.CreateDirectory(backupPath);
            }
            return backupPath;
        }

        /// <summary>
        /// The interval string is read as whole days: anything that does not parse becomes 7, and
        /// values above 24 become 24. Example: "3" gives 3 * 86400000 = 259200000 ms. A value of
        /// zero or below reaches the Timer constructor, which rejects a non-positive interval.
        /// </summary>
        public void ActivateBackupAgents(string autoBackupInterval, string autoBackupPath)
        {
            _autoBackupPath = GetDefaultBackupPath(autoBackupPath);
            long daysInMillisecond;
            var intervalString = autoBackupInterval;
            if(!long.TryParse(intervalString, out daysInMillisecond))
            {
                daysInMillisecond = 7;
            }
            if(daysInMillisecond > 24 )
            {
                daysInMillisecond = 24;
            }
            daysInMillisecond = daysInMillisecond*86400000;
            // The timer is held only in this local variable. A System.Timers.Timer repeats by
            // default and raises Elapsed on a thread-pool thread.
            var backupProcess = new Timer(daysInMillisecond);
            backupProcess.Elapsed += BackupCustomerFiles;
            backupProcess.Start();
            _backupWorker = new BackgroundWorker();
            _backupWorker.DoWork += Backupworker;
            var settingsData = new AutoBackupSettings();
            var currentTime = DateTime.Now;
            DateTime lastBackupTime = default(DateTime);
            // If reading the stored time throws, the setting is reset to now. The local
            // lastBackupTime stays at DateTime's minimum, though, so the check below starts a
            // backup immediately.
            try
            {
                lastBackupTime = settingsData.LastBackupTime;
            }
            catch (Exception)
            {
                settingsData.LastBackupTime = currentTime;                
            }
            
            // A backup starts at activation only when more than one interval has passed since the
            // last recorded one. The settings are saved either way.
            if(currentTime > lastBackupTime.AddMilliseconds(daysInMillisecond))
            {
                _backupWorker.RunWorkerAsync();                
                settingsData.LastBackupTime = currentTime;               
            }
            settingsData.Save();
        }

        /// <summary>
        /// Stored as given. BackupDatabase(string, Backup) still replaces an empty value with the
        /// default folder when the backup runs.
        /// </summary>
        public void SetAutoBackupPath(string value)
        {
            _autoBackupPath = value;
        }

        /// <summary>
        /// "localhost" is always listed first and is never probed. Each enumerated server is tried
        /// with a connection to CUSTOMER on its matchrite instance, with a 60 second timeout, and
        /// only servers whose connection opens are added.
        /// </summary>
        public List<string> ListAvailableSQLServers()
        {
            var enumeratedServers = new List<string> { "localhost" };
            var dataTable = SqlDataSourceEnumerator.Instance.GetDataSources();
            Log.Info("Found " + dataTable.Rows.Count + " servers ");
            foreach (DataRow sqlServer in dataTable.Rows)
            {
                // Column 0 of the data sources table holds the server name.
                var serverName = sqlServer[0] as string;
                Log.Info("Attempting connection to " + serverName);

                var sqlConnection =
                    new SqlConnection("Data Source=" + serverName +
                                      @"\matchrite;Initial Catalog=CUSTOMER;User ID=sa;Password=" + Settings.Default.SaPassword + "; Connection Timeout=60");
                try
                {
                    sqlConnection.Open();
                }
                catch (SqlException)
                {
                    //Don't log this, it's an expected result
                    //Because some machines are not enabled to allow remote connections to a database
                    //We can expect these type of messages and not really warn about them.
                    Log.Info("Either MatchRite doesn't exist on " + serverName + " or the connection was refused");
                    continue;
                }
                catch (Exception exception)
                {
                    Log.InfoFormat("Connection failed for {0} with exception {1}", serverName, exception.Message);
                    continue;
                }
                sqlConnection.Close();

                Log.Info("Connected to " + serverName + " adding to list");
                enumeratedServers.Add(serverName);
            }
            return enumeratedServers;
        }

        /// <summary>
        /// Adds a nullable NVARCHAR(1) column to COLORANTCOSTS only when it is missing. Alter sends
        /// the change to the server.
        /// </summary>
        private static void AddIsAvailableForFormulationColumn(Database matchRiteDatabase)
        {
            var colorantCostTable = matchRiteDatabase.Tables["COLORANTCOSTS"];

            var isAvailableForFormulationColumn = colorantCostTable.Columns["IsAvailableForFormulation"];
            if (isAvailableForFormulationColumn != null)
                return; // This column already exists

            isAvailableForFormulationColumn = new Column(colorantCostTable, "IsAvailableForFormulation")
            {
                DataType = DataType.NVarChar(1),
                Nullable = true
            };
            colorantCostTable.Columns.Add(isAvailableForFormulationColumn);
            colorantCostTable.Alter();
        }

        private static void UpdateColorDataMissingRGBValues(Database database)
        {
            database.ExecuteNonQuery("Update Color set R = null where R = -1");
            database.ExecuteNonQuery("Update Color set G = null where G = -1");
            database.ExecuteNonQuery("Update Color set B = null where B = -1");
            database.ExecuteNonQuery("Update Colorant set R = null where R = -1");
            database.ExecuteNonQuery("Update Colorant set G = null where G = -1");
            database.ExecuteNonQuery("Update Colorant set B = null where B = -1");
        }

        private static void UpdateProductLineMaxLength(Database database)
        {
            database.ExecuteNonQuery("ALTER table PRODUCTINFO alter column PRODLINE NVARCHAR(255)");
        }

        private static void UpdateSheenMaxLength(Database database)
        {
            database.ExecuteNonQuery("ALTER table PRODUCTINFO alter column SHEEN NVARCHAR(255)");
        }

        private static void UpdateUseTypeMaxLength(Database database)
        {
            database.ExecuteNonQuery("ALTER table PRODUCTINFO alter column USETYPE NVARCHAR(255)");
        }

        /// <summary>
        /// Each missing column is added and applied with its own Alter call, so one column can be
        /// present without the other.
        /// </summary>
        private static void AddPartNumberColumn(Database customerDatabase)
        {

            var formulaTable = customerDatabase.Tables[FormulaTableName];

            var databasePartNumberColumn = formulaTable.Columns["DATABASEPARTNUMBER"];
            if (databasePartNumberColumn == null)
            {
                databasePartNumberColumn = new Column(formulaTable, "DATABASEPARTNUMBER")
                {
                    DataType = DataType.NVarChar(50),
                    Nullable = true
                };
                formulaTable.Columns.Add(databasePartNumberColumn);
                formulaTable.Alter();
            }

            var databaseVersionNumberColumn = formulaTable.Columns["DATABASEVERSIONNUMBER"];
            if (databaseVersionNumberColumn == null)
            {
                databaseVersionNumberColumn = new Column(formulaTable, "DATABASEVERSIONNUMBER")
                {
                    DataType = DataType.NVarChar(10),
                    Nullable = true
                };
                formulaTable.Columns.Add(databaseVersionNumberColumn);
                formulaTable.Alter();
            }
        }

        /// <summary>
        /// Adds a nullable NVARCHAR(255) COLORANTFILE column to the customer table only when it is
        /// missing.
        /// </summary>
        private static void AddColorantFileColumn(Database customerDatabase)
        {

            var formulaTable = customerDatabase.Tables[FormulaTableName];
            var colorantFileColumn = formulaTable.Columns["COLORANTFILE"];
            if (colorantFileColumn != null)
                return; // it's already there

            colorantFileColumn = new Column(formulaTable, "COLORANTFILE")
            {
                DataType = DataType.NVarChar(255),
                Nullable = true
            };
            formulaTable.Columns.Add(colorantFileColumn);
            formulaTable.Alter();
        }

        /// <summary>
        /// Timer callback that hands the backup to the shared BackgroundWorker instead of running
        /// it on the timer thread.
        /// </summary>
        private void BackupCustomerFiles(Object sender, ElapsedEventArgs e)
        {
            _backupWorker.RunWorkerAsync();
        }

        /// <summary>
        /// The result of BackupDatabase is not checked, so the last backup time is saved as now
        /// even when the backup returned false.
        /// </summary>
        private void Backupworker(Object sender, DoWorkEventArgs e)
        {
            BackupDatabase(_autoBackupPath, null);
            var settingsData = new AutoBackupSettings {LastBackupTime = DateTime.Now};
            settingsData.Save();
        }
    }
}
