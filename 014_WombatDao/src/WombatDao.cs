/*
 * Routes catalogue queries about paint databases, formula books, paint lines and fandecks to the
 * data-access object that serves each database type, and builds formula designator lists for color
 * searches. Most public methods switch on IDatabase.Type, and every paint-database branch goes
 * through PaintDatabaseDaoForDatabase, which picks one of three injected paint DAOs by the
 * database's part. Formula books that carry linked part numbers are resolved to installed paint
 * databases, and base and can-size queries then recurse into each linked database and concatenate
 * the results, with the linker translating product line names on the way. Designator searches walk
 * every product line and can size of a paint database, filter them, and create designators for the
 * matching colors, checking a BackgroundWorker for cancellation between product lines. Many
 * methods log any failure and rethrow it wrapped in an ApplicationException.
 */
using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.ComponentModel;
using log4net;
using PriviDor.Dao;
using SoldaTix;
using SoldaTix.CanSizes;
using SoldaTix.Formulation;
using SoldaTix.BaseBarcode;
using SoldaTix.Linking;
using SoldaTix.Paint;
using SoldaTix.Utility;

namespace WombatDao
{
    /// <summary>
    /// Every instance field is readonly and assigned only in the constructor, so one instance can
    /// answer any number of calls without carrying state from one query to the next; the only
    /// assignable members are the two static factory delegates at the end of the class.
    /// </summary>
    public class WombatDao : IWombatDao
    {
        /// <summary>
        /// Serves fandeck color collections and is also handed to the formula book and paint line
        /// DAOs during designator searches.
        /// </summary>
        private readonly IFandeckDao _fandeckDao;
        private readonly IFormulaBookDao _formulaBookDao;
        private readonly IPaintDatabaseDao _paintDatabaseDao;
        /// <summary>
        /// This field and _paintDatabase903 are alternatives to _paintDatabaseDao; they are read
        /// only inside PaintDatabaseDaoForDatabase, which chooses among the three by the database's
        /// part.
        /// </summary>
        private readonly IPaintDatabaseDao _paintDatabase803;
        private readonly IPaintDatabaseDao _paintDatabase903;
        private readonly IPaintLineDao _paintLineDao;
        /// <summary>
        /// Supplies the cross-database mappings: product line names between a formula book and its
        /// linked paint databases, and which fandecks belong to a formula book.
        /// </summary>
        private readonly ILinker _linker;
        /// <summary>
        /// Turns linked part numbers into installed paint databases in FindPaintDatabaseForID;
        /// GetColorsItemsForColorCollection does not use it and asks _daoFactory for a fresh
        /// installed-databases DAO instead.
        /// </summary>
        private readonly IInstalledDatabasesDao _installedDatabasesDao;
        /// <summary>
        /// Each entry is expected to hold a database part and a bar code separated by a newline; it
        /// may be null, in which case no bar code is ever selected.
        /// </summary>
        private readonly StringCollection _selectedBarCodes;
        /// <summary>
        /// Used only in GetColorsItemsForColorCollection, to create the installed-databases and
        /// fandeck DAOs for that one call.
        /// </summary>
        private readonly IDaoFactory _daoFactory;
        /// <summary>
        /// Filled once in the constructor; GetAvailableIlluminants hands out this same list
        /// instance on every call.
        /// </summary>
        private readonly List<EMatchriteIlluminant> _availableIlluminants;

        /// <summary>
        /// One logger shared by all instances; used by LogAndCreateApplicationException and by the
        /// selections overload of GetColorantFileFor.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(WombatDao));

        /// <summary>
        /// Arguments are stored without null checks, so a missing DAO only surfaces when a method
        /// that dispatches to it runs.
        /// </summary>
        public WombatDao(IFandeckDao fandeckDao, IFormulaBookDao formulaBookDao, IPaintDatabaseDao paintDatabaseDao, 
            IPaintDatabaseDao paintDatabase803, IPaintDatabaseDao paintDatabase903, ILinker linker, IInstalledDatabasesDao installedDatabasesDao, IPaintLineDao paintLineDao, StringCollection selectedBarCodes, IDaoFactory daoFactory)
        {
            _fandeckDao = fandeckDao;
            _formulaBookDao = formulaBookDao;
            _paintDatabaseDao = paintDatabaseDao;
            _paintDatabase803 = paintDatabase803;
            _paintDatabase903 = paintDatabase903;
            _linker = linker;
            _installedDatabasesDao = installedDatabasesDao;
            _paintLineDao = paintLineDao;
            _selectedBarCodes = selectedBarCodes;
            _daoFactory = daoFactory;
            // The illuminant set is fixed at three entries, D65, D50 and TL84, and no method adds
            // to or removes from it.
            _availableIlluminants = new List<EMatchriteIlluminant>
            {EMatchriteIlluminant.D65, EMatchriteIlluminant.D50, EMatchriteIlluminant.TL84};
        }

        /// <summary>
        /// Returns the product line names for any of the three catalogue types; paint lines reuse
        /// the formula-book-style method on the paint line DAO.
        /// </summary>
        public IList<string> GetListofProductsFor(IDatabase database)
        {
            try
            {
                // The unsupported-type exception from the default case is thrown inside the try,
                // so it is caught below and reaches the caller wrapped in a second
                // ApplicationException, with the first one as its inner exception.
                switch (database.Type)
                {
                    case EDatabaseType.FormulaBook:
                        return _formulaBookDao.GetProductLinesForFormulaBook(database).GetAllProductNames();
                    case EDatabaseType.PaintDatabase:
                        return PaintDatabaseDaoForDatabase(database).GetProductLinesFor(database).GetAllProductNames();
                    case EDatabaseType.PaintLine:
                        return _paintLineDao.GetProductLinesForFormulaBook(database).GetAllProductNames();
                    default:
                        throw new ApplicationException("IDatabase type " + database.Type + " does not support product lines");
                }
            }
            catch (Exception exc)
            {
                // The format puts the database part in slot {0} and the original message in slot
                // {1}, so the wrapped message keeps both details.
                throw LogAndCreateApplicationException(string.Format("There was an Error [{1}] retrieving list of Products for Database Part[{0}]", database.Part, exc.Message), exc);
            }
        }

        /// <summary>
        /// Chooses the paint DAO by part: a database whose part matches "803" gets
        /// _paintDatabase803, one matching "903" gets _paintDatabase903, and every other one gets
        /// the default DAO. It checks only the part, not the type, so it also returns a DAO when
        /// asked about a non-paint database.
        /// </summary>
        public IPaintDatabaseDao PaintDatabaseDaoForDatabase(IDatabase database)
        {
            // The "803" test runs first, so a database that matched both part strings would be
            // served by the 803 DAO.
            if (database.IsDatabaseTypeOfPart("803"))
            {
                return _paintDatabase803;
            }
            if (database.IsDatabaseTypeOfPart("903"))
            {
                return _paintDatabase903;
            }
            return _paintDatabaseDao;
        }
        
        /// <summary>
        /// Looks up this database's preferred bar code in _selectedBarCodes by comparing the text
        /// before the first newline of each entry with database.Part; the first matching entry
        /// wins.
        /// </summary>
        private string GetSelectedBarCodeForDatabase(IDatabase database)
        {
            if (_selectedBarCodes != null)
            {
                foreach (var line in _selectedBarCodes)
                {
                    if (!String.IsNullOrEmpty(line))
                    {
                        // An entry such as "P1\nB7" splits into ["P1", "B7"]; for a database whose
                        // Part is "P1", "B7" is returned.
                        var lineParts = line.Split('\n');
                        if (lineParts[0].Equals(database.Part))
                        {
                            return lineParts[1];
                        }
                    }
                }
            }
            // Reached when the collection is null, empty, or holds no entry for this part; the
            // empty string is passed on to the reader factories unchanged.
            return "";
        }

        /// <summary>
        /// Builds a bar code reader from the DAO that matches the database type, handing it the bar
        /// code chosen for this part.
        /// </summary>
        public IBaseBarcodeReader GetBaseBarcodeReader(IDatabase database)
        {
            // The bar code lookup runs before the type switch, so an unsupported database type
            // still scans _selectedBarCodes before throwing.
            string selectedBarCode = GetSelectedBarCodeForDatabase(database);
            switch (database.Type)
            {
                case EDatabaseType.FormulaBook:
                    return _formulaBookDao.GetBaseBarcodeReader(database, selectedBarCode);
                case EDatabaseType.PaintLine:
                    return _paintLineDao.GetBaseBarcodeReader(database, selectedBarCode);
                case EDatabaseType.PaintDatabase:
                    return PaintDatabaseDaoForDatabase(database).GetBaseBarcodeReader(database, selectedBarCode);
                default:
                    throw new ApplicationException("IDatabase type " + database.Type + " does not support base bar codes");
            }
        }

        /// <summary>
        /// Maps a list of selections to a product name through the DAO for the database's type;
        /// unlike GetListofProductsFor, errors from the DAO propagate unwrapped.
        /// </summary>
        public string GetProductNameForSelections(IDatabase database, IList<string> selections)
        {
            switch (database.Type)
            {
                case EDatabaseType.FormulaBook:
                    return _formulaBookDao.GetProductNameForSelections(database, selections);
                case EDatabaseType.PaintLine:
                    return _paintLineDao.GetProductNameForSelections(database, selections);
                case EDatabaseType.PaintDatabase:
                    return PaintDatabaseDaoForDatabase(database).GetProductNameForSelections(database, selections);
                default:
                    throw new ApplicationException("IDatabase type " + database.Type + " does not support Product Names");
            }
        }
        
        /// <summary>
        /// Converse of GetProductNameForSelections: turns a product name back into its selection
        /// list, routed the same way.
        /// </summary>
        public IList<string> GetSelectionsForProductName(IDatabase database, string productName)
        {
            switch (database.Type)
            {
                case EDatabaseType.FormulaBook:
                    return _formulaBookDao.GetSelectionsForProductName(database, productName);
                case EDatabaseType.PaintLine:
                    return _paintLineDao.GetSelectionsForProductName(database, productName);
                case EDatabaseType.PaintDatabase:
                    return PaintDatabaseDaoForDatabase(database).GetSelectionsForProductName(database, productName);
                default:
                    throw new ApplicationException("IDatabase type " + database.Type + " does not support Product Names");
            }
        }

        /// <summary>
        /// Returns every can size of a database; errors, including an unsupported type, are logged
        /// and rethrown wrapped with the database part.
        /// </summary>
        public IList<ICanSize> GetCanSizesFor(IDatabase database)
        {
            try
            {
                switch (database.Type)
                {
                    case EDatabaseType.FormulaBook:
                        return _formulaBookDao.GetCanSizesForFormulaBook(database);
                    case EDatabaseType.PaintLine:
                        return _paintLineDao.GetCanSizesForFormulaBook(database);
                    case EDatabaseType.PaintDatabase:
                        return PaintDatabaseDaoForDatabase(database).GetCanSizesFor(database);
                    default:
                        throw new ApplicationException("IDatabase type " + database.Type + " does not support can sizes");
                }
            }
            catch (Exception exc)
            {
                throw LogAndCreateApplicationException(
                    string.Format("Error [{1}] while retrieving CanSizes for Database Part [{0}]", database.Part, exc.Message), exc);
            }
        }

        /// <summary>
        /// Differs from GetCanSizesFor(IDatabase) only in the paint-database branch, which calls
        /// GetUnsortedCanSizesFor on the paint DAO, and in having no error wrapping.
        /// </summary>
        public IList<ICanSize> GetUnsortedCanSizesFor(IDatabase database)
        {
            switch (database.Type)
            {
                case EDatabaseType.FormulaBook:
                    return _formulaBookDao.GetCanSizesForFormulaBook(database);
                case EDatabaseType.PaintLine:
                    return _paintLineDao.GetCanSizesForFormulaBook(database);
                case EDatabaseType.PaintDatabase:
                    return PaintDatabaseDaoForDatabase(database).GetUnsortedCanSizesFor(database);
                default:
                    throw new ApplicationException("IDatabase type " + database.Type + " does not support can sizes");
            }
        }

        /// <summary>
        /// Can sizes for one product; only the formula book branch falls back to linked paint
        /// databases when the book itself has none for the product.
        /// </summary>
        public IList<ICanSize> GetCanSizesFor(IDatabase database, string productName)
        {
            switch (database.Type)
            {
                case EDatabaseType.FormulaBook:
                    return GetCanSizesForFormulaBook(database, productName);
                case EDatabaseType.PaintLine:
                    return _paintLineDao.GetCanSizesForFormulaBook(database, productName);
                case EDatabaseType.PaintDatabase:
                    return PaintDatabaseDaoForDatabase(database).GetCanSizesFor(database, productName);
                default:
                    throw new ApplicationException("IDatabase type " + database.Type + " does not support can sizes");
            }
        }

        /// <summary>
        /// A formula book answer with at least one can size is returned as is; only an empty list
        /// triggers the linked-database search.
        /// </summary>
        private IList<ICanSize> GetCanSizesForFormulaBook(IDatabase database, string productName)
        {
            IList<ICanSize> canSizesForFormulaBook = _formulaBookDao.GetCanSizesForFormulaBook(database, productName);
            if (canSizesForFormulaBook.Count != 0) return canSizesForFormulaBook;

            return GetCanSizesForLinkedProduct(database, productName);
        }

        /// <summary>
        /// Collects can sizes for productName from every installed paint database linked to a
        /// formula book and concatenates them in link order; duplicates across databases are kept.
        /// </summary>
        private IList<ICanSize> GetCanSizesForLinkedProduct(IDatabase database, string productName)
        {
            var canSizes = new List<ICanSize>();
            // Guard for the one case this helper handles, the formula-book fallback in
            // GetCanSizesForFormulaBook.
            if (database.Type != EDatabaseType.FormulaBook)
            {
                throw new ApplicationException("Only Formula Book databases should use this method");
            }
            // A formula book without links yields an empty list rather than an exception.
            if (!database.HasLinkedDatabases)
            {
                return canSizes;
            }
            // The Select is lazy; each part number is resolved against the installed databases
            // only as the loop below reaches it.
            var linkedPaintDatabases = database.LinkedDatabasePartNumbers
                                               .Select(FindPaintDatabaseForID);
            foreach (var paintDatabase in linkedPaintDatabases)
            {
                // Linked part numbers with no installed paint database come back as null and are
                // skipped.
                if (paintDatabase != null)
                {
                    // Re-enters the public GetCanSizesFor(IDatabase, string), which dispatches
                    // again on the linked database's own type.
                    canSizes.AddRange(GetCanSizesFor(paintDatabase, productName));
                }
            }
            return canSizes;
        }

        /// <summary>
        /// Maps a linked part number to the installed paint database for it, or null when none is
        /// installed; all linked-database helpers rely on this null to skip missing links.
        /// </summary>
        private IDatabase FindPaintDatabaseForID(string partNumber)
        {
            if (_installedDatabasesDao.HasPaintDatabaseForPartNumber(partNumber))
            {
                return _installedDatabasesDao.GetPaintDatabaseForPartNumber(partNumber);
            }
            return null;
        }

        /// <summary>
        /// Selection-based can size lookup; a null database gives an empty list instead of an
        /// exception.
        /// </summary>
        public IList<ICanSize> GetCanSizesFor(IDatabase database, IList<string> selections)
        {
            if (database == null)
            {
                return new List<ICanSize>();
            }
            switch (database.Type)
            {
                case EDatabaseType.FormulaBook:
                    // Formula books and paint lines ignore the selections and return all their can
                    // sizes; only paint databases narrow the result by them.
                    return _formulaBookDao.GetCanSizesForFormulaBook(database);
                case EDatabaseType.PaintLine:
                    return _paintLineDao.GetCanSizesForFormulaBook(database);
                case EDatabaseType.PaintDatabase:
                    return PaintDatabaseDaoForDatabase(database).GetCanSizesFor(database, selections);
                default:
                    throw new ApplicationException("IDatabase type " + database.Type + " does not support can sizes");
            }
        }

        /// <summary>
        /// Returns the same three-entry list created in the constructor.
        /// </summary>
        public IList<EMatchriteIlluminant> GetAvailableIlluminants()
        {
            return _availableIlluminants;
        }

        /// <summary>
        /// Bases for a whole database; a null database yields an empty list and other failures are
        /// logged and wrapped with the database part.
        /// </summary>
        public List<IBase> GetBasesForDatabase(IDatabase database)
        {
            if (database == null)
            {
                return new List<IBase>();
            }
            try
            {
                // The paint-database test comes first, so linked part numbers are consulted only
                // for formula books.
                if (database.Type == EDatabaseType.PaintDatabase)
                {
                    return PaintDatabaseDaoForDatabase(database).GetBasesForDatabase(database);
                }
                // A formula book with links returns only the bases of its linked paint databases;
                // its own bases from _formulaBookDao are not included in that case.
                if (database.Type == EDatabaseType.FormulaBook && database.HasLinkedDatabases)
                {
                    return GetBasesForLinkedDatabases(database.LinkedDatabasePartNumbers);
                }
                if (database.Type == EDatabaseType.FormulaBook)
                {
                    return _formulaBookDao.GetBasesForDatabase(database);
                }
                if (database.Type == EDatabaseType.PaintLine)
                {
                    return _paintLineDao.GetBasesForDatabase(database);
                }
                // Any other type, such as a fandeck, yields an empty list here rather than an
                // exception.
                return new List<IBase>();
            }
            catch (Exception exc)
            {
                throw LogAndCreateApplicationException(
                    string.Format("Error [{1}] while retrieving Bases for Database Part [{0}]", database.Part, exc.Message), exc);
            }
        }

        /// <summary>
        /// Same as GetBasesForDatabase(IDatabase) without the linked-database branch, so a formula
        /// book always answers with its own bases.
        /// </summary>
        public List<IBase> GetBasesForDatabaseUnlinked(IDatabase database)
        {
            if (database == null)
            {
                return new List<IBase>();
            }
            try
            {
                if (database.Type == EDatabaseType.PaintDatabase)
                {
                    return PaintDatabaseDaoForDatabase(database).GetBasesForDatabase(database);
                }
                if (database.Type == EDatabaseType.FormulaBook)
                {
                    return _formulaBookDao.GetBasesForDatabase(database);
                }
                if (database.Type == EDatabaseType.PaintLine)
                {
                    return _paintLineDao.GetBasesForDatabase(database);
                }
                return new List<IBase>();
            }
            catch (Exception exc)
            {
                throw LogAndCreateApplicationException(
                    string.Format("Error [{1}] while retrieving Bases for Database Part [{0}]", database.Part, exc.Message), exc);
            }
        }
        
        /// <summary>
        /// Concatenates the bases of every installed linked paint database in part-number order; a
        /// missing database is dropped by the Where filter.
        /// </summary>
        private List<IBase> GetBasesForLinkedDatabases(IEnumerable<string> linkedPartNumbers)
        {
            var paintDatabases = new List<IBase>();
            foreach (var database in linkedPartNumbers
                                        .Select(FindPaintDatabaseForID)
                                        .Where(linkedPaintDatabase => linkedPaintDatabase != null))
            {
                if (database != null)
                {
                    // Calls the public GetBasesForDatabase, which has its own try/catch, so a
                    // failure in a linked database is wrapped once with the linked part and again
                    // by the outer call with the formula book's part.
                    paintDatabases.AddRange(GetBasesForDatabase(database));
                }
            }
            return paintDatabases;
        }

        /// <summary>
        /// Bases for a database narrowed by can size; only paint databases and linked formula books
        /// use canSize, while unlinked formula books and paint lines return all their bases.
        /// Nothing here is wrapped or null-checked.
        /// </summary>
        public List<IBase> GetBasesForDatabaseAndCanSize(IDatabase database, ICanSize canSize)
        {
            if (database.Type == EDatabaseType.PaintDatabase)
            {
                return PaintDatabaseDaoForDatabase(database).GetBasesForDatabaseAndCanSize(database, canSize);
            }
            // Linked formula books answer from their paint databases, each filtered by the same
            // can size.
            if (database.Type == EDatabaseType.FormulaBook && database.HasLinkedDatabases)
            {
                return GetBasesForLinkedDatabases(database.LinkedDatabasePartNumbers, canSize);
            }
            if (database.Type == EDatabaseType.FormulaBook)
            {
                // The can size is not passed on here, so an unlinked formula book returns every
                // base it has.
                return _formulaBookDao.GetBasesForDatabase(database);
            }
            if (database.Type == EDatabaseType.PaintLine)
            {
                return _paintLineDao.GetBasesForDatabase(database);
            }
            return new List<IBase>();
        }
        
        /// <summary>
        /// Can-size variant that never follows links: a formula book answers with its own bases
        /// even when it has linked databases.
        /// </summary>
        public List<IBase> GetBasesForDatabaseAndCanSizeUnlinked(IDatabase database, ICanSize canSize)
        {
            if (database.Type == EDatabaseType.PaintDatabase)
            {
                return PaintDatabaseDaoForDatabase(database).GetBasesForDatabaseAndCanSize(database, canSize);  
            }
            if (database.Type == EDatabaseType.FormulaBook)
            {
                return _formulaBookDao.GetBasesForDatabase(database);
            }
            if (database.Type == EDatabaseType.PaintLine)
            {
                return _paintLineDao.GetBasesForDatabase(database);
            }
            return new List<IBase>();
        }

        /// <summary>
        /// Same walk as the other GetBasesForLinkedDatabases, but each linked database is queried
        /// through GetBasesForDatabaseAndCanSize with the given can size.
        /// </summary>
        private List<IBase> GetBasesForLinkedDatabases(IEnumerable<string> linkedPartNumbers, ICanSize canSize)
        {
            var paintDatabases = new List<IBase>();
            foreach (var database in linkedPartNumbers
                                        .Select(FindPaintDatabaseForID)
                                        .Where(linkedPaintDatabase => linkedPaintDatabase != null))
            {
                // Nulls are removed by the Where above, so no further check is needed before this
                // call.
                paintDatabases.AddRange(GetBasesForDatabaseAndCanSize(database, canSize));
            }
            return paintDatabases;
        }

        /// <summary>
        /// Bases for one product line; for a linked formula book the name is translated per linked
        /// database before querying it.
        /// </summary>
        public List<IBase> GetBasesForDatabaseAndProductLine(IDatabase database, string productName)
        {
            if (database.Type == EDatabaseType.PaintDatabase)
            {
                return PaintDatabaseDaoForDatabase(database).GetBasesForDatabaseAndProductLine(database, productName);
            }
            if (database.Type == EDatabaseType.FormulaBook && database.HasLinkedDatabases)
            {
                // Passes the formula book itself as the source so the linker can map its product
                // name onto each linked database.
                return GetBasesForDatabaseAndProductLine(database, database.LinkedDatabasePartNumbers, productName);
            }
            if (database.Type == EDatabaseType.FormulaBook)
            {
                // Unlinked formula books and paint lines take the product name directly, with no
                // translation.
                return _formulaBookDao.GetBasesForDatabase(database, productName);
            }
            if (database.Type == EDatabaseType.PaintLine)
            {
                return _paintLineDao.GetBasesForDatabase(database, productName);
            }
            return new List<IBase>();
        }

        /// <summary>
        /// For each installed linked paint database, asks the linker for that database's name of
        /// productName and queries bases under it, keeping the original name when the linker
        /// returns nothing.
        /// </summary>
        private List<IBase> GetBasesForDatabaseAndProductLine(IDatabase sourceEFBDatabase, IEnumerable<string> linkedPartNumbers, string productName)
        {
            var paintDatabases = new List<IBase>();
            var databases = linkedPartNumbers.Select(FindPaintDatabaseForID);
            foreach (var database in databases)
            {
                if (database != null)
                {
                    // The mapping depends on both the source formula book and the target paint
                    // database, so the same product name can translate differently for each link.
                    string linkedProductName = _linker.GetLinkedProductLineName(sourceEFBDatabase, database, productName);
                    // For example, if the book's product "A" is known as "B" in the linked
                    // database, bases for "B" are fetched; if the linker returns an empty name,
                    // bases for "A" are fetched instead. The recursive call dispatches on the
                    // linked database's type.
                    paintDatabases.AddRange(StringUtils.IsEmpty(linkedProductName)
                                                ? GetBasesForDatabaseAndProductLine(database, productName)
                                                : GetBasesForDatabaseAndProductLine(database, linkedProductName));
                }
            }
            return paintDatabases;
        }

        /// <summary>
        /// Bases narrowed by both product line and can size; only paint databases and linked
        /// formula books apply the can size, while unlinked formula books and paint lines filter by
        /// product line alone.
        /// </summary>
        public List<IBase> GetBasesForDatabase(IDatabase database, string productLine, ICanSize canSize)
        {
            if (database.Type == EDatabaseType.PaintDatabase)
            {
                return PaintDatabaseDaoForDatabase(database).GetBasesFor(database, productLine, canSize);
            }
            if (database.Type == EDatabaseType.FormulaBook && database.HasLinkedDatabases)
            {
                // Goes to the private overload that translates productLine through the linker for
                // each linked database.
                return GetBasesForDatabase(database, database.LinkedDatabasePartNumbers, productLine, canSize);
            }
            if (database.Type == EDatabaseType.FormulaBook)
            {
                // canSize is not passed here, so formula books without links filter by product
                // line only.
                return _formulaBookDao.GetBasesForDatabase(database, productLine);
            }
            if (database.Type == EDatabaseType.PaintLine)
            {
                return _paintLineDao.GetBasesForDatabase(database, productLine);
            }
            return new List<IBase>();
        }

        /// <summary>
        /// Selection-based base lookup, supported only for paint databases; any other type throws
        /// NotSupportedException rather than returning an empty list.
        /// </summary>
        public List<IBase> GetBasesForColorMatchingDatabase(IDatabase database, IList<string> selections, ICanSize canSize)
        {
            if (database.Type == EDatabaseType.PaintDatabase)
            {
                return PaintDatabaseDaoForDatabase(database).GetBasesFor(database, selections, canSize);
            }
            throw new NotSupportedException("the function GetBasesForDatabase(IDatabase database, IList<string> selections, ICanSize canSize) is only supported by ColorMatching DBs");
        }

        /// <summary>
        /// Product-line variant that never follows links, so the name is used exactly as given for
        /// every type.
        /// </summary>
        public List<IBase> GetBasesForDatabaseAndUnlinkedProductLine(IDatabase database, string unlinkedProductLine)
        {
            if (database.Type == EDatabaseType.PaintDatabase)
            {
                return PaintDatabaseDaoForDatabase(database).GetBasesForDatabaseAndProductLine(database, unlinkedProductLine);
            }
            if (database.Type == EDatabaseType.FormulaBook)
            {
                return _formulaBookDao.GetBasesForDatabase(database, unlinkedProductLine);
            }
            if (database.Type == EDatabaseType.PaintLine)
            {
                return _paintLineDao.GetBasesForDatabase(database, unlinkedProductLine);
            }
            return new List<IBase>();
        }
        
        /// <summary>
        /// Product line and can size variant that never follows links; for formula books and paint
        /// lines the can size is not applied.
        /// </summary>
        public List<IBase> GetBasesForDatabaseUnlinked(IDatabase database, string unlinkedProductLine, ICanSize canSize)
        {
            if (database.Type == EDatabaseType.PaintDatabase)
            {
                return PaintDatabaseDaoForDatabase(database).GetBasesFor(database, unlinkedProductLine, canSize);
            }
            if (database.Type == EDatabaseType.FormulaBook)
            {
                return _formulaBookDao.GetBasesForDatabase(database, unlinkedProductLine);
            }
            if (database.Type == EDatabaseType.PaintLine)
            {
                return _paintLineDao.GetBasesForDatabase(database, unlinkedProductLine);
            }
            return new List<IBase>();
        }

        /// <summary>
        /// Walks the installed linked paint databases, translating productName through the linker
        /// for each one and collecting their bases for that line and can size.
        /// </summary>
        private List<IBase> GetBasesForDatabase(IDatabase sourceEFBDatabase, IEnumerable<string> linkedPartNumbers, string productName, ICanSize canSize)
        {
            var paintDatabases = new List<IBase>();
            var databases = linkedPartNumbers.Select(FindPaintDatabaseForID);
            foreach (var database in databases)
            {
                if (database != null)
                {
                    // An empty linker result means no mapping, and the untranslated name is used
                    // on the next line.
                    string linkedProductName = _linker.GetLinkedProductLineName(sourceEFBDatabase, database, productName);
                    paintDatabases.AddRange(StringUtils.IsEmpty(linkedProductName)
                                                ? GetBasesForDatabase(database, productName, canSize)
                                                : GetBasesForDatabase(database, linkedProductName, canSize));
                }
            }
            return paintDatabases;
        }

        /// <summary>
        /// Lists color items: a formula book returns its own items plus those of its linked
        /// fandecks, while a fandeck or paint line returns one named collection or, when
        /// colorCollection is empty, all collections concatenated.
        /// </summary>
        public IList<IColorItem> GetColorsItemsForColorCollection(IDatabase colorCollectionDatabase, string colorCollection = null)
        {
            if (colorCollectionDatabase.Type == EDatabaseType.FormulaBook)
            {
                // The list returned by the formula book DAO is the one extended below and
                // returned, so fandeck items are appended after the book's own items.
                var colorItems = _formulaBookDao.GetColorsItemsForFormulaBook(colorCollectionDatabase);
                // Linked fandecks are found among all installed fandecks listed by a freshly
                // created installed-databases DAO, not by the injected _installedDatabasesDao.
                List<IDatabase> fandecksLinkedToFormulaBook = _linker
                    .GetFandecksLinkedToFormulaBook(_daoFactory.CreateInstalledDatabasesDao().GetFandeckDatabases(), colorCollectionDatabase);
                IFandeckDao fandeckDao = _daoFactory.CreateFandeckDao();
                foreach (var fandeckDatabase in fandecksLinkedToFormulaBook)
                {
                    // Each linked fandeck is read under a collection named after the fandeck
                    // database itself.
                    foreach (var colorItem in fandeckDao.GetColorItemsForFandeckBook(fandeckDatabase, fandeckDatabase.Name))
                    {
                        // Colors the linker reports as already linked into the book's color
                        // collection are skipped, so they are not listed a second time next to the
                        // book's own entry.
                        if (!_linker.IsColorLinkedInLinkedColorCollection(colorCollectionDatabase, colorItem, fandecksLinkedToFormulaBook))
                        {
                            colorItems.Add(colorItem);
                        }
                    }
                }
                return colorItems;
            }
            if (colorCollectionDatabase.Type == EDatabaseType.Fandeck)
            {
                // A null or empty collection name means every collection of the fandeck, gathered
                // in the order the DAO lists them.
                if (StringUtils.IsEmpty(colorCollection))
                {
                    var items = new List<IColorItem>();
                    foreach (var collection in _fandeckDao.GetColorCollectionsForFandeck(colorCollectionDatabase))
                    {
                        items.AddRange(_fandeckDao.GetColorItemsForFandeckBook(colorCollectionDatabase, collection));
                    }
                    return items;
                }
                // With a name given, only that collection is returned, straight from the DAO.
                return _fandeckDao.GetColorItemsForFandeckBook(colorCollectionDatabase, colorCollection);
            }
            if (colorCollectionDatabase.Type == EDatabaseType.PaintLine)
            {
                // Same all-collections rule as the fandeck branch, using the paint line DAO's
                // collection list.
                if (StringUtils.IsEmpty(colorCollection))
                {
                    var items = new List<IColorItem>();
                    foreach (var collection in _paintLineDao.GetColorCollectionsForPaintLine(colorCollectionDatabase))
                    {
                        items.AddRange(_paintLineDao.GetColorItemsForColorCollection(colorCollectionDatabase,
                                                                                     collection));
                    }
                    return items;
                }
                return _paintLineDao.GetColorItemsForColorCollection(colorCollectionDatabase, colorCollection);
            }
            // Formula books, fandecks and paint lines are the only supported types; a paint
            // database lands here.
            throw new ApplicationException("IDatabase type " + colorCollectionDatabase.Type +
                                           " cannot be used for searching color items");
        }

        /// <summary>
        /// Delegates to the paint line DAO with the collection database's part, the collection name
        /// and both text filters, passing _fandeckDao and the sender along.
        /// </summary>
        public IList<FormulaDesignator> LookupFormulaDesignatorsForPaintLine(IDatabase colorCollectionDatabase,
                                                                             string colorCollectionName,
                                                                             IDatabase paintDatabase,
                                                                             String colorCollectionSearchFilter,
                                                                             String productLineSearchFilter, ICanSize canSizeSearchFilter,
                                                                             IBase baseSearchFilter,
                                                                             object sender)
        {
            // Only the part of colorCollectionDatabase is passed, not the database object.
            return _paintLineDao.GetFormulaDesignatorsForPaintLine(colorCollectionDatabase.Part, colorCollectionName, colorCollectionSearchFilter, productLineSearchFilter, _fandeckDao, sender);
        }

        /// <summary>
        /// Runs the fandeck-style designator search on a paint line, so it uses the same product
        /// line, can size and base filtering as real fandecks.
        /// </summary>
        public IList<FormulaDesignator> LookupFormulaDesignatorsForPaintLineAsFandeck(IDatabase colorCollectionDatabase, 
             string colorCollectionName, IDatabase paintDatabase, String colorCollectionSearchFilter, 
            String productLineSearchFilter, ICanSize canSizeSearchFilter, IBase baseSearchFilter, object sender)
        {
            // _paintLineDao is passed in the IFandeckDao slot, so the color items for the search
            // are read from the paint line rather than a fandeck.
            return GetFormulaDesignatorsForFandeck(colorCollectionDatabase, colorCollectionSearchFilter, productLineSearchFilter, canSizeSearchFilter, 
                paintDatabase, baseSearchFilter, _paintLineDao, colorCollectionName, sender);
        }

        /// <summary>
        /// Direct pass-through to the paint line DAO.
        /// </summary>
        public bool PaintLineSupportsFormulation(IDatabase paintLine)
        {
            return _paintLineDao.SupportsFormulation(paintLine);
        }

        /// <summary>
        /// Treats a formula book as the union of its linked fandecks: for each fandeck found among
        /// allFandecks, and each of its color collections, runs the fandeck designator search
        /// against the same paint database and concatenates the results.
        /// </summary>
        public IEnumerable<FormulaDesignator> LookupFormulaDesignatorsForFormulaBookAsFandeck(IDatabase database, IDatabase paintDatabase,
            String searchFilter, String productLineSearchFilter, ICanSize canSizeSearchFilter, IBase baseSearchFilter, object sender, IList<IDatabase> allFandecks)
        {
            // allFandecks is supplied by the caller, unlike GetColorsItemsForColorCollection,
            // which looks up installed fandecks itself.
            List<IDatabase> fandecksLinkedToFormulaBook = _linker.GetFandecksLinkedToFormulaBook(allFandecks, database);
            var designators = new List<FormulaDesignator>();
            foreach (var fandeckDatabase in fandecksLinkedToFormulaBook)
            {
                // Goes through GetColorCollectionsForFandeck, so a failure listing one fandeck's
                // collections is logged and wrapped, ending the whole search.
                foreach (var collectionName in GetColorCollectionsForFandeck(fandeckDatabase))
                {
                    designators.AddRange(GetFormulaDesignatorsForFandeck(fandeckDatabase, searchFilter, productLineSearchFilter, canSizeSearchFilter, 
                        paintDatabase, baseSearchFilter, _fandeckDao, collectionName, sender));
                }
            }
            return designators;
        }

        /// <summary>
        /// Expert-search entry point: formula books are searched by their own DAO, fandecks by the
        /// shared fandeck search against paintDatabase, and other types throw.
        /// </summary>
        public IList<FormulaDesignator> LookupFormulaDesignatorsFor(IDatabase colorCollectionDatabase,
                                                                    IDatabase paintDatabase,
                                                                    String colorCollectionSearchFilter,
                                                                    String productLineSearchFilter,
                                                                    ICanSize canSizeSearchFilter,
                                                                    IBase baseSearchFilter, string collectionName, object sender)
        {
            switch (colorCollectionDatabase.Type)
            {
                case EDatabaseType.FormulaBook:
                    // The formula book branch uses only the part, the two text filters, the
                    // fandeck DAO and the sender; the paint database, can size, base and
                    // collection name are not passed.
                    return _formulaBookDao.GetFormulaDesignatorsForFormulaBook(colorCollectionDatabase.Part,
                                                                               colorCollectionSearchFilter, productLineSearchFilter, _fandeckDao, sender);
                case EDatabaseType.Fandeck:
                    // Fandeck designators are built against paintDatabase's product lines and can
                    // sizes, filtered by the given can size and base.
                    return GetFormulaDesignatorsForFandeck(colorCollectionDatabase, colorCollectionSearchFilter,
                     productLineSearchFilter, canSizeSearchFilter, paintDatabase, baseSearchFilter, _fandeckDao, collectionName, sender);
                default:
                    throw new ApplicationException("IDatabase type " + colorCollectionDatabase.Type +
                        " cannot be used as a ColorCollection for Expert searches");
            }
        }

        /// <summary>
        /// Custom-color search against a paint database: yields one designator per product line and
        /// can size that passes the filters, labeled with the linked formula book's product line
        /// name when one exists. It returns what it has gathered so far if the worker is cancelled.
        /// </summary>
        public IList<FormulaDesignator> GetCustomColorFormulaDesignatorsFor(string colorName, string colorNumber,  Color colorColor, 
            IDatabase paintDatabase, string productLineSearchFilter, ICanSize canSizeSearchFilter, IBase baseSearchFilter, 
            IDatabase linkedFormulaBookDatabase, BackgroundWorker worker)
        {
            // Only paint databases are accepted here, and the exception text comes from resources.
            if (paintDatabase.Type != EDatabaseType.PaintDatabase)
            {
                throw new ApplicationException(Properties.Strings.OnlyPaintDatabasesMeasuredColorSearches);
            }
            var designators = new List<FormulaDesignator>();
            // Lowercasing once lets DoesProductLineMatch compare each product line
            // case-insensitively; the parameter must be non-null because ToLower is called on it.
            productLineSearchFilter = productLineSearchFilter.ToLower();
            foreach (var productLine in PaintDatabaseDaoForDatabase(paintDatabase).GetProductLinesFor(paintDatabase).GetAllProductNames())
            {
                // Cancellation is checked once per product line, so a cancel takes effect only
                // after the current product line's can sizes are done.
                if (worker.CancellationPending)
                {
                    return designators;
                }
                // An empty filter accepts every product line.
                if (DoesProductLineMatch(productLine, productLineSearchFilter))
                {
                    // The paint DAO is chosen again for each product line; the choice depends only
                    // on the database, so it is the same DAO each time.
                    foreach (var canSize in PaintDatabaseDaoForDatabase(paintDatabase).GetCanSizesFor(paintDatabase, productLine))
                    {
                        // The base filter costs an extra base query per can size, and it runs only
                        // after the cheaper can-size test passes.
                        if (DoesCanSizeMatch(canSize, canSizeSearchFilter) && IsValidForBase(baseSearchFilter, paintDatabase, productLine, canSize))
                        {
                            // The designator keeps the paint database's product line for lookups
                            // and shows the formula book's name for it when the linker knows one.
                            string displayedProductLine = GetDisplayedProductLine(linkedFormulaBookDatabase, paintDatabase, productLine);
                            designators.Add(CreateCustomColorPaintDatabaseFormulaDesignators(colorName, colorNumber, colorColor, productLine, 
                                canSize, paintDatabase, displayedProductLine));
                        }
                    }
                }
            }
            return designators;
        }

        /// <summary>
        /// Asks the linker for the formula book's name of a paint-database product line and falls
        /// back to the paint-database name when the answer is empty.
        /// </summary>
        private string GetDisplayedProductLine(IDatabase formulaBookDatabase, IDatabase paintDatabase, string paintDatabaseProductLine)
        {
            string linkedProductLine =
                _linker.GetFormulaBookProductLineNameForPaintDatabaseProductLine(formulaBookDatabase, paintDatabase, paintDatabaseProductLine);
            if (!StringUtils.IsEmpty(linkedProductLine))
            {
                return linkedProductLine;
            }
            return paintDatabaseProductLine;
        }

        /// <summary>
        /// Same search as the overload above without a formula book, so the shown product line is
        /// always the paint database's own name; paint lines are also accepted.
        /// </summary>
        public IList<FormulaDesignator> GetCustomColorFormulaDesignatorsFor(string colorName, string colorNumber, Color colorColor, IDatabase paintDatabase, string productLineSearchFilter, ICanSize canSizeSearchFilter, IBase baseSearchFilter, BackgroundWorker worker)
        {
            // Unlike the other overload, paint lines pass this check; every lookup below still
            // goes through PaintDatabaseDaoForDatabase.
            if (paintDatabase.Type != EDatabaseType.PaintDatabase && paintDatabase.Type != EDatabaseType.PaintLine)
            {
                throw new ApplicationException(Properties.Strings.OnlyPaintDatabasesMeasuredColorSearches);
            }
            var designators = new List<FormulaDesignator>();
            productLineSearchFilter = productLineSearchFilter.ToLower();
            foreach (var productLine in PaintDatabaseDaoForDatabase(paintDatabase).GetProductLinesFor(paintDatabase).GetAllProductNames())
            {
                if (worker.CancellationPending)
                {
                    return designators;
                }
                if (DoesProductLineMatch(productLine, productLineSearchFilter))
                {
                    foreach (var canSize in PaintDatabaseDaoForDatabase(paintDatabase).GetCanSizesFor(paintDatabase, productLine))
                    {
                        if (DoesCanSizeMatch(canSize, canSizeSearchFilter) && IsValidForBase(baseSearchFilter, paintDatabase, productLine, canSize))
                        {
                            // Both product line arguments are the same here because no formula
                            // book mapping is applied.
                            designators.Add(CreateCustomColorPaintDatabaseFormulaDesignators(colorName, colorNumber, colorColor, productLine, canSize, paintDatabase, productLine));
                        }
                    }
                }
            }
            return designators;
        }

        /// <summary>
        /// Builds a custom-color designator whose color collection and paint database are both
        /// paintDatabase, typed as a paint database and carrying paintDatabase.Name in the last
        /// position.
        /// </summary>
        private FormulaDesignator CreateCustomColorPaintDatabaseFormulaDesignators(string colorName, string colorNumber, Color colorColor, string productLine, 
            ICanSize canSize, IDatabase paintDatabase, string displayedProductLine)
        {
            // Bases are resolved for each designator through GetAvailableBases, which is one base
            // query per product line and can size.
            return new FormulaDesignator(colorName, colorNumber, colorColor, paintDatabase, productLine, 
                canSize, EDatabaseType.PaintDatabase, paintDatabase, displayedProductLine, GetAvailableBases(paintDatabase, productLine, canSize), paintDatabase.Name);
        }

        /// <summary>
        /// Colorant file for one product; paint databases and paint lines are both routed through
        /// PaintDatabaseDaoForDatabase, and any other type throws without logging.
        /// </summary>
        public string GetColorantFileFor(IDatabase database, string productName)
        {
            if (database.Type == EDatabaseType.PaintDatabase || database.Type == EDatabaseType.PaintLine)
            {
                return PaintDatabaseDaoForDatabase(database).GetColorantFileFor(database, productName);
            }
            throw new ApplicationException("Cannot retrieve Color File for database type " + database.Type);
        }

        /// <summary>
        /// Selection-based variant; unlike the product-name overload it logs the failure before
        /// throwing.
        /// </summary>
        public string GetColorantFileFor(IDatabase database, List<string> selections)
        {
            if (database.Type == EDatabaseType.PaintDatabase || database.Type == EDatabaseType.PaintLine)
            {
                return PaintDatabaseDaoForDatabase(database).GetColorantFileFor(database, selections);
            }
            string exceptionMessage = "Cannot retrieve Color File for database type " + database.Type;
            Log.Error(exceptionMessage);
            throw new ApplicationException(exceptionMessage);
        }

        /// <summary>
        /// Bases listed in a colorant file; supported only for paint databases whose part matches
        /// "703", every other database throws.
        /// </summary>
        public IList<IBase> GetBasesForColorantFile(IDatabase database, string colorantFile)
        {
            if (database.Type == EDatabaseType.PaintDatabase && database.IsDatabaseTypeOfPart("703"))
            {
                return PaintDatabaseDaoForDatabase(database).GetBasesForColorantFile(database, colorantFile);
            }
            throw new ApplicationException("Cannot retrieve Bases from Colorant file for database type " + database.Type);
        }

        /// <summary>
        /// Colorants for any of the three catalogue types; failures, including an unsupported type,
        /// are logged and rethrown wrapped with the database part.
        /// </summary>
        public List<IColorant> GetColorantsForDatabase(IDatabase database)
        {
            try
            {
                switch (database.Type)
                {
                    case EDatabaseType.FormulaBook:
                        return _formulaBookDao.GetColorantsForDatabase(database);
                    case EDatabaseType.PaintDatabase:
                        return PaintDatabaseDaoForDatabase(database).GetColorantsForDatabase(database);
                    case EDatabaseType.PaintLine:
                        return _paintLineDao.GetColorantsForDatabase(database);
                    default:
                        throw new ApplicationException("IDatabase type " + database.Type + " does not support Colorants");
                }
            }
            catch (Exception exc)
            {
                throw LogAndCreateApplicationException(
                    string.Format("There was an Error [{1}] retrieving list of Products for Database Part[{0}]", database.Part, exc.Message), exc);
            }
        }

        /// <summary>
        /// Logs the message with the original exception and returns a new ApplicationException that
        /// keeps it as its inner exception; it returns rather than throws, so every caller writes
        /// "throw" before it.
        /// </summary>
        private Exception LogAndCreateApplicationException(string errorMsg, Exception originalException)
        {
            Log.Error(errorMsg, originalException);

            return new ApplicationException(errorMsg,originalException);
        }

        /// <summary>
        /// Reads the colorant set name straight from the database object; the try/catch only
        /// matters if that property getter throws, in which case the error is logged and wrapped.
        /// </summary>
        public string GetColorantSetNameForDatabase(IDatabase database)
        {
            try
            {
                return database.ColorantSetName;
            }
            catch (Exception exc)
            {
                throw LogAndCreateApplicationException(
                    string.Format("Error [{1}] while Colorant information for Database Part [{0}]", database.Part, exc.Message), exc);
            }
        }

        /// <summary>
        /// Tests membership with Contains on the full product name list of the matching DAO, so
        /// each call loads every name; it has no error wrapping.
        /// </summary>
        public bool HasProductLine(IDatabase database, string productName)
        {
            switch (database.Type)
            {
                case EDatabaseType.FormulaBook:
                    return _formulaBookDao.GetProductLinesForFormulaBook(database).GetAllProductNames().Contains(productName);
                case EDatabaseType.PaintLine:
                    return _paintLineDao.GetProductLinesForFormulaBook(database).GetAllProductNames().Contains(productName);
                case EDatabaseType.PaintDatabase:
                    return PaintDatabaseDaoForDatabase(database).GetProductLinesFor(database).GetAllProductNames().Contains(productName);
                default:
                    throw new ApplicationException("IDatabase type " + database.Type + " does not support product lines");
            }
        }

        /// <summary>
        /// Delimiters from the DAO for the database type; unsupported types and DAO failures are
        /// logged and wrapped with the part.
        /// </summary>
        public IDelimiters GetDelimiters(IDatabase database)
        {
            try
            {
                switch (database.Type)
                {
                    case EDatabaseType.FormulaBook:
                        return _formulaBookDao.GetDelimiters(database);
                    case EDatabaseType.PaintDatabase:
                        return PaintDatabaseDaoForDatabase(database).GetDelimiters(database);
                    case EDatabaseType.PaintLine:
                        return _paintLineDao.GetDelimiters(database);
                    default:
                        throw new ApplicationException("IDatabase type " + database.Type + " does not support delimiters");
                }
            }
            catch (Exception exc)
            {
                throw LogAndCreateApplicationException(
                    string.Format("Error [{1}] while getting Delimiters for Database Part [{0}]", database.Part, exc.Message), exc);
            }
        }

        /// <summary>
        /// Paint line color collections with error logging and wrapping added; the database type is
        /// not checked.
        /// </summary>
        public IList<String> GetColorCollectionListForPaintLine(IDatabase database)
        {
            try
            {
                return _paintLineDao.GetColorCollectionsForPaintLine(database);
            }
            catch (Exception exc)
            {
                throw LogAndCreateApplicationException(
                    string.Format("Error [{1}] while retrieving Color Collection list for Database Part [{0}]", database.Part, exc.Message), exc);
            }
        }

        /// <summary>
        /// Fandeck color collections copied into a new list by ToList, with errors logged and
        /// wrapped with the part.
        /// </summary>
        public IList<String> GetColorCollectionsForFandeck(IDatabase database)
        {
            try
            {
                return _fandeckDao.GetColorCollectionsForFandeck(database).ToList();
            }
            catch (Exception exc)
            {
                throw LogAndCreateApplicationException(
                    string.Format("Error [{1}] while retrieving Color Collection list for Database Part [{0}]", database.Part, exc.Message), exc);
            }
        }

        /// <summary>
        /// Shared designator search over a color collection: fetches the collection's color items
        /// matching the text filter once, then for each product line and can size of paintDatabase
        /// that passes the filters creates one designator per item. The fandeckDao argument lets a
        /// paint line DAO act as the item source.
        /// </summary>
        private IList<FormulaDesignator> GetFormulaDesignatorsForFandeck(IDatabase colorCollectionDatabase,  string colorCollectionSearchFilter, 
            string productLineSearchFilter, ICanSize canSizeSearchFilter, IDatabase paintDatabase, 
            IBase baseSearchFilter, IFandeckDao fandeckDao, string collectionName, object sender)
        {
            var designators = new List<FormulaDesignator>();

            // The matching items are fetched before any filtering, so they are read even when no
            // product line ends up matching.
            IList<IColorItem> matchingItems = fandeckDao.GetColorItemsForFandeckBook(colorCollectionDatabase, colorCollectionSearchFilter, collectionName, sender);
            // A sender that is not a BackgroundWorker is replaced by a new worker, whose
            // CancellationPending stays false, so in that case the search always runs to the end.
            var backgroundWorker = sender as BackgroundWorker ?? new BackgroundWorker();
            // Checked once after the item fetch, so a cancel issued during that call skips the
            // product-line walk entirely.
            if (backgroundWorker.CancellationPending)
            {
                return designators;
            }
            // Lowercased once so each product line is compared case-insensitively in
            // DoesProductLineMatch.
            productLineSearchFilter = productLineSearchFilter.ToLower();
            foreach (var productLine in PaintDatabaseDaoForDatabase(paintDatabase).GetProductLinesFor(paintDatabase).GetAllProductNames())
            {
                if (backgroundWorker.CancellationPending)
                {
                    return designators;
                }
                if (DoesProductLineMatch(productLine, productLineSearchFilter))
                {
                    // Each matching product line costs one can-size query, and each can size that
                    // passes can cost up to two base queries (IsValidForBase and
                    // GetAvailableBases).
                    foreach (var canSize in PaintDatabaseDaoForDatabase(paintDatabase).GetCanSizesFor(paintDatabase, productLine))
                    {
                        // Both filters must pass; a null can size filter or a null base filter
                        // accepts everything.
                        if (DoesCanSizeMatch(canSize, canSizeSearchFilter) && IsValidForBase(baseSearchFilter, paintDatabase, productLine, canSize))
                        {
                            // The paint database product line is used for both the lookup and the
                            // displayed name, so no formula book mapping applies to fandeck
                            // searches.
                            designators.AddRange(CreatePaintDatabaseFormulaDesignators(matchingItems, colorCollectionDatabase, productLine, canSize,
                                paintDatabase, productLine, collectionName));
                        }
                    }
                }
            }
            return designators;
        }

        /// <summary>
        /// Accepts every can size when no base filter is set; otherwise fetches the bases for this
        /// product line and can size and checks whether any of them equals the filter.
        /// </summary>
        private bool IsValidForBase(IBase baseSearchFilter, IDatabase database, string productLine, ICanSize canSize)
        {
            if (baseSearchFilter == null)
            {
                return true;
            }
            // Matching uses the base's Equals, so it depends on how IBase implementations define
            // equality.
            return PaintDatabaseDaoForDatabase(database).GetBasesFor(database, productLine, canSize).Any(baseItem => baseItem.Equals(baseSearchFilter));
        }

        /// <summary>
        /// Builds one designator per matching color item for a single product line and can size,
        /// tagging each with the collection database's own type.
        /// </summary>
        private IEnumerable<FormulaDesignator> CreatePaintDatabaseFormulaDesignators(IEnumerable<IColorItem> matchingFandeckItems, 
            IDatabase colorCollection, string productLine, ICanSize canSize, IDatabase paintDatabase, string displayedProductLine, string collectionName)
        {
            // Bases are fetched once and the same list instance is shared by every designator
            // built below.
            var availableBases = GetAvailableBases(paintDatabase, productLine, canSize);
            // ToList forces the Select now, so all designators are created inside this call rather
            // than later when the caller enumerates them.
            return matchingFandeckItems.Select(fandeckItem => new FormulaDesignator(fandeckItem.Name, fandeckItem.Number, fandeckItem.Color, colorCollection,
             productLine, canSize, colorCollection.Type, paintDatabase, displayedProductLine, availableBases, collectionName)).ToList();
        }

        /// <summary>
        /// Goes through the public GetBasesForDatabase(IDatabase, string, ICanSize), so a linked
        /// formula book passed here would still be resolved through its links.
        /// </summary>
        private IList<IBase> GetAvailableBases(IDatabase paintDatabase, string productLine, ICanSize canSize)
        {
            return GetBasesForDatabase(paintDatabase, productLine, canSize);
        }

        /// <summary>
        /// Exact match after lowercasing, not a substring search: with filter "matte", "MATTE"
        /// matches but "Matte Plus" does not. The filter must already be lowercase, which every
        /// caller ensures.
        /// </summary>
        private static bool DoesProductLineMatch(string productLine, string productLineSearchFilter)
        {
            return String.IsNullOrEmpty(productLineSearchFilter) || productLine.ToLower().Equals(productLineSearchFilter);
        }

        /// <summary>
        /// Compares only the Volume of the two can sizes; with a filter of volume 1, a 1-volume can
        /// passes and a 5-volume can does not, while a null filter passes every can.
        /// </summary>
        private static bool DoesCanSizeMatch(ICanSize canSize, ICanSize canSizeSearchFilter)
        {
            if (canSizeSearchFilter != null)
            {
                return canSize.Volume.Equals(canSizeSearchFilter.Volume);
            }
            return true;
        }

        /// <summary>
        /// Public static factory for the file utilities object; because it is an assignable field,
        /// other code can replace it to supply a different FileUtils source.
        /// </summary>
        public static GetFileUtilsDelegate GetFileUtils = () => new FileUtils();
        /// <summary>
        /// Assignable static factory that builds a FormulaBookToFandeckRGB from a linker, a formula
        /// book, color items, a garroviaDao and a fandeck DAO; replacing the delegate changes what
        /// every caller receives.
        /// </summary>
        public static CreateFormulaBookToFandeckRGBDelegate CreateFormulaBookToFandeckRGB =
            (linker, formulaBook, colorItems, garroviaDao, fandeckDao) =>
            new FormulaBookToFandeckRGB(linker, formulaBook, colorItems, garroviaDao, fandeckDao);
    }
}
