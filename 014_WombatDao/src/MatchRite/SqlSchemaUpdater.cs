/*
 * Checks whether a formula book's SQL database is at the current schema, rebuilds it from the book
 * when asked, and can put the previous file back or build a fandeck database instead. The MDF file
 * in the book's folder and the server-side database, named from the part number, are checked
 * separately, because either can exist without the other. UpdateSqlDatabase first detaches the
 * database and copies its MDF to a .bak file, then has DatabaseSync write the book again;
 * RestoreBackedUpSQLDatabase copies that .bak back. The two events carry progress and status text,
 * raised only from the update and fandeck methods.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using ColorLibWrapper;
using ColorLibWrapper.ColorMath16;
using log4net;
using SoldaTix;
using SoldaTix.DatabaseUtils;
using SoldaTix.Fandeck;
using SoldaTix.ProductNames;
using SoldaTix.Utility;
using WombatDao.ProductNames;
using WombatDao.Properties;

namespace WombatDao.MatchRite
{
    /// <summary>
    /// Keeps a formula book's SQL database (formulabook.mdf in its folder) at the current schema:
    /// checks it, converts the book again through DatabaseSync (keeping the product names of its
    /// ProductNames.xml) with a backup of the old file that can be put back, and converts Garrovia
    /// fandecks to SQL fandecks.
    /// </summary>
    public class SqlSchemaUpdater : ISqlSchemaUpdater
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(SqlSchemaUpdater));
        /// <summary>
        /// Added to the whole MDF path, so the backup sits beside the MDF. Each backup overwrites
        /// the previous one.
        /// </summary>
        private const string BackupExtension = ".bak";

        private readonly IProductNamesSQLFactory _productNamesFactory;
        private readonly IDaoFactory _daoFactory;
        private readonly ProductNameFactory _productNameFactory;

        public SqlSchemaUpdater(IProductNamesSQLFactory productNamesFactory, IDaoFactory daoFactory, ProductNameFactory productNameFactory)
        {
            _productNamesFactory = productNamesFactory;
            _daoFactory = daoFactory;
            _productNameFactory = productNameFactory;
        }

        public event GenericEventWithIntHandler SaveProgressPercentChanged;
        public event GenericEventWithStringHandler BusyTextChanged;

        private static string MdfPath(IDatabase db)
        {
            return Path.Combine(db.Path, FormulaBookFiles.FormulaBookMdfName);
        }

        /// <summary>
        /// Asks the server, through the connection string for this application type, whether a
        /// database with the part number's name is attached; it does not look at the file.
        /// </summary>
        private static bool IsAttached(IDatabase db, EApplicationType applicationType)
        {
            return DatabaseUtility.IsDatabaseAttached(SqlConnectionProvider.GetConnectionString(applicationType), DatabaseUtility.GetDatabaseNameFromPartNumber(db.Part));
        }

        public bool DoesSqlDatabaseExist(IDatabase db, EApplicationType applicationType)
        {
            // True when either the file or the attached database is present, so an attached
            // database with no file in the folder still counts.
            return File.Exists(MdfPath(db)) || IsAttached(db, applicationType);
        }

        /// <summary>
        /// True when the book's SQL database exists (it is attached if need be) and records the
        /// current schema version.
        /// </summary>
        public bool IsSqlSchemaCurrent(IDatabase db, EApplicationType applicationType)
        {
            try
            {
                // A database that is not attached but has a file on disk is attached here so it
                // can be queried. It stays attached after the check.
                if (!IsAttached(db, applicationType))
                {
                    if (!File.Exists(MdfPath(db)))
                    {
                        return false;
                    }
                    db.Attach(applicationType);
                }
                using (SqlConnection connection = db.CreateNewSqlConnection(applicationType))
                {
                    connection.Open();
                    using (var command = new SqlCommand("SELECT SchemaVersion FROM MATCHRITEDATABASE", connection))
                    {
                        object version = command.ExecuteScalar();
                        // A missing row or a NULL SchemaVersion counts as not current. Any other
                        // value must equal SqlSchemaVersion.Current exactly, so a higher version
                        // is also reported as not current.
                        return version != null && version != DBNull.Value && Convert.ToInt32(version) == SqlSchemaVersion.Current;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as an attach error or a missing MATCHRITEDATABASE table, is
                // logged and reported as not current instead of thrown.
                Log.Warn("Schema check failed for " + db.Part, ex);
                return false;
            }
        }

        /// <summary>
        /// Detaches the existing database and keeps a copy of its file, then converts the book
        /// again. False when the conversion failed.
        /// </summary>
        public bool UpdateSqlDatabase(IDatabase databaseToConvert, EApplicationType applicationType)
        {
            OnBusyTextChanged(Strings.PreparingToConvertRecords);
            try
            {
                // Backing up comes first: it detaches the database and copies its file before
                // DatabaseSync, run with ForceOverwrite, writes the book again. If BackUp throws,
                // nothing is converted and false is returned.
                BackUp(databaseToConvert, applicationType);
                // Sync runs over a one-item list holding just this book, at
                // EFormulaBookSchema.Version2.
                var sync = new DatabaseSync(new List<IDatabase> { databaseToConvert }.AsReadOnly(), _daoFactory.CreateFormulaBookGarroviaDao(), _productNameFactory,
                                            EFormulaBookSchema.Version2, applicationType, _daoFactory) { ForceOverwrite = true };
                sync.Sync(applicationType);
                // Product names edited in the book's ProductNames.xml replace the converted ones.
                _productNamesFactory.CreateSQLProductNames(databaseToConvert.Path)
                                    .UpdateSQLProducts(_productNamesFactory.Create(databaseToConvert.Path).Load(true));
                // 100% is raised only after both the sync and the product name update succeed. On
                // failure the error is logged, false is returned, and the .bak stays in place for
                // RestoreBackedUpSQLDatabase.
                OnSaveProgressPercentChanged(100);
                return true;
            }
            catch (Exception ex)
            {
                Log.Error("Unable to update the SQL database of " + databaseToConvert.Part, ex);
                return false;
            }
        }

        private static void BackUp(IDatabase db, EApplicationType applicationType)
        {
            if (IsAttached(db, applicationType))
            {
                db.Detach(applicationType);
            }
            if (File.Exists(MdfPath(db)))
            {
                // Overwrites any earlier .bak. With no MDF present nothing is copied, so a later
                // restore finds either an older backup or none.
                File.Copy(MdfPath(db), MdfPath(db) + BackupExtension, true);
            }
        }

        /// <summary>
        /// Puts the file kept by UpdateSqlDatabase back in place and attaches it.
        /// </summary>
        public void RestoreBackedUpSQLDatabase(IDatabase db, EApplicationType applicationType)
        {
            string backup = MdfPath(db) + BackupExtension;
            // Without a backup the method only logs and returns, leaving the current database
            // untouched.
            if (!File.Exists(backup))
            {
                Log.Warn("No backed up SQL database for " + db.Part);
                return;
            }
            if (IsAttached(db, applicationType))
            {
                // Removed through the server by name instead of db.Detach, before its MDF is
                // overwritten by the backup copy.
                DatabaseUtility.RemoveDatabase(DatabaseUtility.GetDatabaseNameFromPartNumber(db.Part), SqlConnectionProvider.GetConnectionString(applicationType));
            }
            File.Copy(backup, MdfPath(db), true);
            // Every .ldf in the book's folder is deleted before attaching, so the restored MDF is
            // attached without the log files that sat beside the replaced one.
            DatabaseUtility.DeleteAllLdfFiles(db.Path);
            db.Attach(applicationType);
        }

        /// <summary>
        /// Builds the SQL fandeck database of a Garrovia fandeck from its colours, then detaches it.
        /// </summary>
        public bool UpdateSqlDatabaseFandeck(IDatabase db, EApplicationType applicationType)
        {
            try
            {
                // One colour factory serves both the Garrovia read and the SQL write, so both
                // sides build colours the same way.
                IFandeckColorFactory fandeckColorFactory = new FandeckColorFactory(new ColorLib(), new ColorMath());
                List<FandeckColor> colors = _daoFactory.CreateGarroviaDao().LoadFandeckColors(fandeckColorFactory, db, OnSaveProgressPercentChanged, OnBusyTextChanged,
                                                                                              Strings.AnalyzingDatabaseForConversion, Strings.PreparingToConvertRecords, Strings.ReadingRecordXofY);
                // A schema 2 DAO made just for this job with an empty database list. It creates
                // the fandeck database in the book's folder, fills it with the loaded colours and
                // then detaches it.
                var dao = new SQLSchema2Dao(applicationType, _daoFactory.CreateInstalledDatabasesDao(), new ProductNamesSqlFactory(), null, new List<IDatabase>(), fandeckColorFactory);
                dao.CreateFandeck(db.Path, db.Name, db.Part, db.Version);
                dao.AddFandeckColors(db.Path, colors, null, OnSaveProgressPercentChanged, OnBusyTextChanged);
                dao.DetatchSQLDatabase(db.Path);
                return true;
            }
            catch (Exception ex)
            {
                Log.Error("Unable to build the SQL fandeck of " + db.Part, ex);
                return false;
            }
        }

        private void OnSaveProgressPercentChanged(int percent)
        {
            // The delegate is copied first, so a handler removed on another thread between the
            // null check and the call cannot cause a null reference.
            var handler = SaveProgressPercentChanged;
            if (handler != null) handler(percent);
        }

        private void OnBusyTextChanged(string text)
        {
            var handler = BusyTextChanged;
            if (handler != null) handler(text);
        }
    }
}
