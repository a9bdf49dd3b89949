/*
 * Converts one formulabook directory, identified by its name.dat, into a SQL Server database
 * through DatabaseSync. Both Create overloads build an IDatabase from name.dat. The first deletes
 * an existing copy only under certain conditions and then calls Sync; the second always deletes
 * and then calls Load with converter data. DropCreatedDatabase and DetachCreatedDatabase act on
 * the database from the last Create. They need a Create that got as far as CreateDatabaseForPath,
 * because until then _database is null.
 */
using System;
using System.IO;
using log4net;
using SoldaTix;
using SoldaTix.ProductNames;
using SoldaTix.Utility;
using WombatDao;
using WombatDao.MatchRite;
using WombatDao.ProductNames;
using WombatLegacy.Dao;

namespace SqlUpdate
{
    class SqlCreate
    {
        public static Func<IFileUtils> CreateFileUtils = () => new FileUtils();

        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(typeof(SqlCreate));

        private readonly IDaoFactory _daofactory;
        private readonly IFileUtils _fileUtils;
        private readonly string _path;
        private readonly bool _isCrawler;
        private DatabaseSync _databaseSync;
        private IDatabase _database;
        private readonly SqlSchemaUpdater _sqlSchemaUpdater;

        public SqlCreate(string path, IDaoFactory daoFactory, bool isCrawler)
        {
            _path = path;
            _fileUtils = CreateFileUtils();
            _daofactory = daoFactory;
            _isCrawler = isCrawler;
            // Fixed to MR120 and eMRDC whatever the factory's schema is, and used only for the
            // crawler's schema-current check.
            _sqlSchemaUpdater = new SqlSchemaUpdater(new FormulaBookProductNamesIOFactory(EFormulaBookSchema.MR120, EApplicationType.eMRDC), daoFactory, new ProductNameFactory(new ProductNameGenerator(EFormulaBookSchema.MR120, EApplicationType.eMRDC)));
        }

        public string ErrorMsg { get; set; }

        /// <summary>
        /// Returns false only in crawler mode when the schema is already current. A missing
        /// directory throws rather than returning false, and any other path ends in Sync and true.
        /// </summary>
        public bool Create(bool useOption, EApplicationType applicationType = EApplicationType.eMRPC)
        {
            ErrorMsg = "";
            if(!_fileUtils.DirectoryExist(_path))
            {
                ErrorMsg = "Could not create SQL Database. Directory not found " + _path;
                Log.Error(ErrorMsg);
                throw new DirectoryNotFoundException(ErrorMsg);
            }
            _database = CreateDatabaseForPath();

            if(_isCrawler && _sqlSchemaUpdater.IsSqlSchemaCurrent(_database, applicationType))
            {
                ErrorMsg = string.Format("Database part #{0} already at schema 2.", _database.Part);
                Log.Warn(ErrorMsg);
                return false;
            }

            // Deletion happens when the target is not eMRDC, or in crawler mode, and Garrovia
            // files exist. For example, the eMRDC non-crawler call from UpdateDb never deletes
            // here.
            if((applicationType != EApplicationType.eMRDC || _isCrawler) && _database.IsGarroviaDatabaseFilesExist())
                _database.Delete(applicationType);
            else
                _database.IsSQLServerDatabaseFilesExist();

            var databases = new[] { _database }.ListWithItems().AsReadOnly();
            ProductNameFactory productNameFactory = new ProductNameFactory(new ProductNameGenerator(_daofactory.GetFormulaBookSchema(), applicationType) { UseOption = useOption });
            // ForceOverwrite is on, and IsShouldRemoveDatabases is off, so the single listed
            // database is not removed by the sync.
            _databaseSync = new DatabaseSync(databases, _daofactory.CreateFormulaBookGarroviaDao(), productNameFactory, _daofactory.GetFormulaBookSchema(), applicationType, _daofactory)
                                { ForceOverwrite = true, IsShouldRemoveDatabases = false };
            _databaseSync.Sync(applicationType);
            return true;
        }

        /// <summary>
        /// Unlike the other overload, this one always deletes first, takes the application type
        /// from the factory, skips the schema check, and loads from converter data instead of
        /// syncing.
        /// </summary>
        public void Create(IMatchriteDatabaseConverterData matchriteDatabaseConverterData, bool useOption)
        {
            if(!_fileUtils.DirectoryExist(_path))
            {
                throw new DirectoryNotFoundException("Could not create SQL Database. Directory not found " + _path);
            }
            _database = CreateDatabaseForPath();
            var applicationType = _daofactory.ApplicationType;
            _database.Delete(applicationType);

            ProductNameFactory productNameFactory = new ProductNameFactory(new ProductNameGenerator(_daofactory.GetFormulaBookSchema(), applicationType) { UseOption = useOption });
            _databaseSync = new DatabaseSync(matchriteDatabaseConverterData, _daofactory.CreateFormulaBookGarroviaDao(), productNameFactory, _daofactory.GetFormulaBookSchema(), applicationType, _daofactory)
                                { ForceOverwrite = true, IsShouldRemoveDatabases = false };
            _databaseSync.Load(_database);
        }

        /// <summary>
        /// _path is both where the database files live and where name.dat supplies name, part
        /// number and version, and the database is always typed eBase.
        /// </summary>
        private IDatabase CreateDatabaseForPath()
        {
            var nameDat = new NameDat(_path);
            IDatabase matchriteDatabase = new Database(nameDat.Name, _path, nameDat.PartNumber, nameDat.Version, EDatabaseType.eBase);
            return matchriteDatabase;
        }
        public void DropCreatedDatabase(EApplicationType applicationType)
        {
            _database.Delete(applicationType);
        }

        public void DetachCreatedDatabase(EApplicationType applicationType)
        {
            _database.Detach(applicationType);
        }
    }
}
