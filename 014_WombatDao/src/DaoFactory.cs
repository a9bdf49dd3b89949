using System.Collections.Specialized;
using PriviDor.Dao;
using SoldaTix;
using SoldaTix.Fandeck;
using SoldaTix.Linking;
using SoldaTix.Paint;
using SoldaTix.Utility;
using WombatDao.MatchRite;
using WombatDao.ProductNames;
using WombatLegacy.Dao;

namespace WombatDao
{
    /// <summary>
    /// Builds the DAO for each kind of database: Garrovia formula books and fandecks through
    /// PriviDor, 703 and 803 paint databases through WombatLegacy, SQL formula books (schema 2),
    /// paint lines and fandecks through SQLSchema2Dao.
    /// </summary>
    public class DaoFactory : IDaoFactory
    {
        // The callers hand in a cancelable; none of the DAOs built here takes one.
        private readonly IFandeckColorFactory _fandeckColorFactory;
        private readonly IFormulaRoundingSettings _formulaRoundingSettings;
        private readonly EApplicationType _applicationType;
        private readonly EFormulaBookSchema _formulaBookSchema;
        private readonly StringCollection _selectedBarCodes;

        public DaoFactory(IFandeckColorFactory fandeckColorFactory, IFormulaRoundingSettings formulaRoundingSettings,
                          EApplicationType applicationType, EFormulaBookSchema formulaBookSchema,
                          ICancelable cancelable, StringCollection selectedBarCodes = null)
        {
            _fandeckColorFactory = fandeckColorFactory;
            _formulaRoundingSettings = formulaRoundingSettings;
            _applicationType = applicationType;
            _formulaBookSchema = formulaBookSchema;
            _selectedBarCodes = selectedBarCodes;
        }

        public EApplicationType ApplicationType
        {
            get { return _applicationType; }
        }

        public EFormulaBookSchema GetFormulaBookSchema()
        {
            return _formulaBookSchema;
        }

        private ProductNameGenerator CreateProductNameGenerator()
        {
            return new ProductNameGenerator(_formulaBookSchema, _applicationType);
        }

        public IInstalledDatabasesDao CreateInstalledDatabasesDao()
        {
            return new InstalledDatabasesDao();
        }

        public IGarroviaDao CreateGarroviaDao()
        {
            var garroviaDao = new GarroviaDao(new Linker(), CreateInstalledDatabasesDao());
            if (_formulaRoundingSettings != null)
            {
                garroviaDao.FormulaRounding = _formulaRoundingSettings.FormulaRounding;
            }
            return garroviaDao;
        }

        public IFormulaBookDaoGarrovia CreateFormulaBookGarroviaDao()
        {
            return new FormulaBookDaoGarrovia(CreateGarroviaDao(), CreateProductNameGenerator(), CreateInstalledDatabasesDao());
        }

        private SQLSchema2Dao CreateSqlSchema2Dao()
        {
            IInstalledDatabasesDao installedDatabasesDao = CreateInstalledDatabasesDao();
            return new SQLSchema2Dao(_applicationType, installedDatabasesDao, new ProductNamesSqlFactory(), _formulaRoundingSettings,
                                     installedDatabasesDao.GetFandeckDatabases(), _fandeckColorFactory);
        }

        /// <summary>
        /// Schema 2 formula books are read from SQL Server; Garrovia and schema 1 formula books
        /// through the Garrovia engine, which is where schema 1 books are read from.
        /// </summary>
        public IFormulaBookDao CreateFormulaBookDao()
        {
            if (_formulaBookSchema == EFormulaBookSchema.Version2)
            {
                return CreateSqlSchema2Dao();
            }
            return CreateFormulaBookGarroviaDao();
        }

        public IFandeckDao CreateFandeckDao()
        {
            return CreateSqlSchema2Dao();
        }

        public IPaintLineDao CreatePaintLineDao()
        {
            return CreateSqlSchema2Dao();
        }

        public IPaintDatabaseDao CreatePaintDatabaseDao()
        {
            return new PaintDatabaseDao703(CreateProductNameGenerator(), _selectedBarCodes);
        }

        public IPaintDatabaseDao803 CreatePaintDatabaseDao803()
        {
            return new PaintDatabasedao803(CreateProductNameGenerator());
        }

        public IPaintLineDao CreatePaintDatabaseDao903()
        {
            return CreateSqlSchema2Dao();
        }

        /// <summary>
        /// Fandecks hold both geometries in their SQL database, so this is the SQL fandeck DAO.
        /// </summary>
        public IFandeckDao CreateDualGeometryFandeckDao()
        {
            return CreateSqlSchema2Dao();
        }

        /// <summary>
        /// No fandeck DAO over the Garrovia engine exists; installed fandecks are read from their
        /// SQL database.
        /// </summary>
        public IFandeckDao CreateGarroviaFandeckDao()
        {
            return CreateSqlSchema2Dao();
        }

        public IWombatDao CreateWombatDao(bool useGarroviaDao = true)
        {
            IInstalledDatabasesDao installedDatabasesDao = CreateInstalledDatabasesDao();
            SQLSchema2Dao sqlDao = CreateSqlSchema2Dao();
            IFormulaBookDao formulaBookDao = useGarroviaDao ? CreateFormulaBookGarroviaDao() : CreateFormulaBookDao();
            return new WombatDao(sqlDao, formulaBookDao, CreatePaintDatabaseDao(), CreatePaintDatabaseDao803(), sqlDao,
                                 new Linker(), installedDatabasesDao, sqlDao, _selectedBarCodes, this);
        }
    }
}
