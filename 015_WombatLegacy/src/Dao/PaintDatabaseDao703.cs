/*
 * Serves paint-database data for each IDatabase by lazily building and caching five kinds of
 * helper: paint databases, special menu data, delimiters, barcode readers and product names. Each
 * public getter follows one pattern: load if the cache lacks the database, check the cache again,
 * and return a fallback (null, an empty list, "", false, a NullBaseBarcodeReader or empty product
 * names) when loading added nothing. Apart from product names, which are stored whatever the
 * factory returns, a load that yields nothing stores nothing, so it is tried again on the next
 * call. Overloads that take a product name first turn it into selections through the cached
 * product names, then query the paint database.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using SoldaTix;
using SoldaTix.BaseBarcode;
using SoldaTix.CanSizes;
using SoldaTix.Formulation;
using SoldaTix.ProductNames;
using SoldaTix.ProductOptions;
using SoldaTix.Paint;
using SoldaTix.Utility;
using WombatLegacy.BaseBarcode;

namespace WombatLegacy.Dao
{
    public class PaintDatabaseDao703 : IPaintDatabaseDao, IDaoCommon
    {
        private readonly StringCollection _selectedBarCodes;
        private readonly IBaseBarcodeReaderFactory _baseBarcodeReaderFactory;
        private readonly PaintDatabaseFactory _paintDatabaseFactory;
        private readonly IFileUtils _fileUtils;
        private readonly ProductNameFactory _productNameFactory;

        /// <summary>
        /// Entries in these caches are added once and never replaced or removed, so later changes
        /// on disk are not seen by this instance.
        /// </summary>
        private readonly Dictionary<IDatabase, IPaintDatabase> _paintDatabases;
        private readonly Dictionary<IDatabase, SpecialMenuData> _paintDatabaseSpecialMenuData;
        private readonly IDictionary<IDatabase, IDelimiters> _databasesToDelimiters;
        private readonly IDictionary<IDatabase, IBaseBarcodeReader> _databasesToBaseBarcodeReaders;
        private readonly IDictionary<IDatabase,IProductNames> _databasesToProductNames;

        private readonly FormulaDisplayParser _formulaDisplayParser;

        /// <summary>
        /// Builds the default factories; the second constructor takes them directly so that other
        /// implementations can be passed in.
        /// </summary>
        public PaintDatabaseDao703(IProductNameGenerator productNameGenerator, StringCollection selectedBarCodes)
            :this(new BaseBarcodeReaderFactory(), new PaintDatabaseFactory(new CanSizeIniFactory(), new BaseTblFactory()),
                new FileUtils(), new ProductNameFactory(productNameGenerator), selectedBarCodes)
        {
        }

        public PaintDatabaseDao703(IBaseBarcodeReaderFactory baseBarcodeReaderFactory, PaintDatabaseFactory paintDatabaseFactory, IFileUtils fileUtils, 
            ProductNameFactory productNameFactory, StringCollection selectedBarCodes)
        {
            _baseBarcodeReaderFactory = baseBarcodeReaderFactory;
            _paintDatabaseFactory = paintDatabaseFactory;
            _fileUtils = fileUtils;
            _productNameFactory = productNameFactory;
            _selectedBarCodes = selectedBarCodes;

            _paintDatabases = new Dictionary<IDatabase, IPaintDatabase>();
            _paintDatabaseSpecialMenuData = new Dictionary<IDatabase, SpecialMenuData>();
            _databasesToDelimiters = new Dictionary<IDatabase, IDelimiters>();
            _databasesToBaseBarcodeReaders = new Dictionary<IDatabase, IBaseBarcodeReader>();
            _databasesToProductNames = new Dictionary<IDatabase, IProductNames>();
            _formulaDisplayParser = new FormulaDisplayParser();
        }

        /// <summary>
        /// Returns null when the database is of the "803" part type, because LoadPaintDatabase adds
        /// nothing for it. The GetBases/GetCanSizes/GetColorantFile methods below return an empty
        /// result for such databases.
        /// </summary>
        public IPaintDatabase GetPaintDatabase(IDatabase database)
        {
            if (!HasPaintDatabase(database))
            {
                LoadPaintDatabase(database);
            }
            // Rechecked because LoadPaintDatabase can return without adding; that case is not
            // cached, so the load test repeats on every call.
            if (!HasPaintDatabase(database))
            {
                return null;
            }
            return _paintDatabases[database];
        }

        private bool HasPaintDatabase(IDatabase database)
        {
            return _paintDatabases.ContainsKey(database);
        }

        private void LoadPaintDatabase(IDatabase database)
        {
            if(database.IsDatabaseTypeOfPart("803"))
            {
                return;
            }
            // Add is reached only when the key is absent, since GetPaintDatabase calls this only
            // after HasPaintDatabase has failed.
            _paintDatabases.Add(database, _paintDatabaseFactory.LoadDatabase(database.Path));
        }

        public IBaseBarcodeReader GetBaseBarcodeReader(IDatabase database, string selectedSetName)
        {
           // selectedSetName matters only when the reader is first created; later calls for the
           // same database return the cached reader whatever set name they pass.
           if (!HasBaseBarcodeReader(database))
            {
               LoadBaseBarcodeReader(database, selectedSetName);
            }
            if (!HasBaseBarcodeReader(database))
            {
                // A new NullBaseBarcodeReader each time; since none is cached, the barcode folder
                // is scanned again on every call for a database without a reader.
                return new NullBaseBarcodeReader();
            }

            return _databasesToBaseBarcodeReaders[database];
            
        }

        public string GetProductNameForSelections(IDatabase database, IList<string> selections)
        {
            if (!HasProductNames(database))
            {
                LoadProductNames(database);
            }
            if (!HasProductNames(database))
            {
                return "";
            }
            return _databasesToProductNames[database].GetProductNameFor(selections);
        }
       
        public IList<string> GetSelectionsForProductName(IDatabase database, string productName)
        {
            if (!HasProductNames(database))
            {
                LoadProductNames(database);
            }
            if (!HasProductNames(database))
            {
                return new List<string>();
            }
            return _databasesToProductNames[database].GetSelectionsForProductName(productName);
        }

        private bool HasProductNames(IDatabase database)
        {
            return _databasesToProductNames.ContainsKey(database);
        }

        private void LoadProductNames(IDatabase database)
        {
            // Stores the factory's result as it is, and that result is kept for all later calls
            // for this database.
            _databasesToProductNames.Add(database, _productNameFactory.LoadProductNames( database));
        }

        public bool HasBarCodes(IDatabase database)
        {
            // Same test as the reader's file search: any file in the database folder whose path,
            // upper-cased, contains BARCODE; a missing folder gives false.
            var datFiles = Directory.Exists(database.Path) ? Directory.EnumerateFiles(database.Path).ToList().Where(datFile => datFile.ToUpper().Contains("BARCODE")) : new List<string>();
            return datFiles.Any();
        }


        

        private void LoadBaseBarcodeReader(IDatabase database, string selectedBarCodeSet)
        {
            // If there are no barcode*.dat files, no reader is registered and a NullBaseBarcodeReader is used.
           if(HasBarCodes(database))
           {
                // The reader needs the paint database to map selections to a colorant file, so
                // 803-type databases, which have none, get no reader even when barcode files
                // exist.
                IPaintDatabase paintDatabase = GetPaintDatabase(database);
                if (paintDatabase != null)
                    _databasesToBaseBarcodeReaders.Add(database, _baseBarcodeReaderFactory.CreateDatBaseBarCodeReader(paintDatabase, database, selectedBarCodeSet));
           }
        }

        private bool HasBaseBarcodeReader(IDatabase database)
        {
            return _databasesToBaseBarcodeReaders.ContainsKey(database);
        }

        public IProductNames GetProductLinesFor(IDatabase database)
        {
            if (!HasProductNames(database))
            {
                LoadProductNames(database);
            }
            if (!HasProductNames(database))
            {
                return _productNameFactory.CreateEmptyProductNames();
            }
            return _databasesToProductNames[database];
        }

        public List<IBase> GetBasesForDatabase(IDatabase database)
        {
            IPaintDatabase paintDatabase = GetPaintDatabase(database);
            return paintDatabase == null ? new List<IBase>() : paintDatabase.GetAllBases();
        }

        public List<IBase> GetBasesForDatabaseAndCanSize(IDatabase database, ICanSize canSize)
        {
            IPaintDatabase paintDatabase = GetPaintDatabase(database);
            return paintDatabase == null ? new List<IBase>() : paintDatabase.GetBasesForCanSizeAndAllProductLines(canSize);
        }

        public List<IBase> GetBasesForDatabaseAndProductLine(IDatabase database, string productName)
        {
            // Selections are resolved before the paint database is checked, so product names are
            // loaded even for an 803-type database whose result is then an empty list.
            IList<string> selections = GetSelectionsForProductName(database, productName);
            IPaintDatabase paintDatabase = GetPaintDatabase(database);
            return paintDatabase == null ? new List<IBase>() : paintDatabase.GetBasesForProductAndAllCanSizes(selections);
        }

        public List<IBase> GetBasesFor(IDatabase database, string productName, ICanSize canSize)
        {
            IList<string> selections = GetSelectionsForProductName(database, productName);
            IPaintDatabase paintDatabase = GetPaintDatabase(database);
            return paintDatabase == null ? new List<IBase>() : paintDatabase.GetBasesFor(selections, canSize);
        }

        public List<IBase> GetBasesFor(IDatabase database, IList<string> selections, ICanSize canSize)
        {
            IPaintDatabase paintDatabase = GetPaintDatabase(database);
            return paintDatabase == null ? new List<IBase>() : paintDatabase.GetBasesFor(selections, canSize);
        }

        public List<IBase> GetBasesForColorantFile(IDatabase database, string colorantFile)
        {
            IPaintDatabase paintDatabase = GetPaintDatabase(database);
            return paintDatabase == null ? new List<IBase>() : paintDatabase.GetBasesForColorantFile(colorantFile);
        }

        public List<Category> GetOptionCategoriesForDatabase(IDatabase database)
        {
            IPaintDatabase paintDatabase = GetPaintDatabase(database);
            return paintDatabase == null ? new List<Category>() : paintDatabase.GetOptionCategories();
        }

        public List<Option> GetFilteredOptionsForCategory(IDatabase database, List<string> selections)
        {
            IPaintDatabase paintDatabase = GetPaintDatabase(database);
            return paintDatabase == null ? new List<Option>() : paintDatabase.GetFilteredOptionsForCategorySelections(selections);
        }

        public List<ICanSize> GetCanSizesFor(IDatabase database, IList<string> selections)
        {
            IPaintDatabase paintDatabase = GetPaintDatabase(database);
            return paintDatabase == null ? new List<ICanSize>() : paintDatabase.GetCanSizesForSelections(selections);
        }

        public List<ICanSize> GetCanSizesFor(IDatabase database, string productLine)
        {
            IList<string> selections = GetSelectionsForProductName(database, productLine);
            IPaintDatabase paintDatabase = GetPaintDatabase(database);
            return paintDatabase == null ? new List<ICanSize>() : paintDatabase.GetCanSizesForSelections(selections);
        }

        public List<ICanSize> GetCanSizesFor(IDatabase database)
        {
            IPaintDatabase paintDatabase = GetPaintDatabase(database);
            return paintDatabase == null ? new List<ICanSize>() : paintDatabase.GetAllCanSizes();
        }

        public List<ICanSize> GetUnsortedCanSizesFor(IDatabase database)
        {
            IPaintDatabase paintDatabase = GetPaintDatabase(database);
            return paintDatabase == null ? new List<ICanSize>() : paintDatabase.GetAllCanSizesUnsorted();
        }

        public List<IColorant> GetColorantsForDatabase(IDatabase database)
        {
            // No per-database cache here; every call goes to the parser again.
            return _formulaDisplayParser.GetColorantsFromFile(database);
        }

        public string GetColorantFileFor(IDatabase database, string productName)
        {
            IList<string> selections = GetSelectionsForProductName(database, productName);
            IPaintDatabase paintDatabase = GetPaintDatabase(database);
            return paintDatabase == null ? "" : paintDatabase.GetColorantFileFor(selections);
        }
        /// <summary>
        /// Takes selections directly, skipping the product-name lookup.
        /// </summary>
        public string GetColorantFileFor(IDatabase database, List<string> selections)
        {
            IPaintDatabase paintDatabase = GetPaintDatabase(database);
            return paintDatabase == null ? "" : paintDatabase.GetColorantFileForCategorySelections(selections);
        }

        public bool IsGlossDataAvailableFor(IDatabase database, List<string> selections)
        {
            // Missing special menu data gives false here, while GetSheenSelectionFor throws for
            // the same case, so calling this first avoids that exception.
            if (!HasSpecialMenuData(database))
            {
                LoadSpecialMenuData(database);
            }
            if (!HasSpecialMenuData(database))
            {
                return false;
            }
            return GetSpecialMenuData(database).IsGlossDataAvailableForSelections(selections);
        }

        public string GetSheenSelectionFor(IDatabase database, List<string> selections, double measuredGloss)
        {
            if (!HasSpecialMenuData(database))
            {
                LoadSpecialMenuData(database);
            }
            if (HasSpecialMenuData(database))
            {
                return GetSpecialMenuData(database).GetSheenSelection(selections, measuredGloss);
            }
            // Reached when LoadSpecialMenuData found nothing; since nothing was cached, the next
            // call tries to load again.
            throw new ApplicationException(string.Format("The database '{0}' does not support Special Menu Data [SpecialMenuData.xml]", database.Name));
        }

        public IDelimiters GetDelimiters(IDatabase database)
        {
            if (!HasDelimiters(database))
            {
                LoadDelimiters(database);
            }
            // Null when the factory supplies no delimiters; the miss is not stored, so each call
            // asks the factory again.
            if (!HasDelimiters(database))
            {
                return null;
            }
            return _databasesToDelimiters[database];
        }

        private bool HasDelimiters(IDatabase database)
        {
            return _databasesToDelimiters.ContainsKey(database);
        }

        private void LoadDelimiters(IDatabase database)
        {
            IDelimiters delimiters = _paintDatabaseFactory.GetDelimiters(database);
            if (delimiters != null)
            {
                _databasesToDelimiters.Add(database, delimiters);
            }
        }

        private bool HasSpecialMenuData(IDatabase database)
        {
            return _paintDatabaseSpecialMenuData.ContainsKey(database);
        }

        private void LoadSpecialMenuData( IDatabase database)
        {
            // Only non-null results are stored, which keeps HasSpecialMenuData false when nothing
            // was found.
            SpecialMenuData specialMenuData = _paintDatabaseFactory.LoadSpecialMenuData(database.Path);
            if (specialMenuData != null)
            {
                _paintDatabaseSpecialMenuData.Add(database, specialMenuData);
            }
        }

        private SpecialMenuData GetSpecialMenuData(IDatabase database)
        {
            // The indexer throws KeyNotFoundException without an entry; both callers check
            // HasSpecialMenuData first.
            return _paintDatabaseSpecialMenuData[database];
        }
    }
}
