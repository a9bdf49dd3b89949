/*
 * Serves formula-book data for Garrovia-format databases by passing queries to an IGarroviaDao and
 * to helper factories, and keeps per-database caches of product names, can sizes, menu selections,
 * color items, custom messages, delimiters and base-barcode readers. Most cached getters follow
 * one pattern: check the cache, load on a miss, check again, and return a fallback (an empty list,
 * empty product names, an empty string, null or a NullBaseBarcodeReader) when nothing was stored.
 * No cache entry is ever removed, so data loaded once for a database is not reread by this
 * instance. Callers that pass only a part number are first resolved to an IDatabase through
 * IInstalledDatabasesDao. Several lookup and update methods throw instead of answering.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SoldaTix;
using PriviDor;
using SoldaTix.BaseBarcode;
using SoldaTix.CanSizes;
using SoldaTix.ProductNames;
using SoldaTix.ProductOptions;
using SoldaTix.Paint;
using WombatLegacy;
using WombatLegacy.BaseBarcode;
using WombatLegacy.Crf;
using WombatLegacy.Dao;

namespace PriviDor.Dao
{
    public class FormulaBookDaoGarrovia : IFormulaBookDaoGarrovia
    {
        /// <summary>
        /// Looked up inside database.Path by LoadBaseBarcodeReader to decide between an XML reader
        /// and a NullBaseBarcodeReader.
        /// </summary>
        private const string BarcodeFileName = "BaseBarcodes.xml";
        /// <summary>
        /// Keyed by database Name rather than by IDatabase, so separate IDatabase objects with the
        /// same Name share one entry.
        /// </summary>
        private readonly IDictionary<string, IList<IColorItem>> _formulaBookColorItems = new Dictionary<string, IList<IColorItem>>();

        private readonly IGarroviaDao _garroviaDao;
        private readonly IBaseBarcodeReaderFactory _baseBarcodeReaderFactory;
        private readonly CustomMessageFactory _customMessageFactory;
        private readonly MenuBaseSelectionsFactory _menuBaseSelectionsFactory;
        private readonly ProductNameFactory _productNameFactory;
        /// <summary>
        /// Also keyed by database Name, so two IDatabase objects with the same Name share one
        /// can-size list.
        /// </summary>
        private readonly Dictionary<string, List<ICanSize>> _canSizesPerColorCollection;
        /// <summary>
        /// The IDatabase-keyed caches rely on IDatabase's Equals and GetHashCode; if these are not
        /// overridden, two objects describing the same database get separate entries and separate
        /// loads.
        /// </summary>
        private readonly IDictionary<IDatabase, ICustomMessageHolder> _databasesToCustomMessageHolders;
        private readonly IDictionary<IDatabase, IDelimiters> _databasesToDelimiters;
        private readonly IDictionary<IDatabase, IBaseBarcodeReader> _databasesToBaseBarcodeReader;
        private readonly IDictionary<IDatabase, IList<FormulaBookMenuSelections>> _databasesToMenuSelections;
        private readonly IDictionary<IDatabase, IList<MenuBaseSelections>> _databasesToMenuBaseSelections;
        private readonly IDictionary<IDatabase, IProductNames> _databasesToProductNames;
        private readonly INameDatBuilder _nameDatBuilder;
        private readonly GarroviaFandeckResources _garroviaFandeckResources;
        private readonly IInstalledDatabasesDao _installedDatabasesDao;
        private readonly FormulaDisplayParser _formulaDisplayParser;

        /// <summary>
        /// Builds the default barcode-reader, message, menu, product-name, name.dat and fandeck
        /// helpers and chains to the injecting constructor; only the Garrovia DAO, the product-name
        /// generator and the installed-database lookup come from the caller.
        /// </summary>
        public FormulaBookDaoGarrovia(IGarroviaDao garroviaDao, IProductNameGenerator productNameGenerator,
            IInstalledDatabasesDao installedDatabasesDao)
            : this(garroviaDao, new BaseBarcodeReaderFactory(), new CustomMessageFactory(), new MenuBaseSelectionsFactory(),
                new ProductNameFactory(productNameGenerator), new NameDatBuilder(), new GarroviaFandeckResources(),
                installedDatabasesDao)
        {
        }

        /// <summary>
        /// Every cache starts empty and is filled lazily by the Load helpers on the first request
        /// for a database; the formula display parser is always created here and cannot be
        /// injected.
        /// </summary>
        public FormulaBookDaoGarrovia(
            IGarroviaDao garroviaDao,
            IBaseBarcodeReaderFactory baseBarcodeReaderFactory,
            CustomMessageFactory customMessageFactory,
            MenuBaseSelectionsFactory menuBaseSelectionsFactory,
            ProductNameFactory productNameFactory,
            INameDatBuilder nameDatBuilder,
            GarroviaFandeckResources garroviaFandeckResources,
            IInstalledDatabasesDao installedDatabasesDao)
        {
            _garroviaDao = garroviaDao;
            _baseBarcodeReaderFactory = baseBarcodeReaderFactory;
            _customMessageFactory = customMessageFactory;
            _menuBaseSelectionsFactory = menuBaseSelectionsFactory;
            _productNameFactory = productNameFactory;
            _canSizesPerColorCollection = new Dictionary<string, List<ICanSize>>();
            _formulaBookColorItems = new Dictionary<string, IList<IColorItem>>();
            _databasesToCustomMessageHolders = new Dictionary<IDatabase, ICustomMessageHolder>();
            _databasesToMenuSelections = new Dictionary<IDatabase, IList<FormulaBookMenuSelections>>();
            _databasesToMenuBaseSelections = new Dictionary<IDatabase, IList<MenuBaseSelections>>();
            _databasesToDelimiters = new Dictionary<IDatabase, IDelimiters>();
            _databasesToBaseBarcodeReader = new Dictionary<IDatabase, IBaseBarcodeReader>();
            _databasesToProductNames = new Dictionary<IDatabase, IProductNames>();
            _nameDatBuilder = nameDatBuilder;
            _garroviaFandeckResources = garroviaFandeckResources;
            _installedDatabasesDao = installedDatabasesDao;
            _formulaDisplayParser = new FormulaDisplayParser();
        }

        /// <summary>
        /// Shares the _databasesToProductNames cache with GetProductNames, so whichever of the two
        /// runs first fills it for both.
        /// </summary>
        public IProductNames GetProductLinesForFormulaBook(IDatabase database)
        {
            if (!HasProductLinesFor(database))
            {
                LoadProductLinesForColorCollection(database);
            }

            // Loading adds an entry even when the factory returns null, so after a load this check
            // passes and the stored value is returned as is.
            if (!HasProductLinesFor(database))
                return _productNameFactory.CreateEmptyProductNames();

            return _databasesToProductNames[database];
        }

        /// <summary>
        /// The part number is resolved to an IDatabase on every call; only the can sizes themselves
        /// are cached.
        /// </summary>
        public IList<ICanSize> GetCanSizesForFormulaBook(string databasePartNumber)
        {
            return GetCanSizesForFormulaBook(GetDatabaseForPartNumber(databasePartNumber));
        }

        /// <summary>
        /// Returns the cached list itself, so a caller that changes it changes what every later
        /// caller sees.
        /// </summary>
        public IList<ICanSize> GetCanSizesForFormulaBook(IDatabase database)
        {
            if (!HasCanSizesFor(database))
            {
                LoadCanSizesForColorCollection(database);
            }

            if (!HasCanSizesFor(database))
                return new List<ICanSize>();

            return _canSizesPerColorCollection[database.Name];
        }

        /// <summary>
        /// The product line only gates the result: a known product gets the database's whole
        /// can-size list, not one narrowed to that product, and an unknown product gets a new empty
        /// list.
        /// </summary>
        public IList<ICanSize> GetCanSizesForFormulaBook(IDatabase database, string productLine)
        {
            return !HasProduct(database, productLine)
                       ? new List<ICanSize>()
                       : GetCanSizesForFormulaBook(database);
        }

        /// <summary>
        /// Takes the same path as the product-line overload, so the color item does not change the
        /// result.
        /// </summary>
        public IList<ICanSize> GetCanSizesForFormulaBook(IDatabase database, string productName, IColorCollectionItem colorItem)
        {
            return GetCanSizesForFormulaBook(database, productName);
        }

        /// <summary>
        /// A null or empty product filter searches every product line of the database; otherwise
        /// the product name is turned into its option selections and only that product is searched.
        /// </summary>
        public IList<FormulaDesignator> GetFormulaDesignatorsForFormulaBook(string databasePartNumber, string nameNumberSearchFilter, string productNameSearchFilter, IFandeckDao fandeckDao, object sender)
        {
            IDatabase database = GetDatabaseForPartNumber(databasePartNumber);
            if (string.IsNullOrEmpty(productNameSearchFilter))
            {
                return GetAllFormulaDesignatorsForAllProducts(database, nameNumberSearchFilter, fandeckDao);
            }
            return GetAllFormulaDesignatorsForSpecifiedProduct(database, nameNumberSearchFilter, productNameSearchFilter,
                                                               GetSelectionsForProductName(database, productNameSearchFilter),
                                                               fandeckDao);
        }

        private IList<FormulaDesignator> GetAllFormulaDesignatorsForAllProducts(IDatabase database, string nameNumberSearchFilter, IFandeckDao fandeckDao)
        {
            return _garroviaDao.GetFormulaDesignatorsForAllProductsForFormulaBook(database, nameNumberSearchFilter,
                                                                               GetProductLinesForFormulaBook(database),
                                                                               fandeckDao);
        }

        private IList<FormulaDesignator> GetAllFormulaDesignatorsForSpecifiedProduct(IDatabase database, string nameNumberSearchFilter, string productName, IList<string> optionSelections, IFandeckDao fandeckDao)
        {
            return _garroviaDao.GetFormulaDesignatorsForFormulaBook(database, nameNumberSearchFilter, optionSelections,
                                                                 productName, fandeckDao);
        }

        /// <summary>
        /// Menu selections come straight from the Garrovia DAO once per database; whatever it
        /// returns, null included, is cached and handed back on later calls.
        /// </summary>
        public IList<FormulaBookMenuSelections> GetMenuSelectionsForDatabase(IDatabase database)
        {
            if (!HasMenuSelectionListFor(database))
            {
                LoadMenuSelectionListFor(database);
            }

            if (!HasMenuSelectionListFor(database))
                return new List<FormulaBookMenuSelections>();

            return _databasesToMenuSelections[database];
        }

        /// <summary>
        /// Same load-once pattern as GetMenuSelectionsForDatabase, but filled through the menu-base
        /// factory instead of the DAO.
        /// </summary>
        public IList<MenuBaseSelections> GetMenuAndBaseSelectionsForDatabase(IDatabase database)
        {
            if (!HasMenuBaseSelectionListFor(database))
            {
                LoadMenuBaseSelectionListFor(database);
            }

            if (!HasMenuBaseSelectionListFor(database))
                return new List<MenuBaseSelections>();

            return _databasesToMenuBaseSelections[database];
        }

        public IList<Formula> GetFormulasForFormulaBookColorAndNumber(IDatabase database, string colorName, string colorNumber, bool autoConvert = true)
        {
            return _garroviaDao.GetFormulasForFormulaBookColorAndNumber
                (database, colorName, colorNumber, autoConvert);
        }

        /// <summary>
        /// The product line is turned into its option selections through the cached product names
        /// before the DAO is asked for the formula.
        /// </summary>
        public Formula GetFormulaFor(string databasePartNumber, string colorName, string colorNumber, string productLine, string canSize)
        {
            IDatabase database = GetDatabaseForPartNumber(databasePartNumber);
            return _garroviaDao.GetFormulaBookFormulaFor(
                database,
                colorName, colorNumber,
                GetSelectionsForProductName(database, productLine), canSize);
        }

        /// <summary>
        /// Not cached: every call goes to the DAO, which fills both out values.
        /// </summary>
        public IList<IColorItem> GetColorsItemsFormulasForFormulaBook(IDatabase database, out IDictionary<IColorItem, IList<Formula>> formulas, out int totalNumberFormulas)
        {
            return _garroviaDao.GetColorsItemsFormulasForFormulaBook(database, out formulas, out totalNumberFormulas);
        }

        /// <summary>
        /// Before querying, the database is resolved again through its Part number, and the result
        /// is cached under its Name.
        /// </summary>
        public IList<IColorItem> GetColorsItemsForFormulaBook(IDatabase database)
        {
            if(!HasColorItemsFor(database.Name))
            {
                try
                {
                    _formulaBookColorItems.Add(database.Name, _garroviaDao.GetColorsItemsForFormulaBook(GetDatabaseForPartNumber(database.Part)));
                }
                catch (Exception)
                {
                    return _garroviaDao.GetColorsItemsForFormulaBook(database);
                }
            }

            if (!HasColorItemsFor(database.Name))
                return new List<IColorItem>();

            return _formulaBookColorItems[database.Name];
        }

        public string GetFormulaMessage(string partNumber, short messageID)
        {
            return GetFormulaMessage(GetDatabaseForPartNumber(partNumber), messageID);
        }

        /// <summary>
        /// Returns an empty string when no message holder could be created for the database or the
        /// holder has no message with this ID.
        /// </summary>
        public string GetFormulaMessage(IDatabase database, short messageID)
        {
            // A null holder is never cached, so creation is retried on every call until one is
            // returned.
            if (!HasCustomMessageHolder(database))
            {
                LoadCustomMessageHolder(database);
            }

            if (HasCustomMessageHolder(database)
                && _databasesToCustomMessageHolders[database].HasMessage(messageID))
            {
                return _databasesToCustomMessageHolders[database].GetMessage(messageID);
            }

            return "";
        }

        /// <summary>
        /// Returns null when the DAO has no delimiters; since null is never stored, the DAO is
        /// asked again on each such call.
        /// </summary>
        public IDelimiters GetDelimiters(IDatabase database)
        {
            if (!HasDelimiters(database))
            {
                LoadDelimiters(database);
            }

            if (!HasDelimiters(database))
                return null;

            return _databasesToDelimiters[database];
        }

        /// <summary>
        /// The reader is chosen once per database and reused for every barcode set; a database
        /// without a barcode file gets a NullBaseBarcodeReader, never null.
        /// </summary>
        public IBaseBarcodeReader GetBaseBarcodeReader(IDatabase database, string selectedBarCodeSet)
        {
            if(!HasBaseBarcodeReader(database))
            {
                LoadBaseBarcodeReader(database);
            }

            if (!HasBaseBarcodeReader(database))
                return new NullBaseBarcodeReader();

            return _databasesToBaseBarcodeReader[database];
        }

        public string GetProductNameForSelections(IDatabase database, IList<string> selections)
        {
            return GetProductNames(database).GetProductNameFor(selections);
        }

        /// <summary>
        /// Checks for the exact name among all product names held in the product-name cache,
        /// loading them first if needed.
        /// </summary>
        private bool HasProduct(IDatabase database, string productName)
        {
            return GetProductNames(database).GetAllProductNames().Contains(productName);
        }

        /// <summary>
        /// Uses the same cache as GetProductLinesForFormulaBook, but without the
        /// empty-product-names fallback.
        /// </summary>
        private IProductNames GetProductNames(IDatabase database)
        {
            if(!HasProductNames(database))
            {
                LoadProductNames(database);
            }
            return _databasesToProductNames[database];
        }

        public IList<string> GetSelectionsForProductName(IDatabase database, string productName)
        {
            return GetProductNames(database).GetSelectionsForProductName(productName);
        }

        /// <summary>
        /// Both overloads always throw; bases cannot be listed from this database type.
        /// </summary>
        public List<IBase> GetBasesForDatabase(IDatabase database)
        {
            throw new ApplicationException("This method is not supported by the Garrovia FormulaBook database");
        }

        public List<IBase> GetBasesForDatabase(IDatabase database, string productName)
        {
            throw new ApplicationException("This method is not supported by the Garrovia FormulaBook database");
        }   

        /// <summary>
        /// Always throws NotImplementedException.
        /// </summary>
        public void UpdateDatabaseInformation(IDatabase database)
        {
            throw new NotImplementedException("Only supported by SQL based Formula Book databases");
        }

        /// <summary>
        /// Reads the set from the item itself, with no database access.
        /// </summary>
        public IReflectanceSet GetReflectanceSetForColor(IColorCollectionItem colorCollectionItem)
        {
            return colorCollectionItem.ReflectanceSet;
        }

        /// <summary>
        /// This method and the two after it always throw, so category and option lookups must not
        /// be routed here.
        /// </summary>
        public List<Category> GetOptionCategoriesForFormulaBook(IDatabase database, string number)
        {
            throw new NotImplementedException("FormulaBook Lookup is no longer supported in Garrovia mode");      
        }

        public IEnumerable<Option> GetFilteredOptionsForFormulaBookCategory(
            IDatabase database,
            List<string> selections,
            IColorCollectionItem selectedColorItem)
        {
            throw new NotImplementedException("FormulaBook Lookup is no longer supported in Garrovia mode");
        }

        public int GetNumberOfOptionsForColor(IDatabase database, string number, string name)
        {
            throw new NotImplementedException("FormulaBook Lookup is no longer supported in Garrovia mode");      
        }

        /// <summary>
        /// The colorant file is parsed on every call; nothing is cached.
        /// </summary>
        public List<IColorant> GetColorantsForDatabase(IDatabase database)
        {
            return _formulaDisplayParser.GetColorantsFromFile(database);
        }

        public void CreateFormulaBook(
            string name,
            IMatchriteDatabaseConverterData matchriteDatabaseConverterData,
            IDelimiters delimiters,
            IConversionLogger formulaBookLogger,
            bool generateGarroviaData,
            bool isCrf)
        {
            // name.dat is always written first, from the delimiters' directory, part number and
            // version, whatever the flags are.
            _nameDatBuilder.BuildNameDatFile(delimiters.NameDatDirectory, name, delimiters.PartNumber, delimiters.Version);

            if (generateGarroviaData)
            {
                // Source files go into the same directory as name.dat and are created before the
                // colors are added.
                _garroviaFandeckResources.CreateSourceDbdFiles(delimiters.NameDatDirectory);
                _garroviaDao.AddGarroviaFormulaBookColors(name, matchriteDatabaseConverterData, delimiters, formulaBookLogger, isCrf);
            }
        }

        #region helper methods

        private bool HasProductNames(IDatabase database)
        {
            return _databasesToProductNames.ContainsKey(database);
        }

        private void LoadProductNames(IDatabase database)
        {
            _databasesToProductNames.Add(database, _productNameFactory.LoadProductNames(database));
        }

        private void LoadBaseBarcodeReader(IDatabase database)
        {
            // The file is checked only once per database: after a NullBaseBarcodeReader is cached,
            // a barcode file added later is not picked up by this instance.
            string barcodeFileName = Path.Combine(database.Path, BarcodeFileName);
            _databasesToBaseBarcodeReader.Add(database, File.Exists(barcodeFileName)
                                                            ? _baseBarcodeReaderFactory.CreateXMLBaseBarCodeReader(
                                                                barcodeFileName)
                                                            : new NullBaseBarcodeReader());
        }

        private bool HasBaseBarcodeReader(IDatabase database)
        {
            return _databasesToBaseBarcodeReader.ContainsKey(database);
        }

        private bool HasDelimiters(IDatabase database)
        {
            return _databasesToDelimiters.ContainsKey(database);
        }

        private void LoadDelimiters(IDatabase database)
        {
            IDelimiters delimiters = _garroviaDao.GetDelimiters(database);

            if (delimiters != null)
                _databasesToDelimiters.Add(database, delimiters);
        }

        private void LoadCustomMessageHolder(IDatabase database)
        {
             ICustomMessageHolder customMessageHolder = _customMessageFactory.CreateCustomMessageHolder(database.Path);

             if (customMessageHolder != null)
                 _databasesToCustomMessageHolders.Add(database, customMessageHolder);
        }

        private bool HasCustomMessageHolder(IDatabase database)
        {
            return _databasesToCustomMessageHolders.ContainsKey(database);
        }

        /// <summary>
        /// Asks the installed-database DAO on every call; the result is not cached here.
        /// </summary>
        private IDatabase GetDatabaseForPartNumber(string databasePartNumber)
        {
            return _installedDatabasesDao.GetFormulaBookDatabaseForPartNumber(databasePartNumber);
        }

        private bool HasProductLinesFor(IDatabase database)
        {
            return _databasesToProductNames.ContainsKey(database);
        }

        private bool HasCanSizesFor(IDatabase database)
        {
            return _canSizesPerColorCollection.ContainsKey(database.Name);
        }

        private bool HasMenuSelectionListFor(IDatabase database)
        {
            return _databasesToMenuSelections.ContainsKey(database);
        }

        private bool HasColorItemsFor(string databaseName)
        {
            return _formulaBookColorItems.ContainsKey(databaseName);
        }

        /// <summary>
        /// Does the same work as LoadProductNames and fills the same dictionary; because
        /// Dictionary.Add throws on an existing key, both are called only after a failed Has check.
        /// </summary>
        private void LoadProductLinesForColorCollection(IDatabase database)
        {
            _databasesToProductNames.Add(database, _productNameFactory.LoadProductNames(database));
        }

        private void LoadCanSizesForColorCollection(IDatabase database)
        {
            IEnumerable<ICanSize> rawCanSizes = _garroviaDao.GetCanSizesForFormulaBook(database);
            // Keeps the first can size seen for each Name, in the order the DAO returned them,
            // then sorts by Volume and breaks ties by Name; for example Gallon 3.78, Quart 0.94,
            // Gallon 3.79 becomes Quart 0.94, Gallon 3.78.
            IEnumerable<ICanSize> filteredCanSizes = from raw in rawCanSizes
                                                     group raw by raw.Name
                                                         into grp
                                                         select grp.First();
            IOrderedEnumerable<ICanSize> sortedCanSizes =
                filteredCanSizes.OrderBy(x => x.Volume).ThenBy(x => x.Name);

            _canSizesPerColorCollection.Add(database.Name, sortedCanSizes.ToList());
        }

        private void LoadMenuSelectionListFor(IDatabase database)
        {
            // Called only after HasMenuSelectionListFor fails, since Add throws on a key that is
            // already present.
            _databasesToMenuSelections.Add(database, _garroviaDao.GetMenuSelectionsForDatabase(database));
        }

        private bool HasMenuBaseSelectionListFor(IDatabase database)
        {
            return _databasesToMenuBaseSelections.ContainsKey(database);
        }

        private void LoadMenuBaseSelectionListFor(IDatabase database)
        {
            _databasesToMenuBaseSelections.Add(database, _menuBaseSelectionsFactory.LoadFormulaBookMenuSelections(database));
        }

        #endregion
    }
}
