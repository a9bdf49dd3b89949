/*
 * Reads and writes SQL Server paint databases built on one table layout (COLORS, FORMULAS,
 * PRODUCTLINES, CANSIZES, REFLECTANCES and related tables). It turns their rows into can sizes,
 * bases, menu options, formulas with scaled pigment amounts, color items and fandeck colors. Read
 * methods usually open their own connection through CreateNewSqlConnection, while private helpers
 * that take a SqlConnection run on the caller's connection. Several per-database dictionaries
 * cache results for the life of the instance, and GetCanSizeForId works only after an earlier can
 * size read has filled _canSizes. Reflectance queries return one row per wavelength, so readers
 * walk ordered rows and group them by color and geometry before converting curves. Fandeck
 * creation keeps state: CreateFandeck records the target database that AddFandeckColors and
 * DetatchSQLDatabase then use.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using System.Linq;
using ColorLibWrapper;
using ColorLibWrapper.ColorMath16;
using ColorLibWrapper.ColorSpace;
using log4net;
using Microsoft.SqlServer.Management.Smo;
using PriviDor.Dao;
using SoldaTix;
using SoldaTix.BaseBarcode;
using SoldaTix.CanSizes;
using SoldaTix.DatabaseUtils;
using SoldaTix.Fandeck;
using SoldaTix.Formulation;
using SoldaTix.Linking;
using SoldaTix.Paint;
using SoldaTix.ProductNames;
using SoldaTix.ProductOptions;
using SoldaTix.Utility;
using WombatDao.PaintLine;
using WombatDao.Properties;
using WombatLegacy.BaseBarcode;
using WombatLegacy.Dao;
using WombatLegacy.Formulation;
namespace WombatDao.MatchRite
{
    /// <summary>
    /// Interface members that this schema cannot answer throw NotSupportedException or
    /// ApplicationException rather than returning empty data, so callers must check the schema
    /// before calling them. All cached state is held in dictionaries keyed by IDatabase, so whether
    /// a cache hits depends on how the IDatabase implementation defines equality.
    /// </summary>
    public class SQLSchema2Dao : IPaintLineDao, IFormulaBookDao, IDaoCommon, IFandeckDao, IPaintDatabaseDao
    {
        /// <summary>
        /// Serves the formula book lookups in two ways. It finds which entries of
        /// _fandeckDatabaseList are linked to a formula book, and it finds which fandeck name and
        /// number a given formula book color links to.
        /// </summary>
        private readonly Linker _linker = new Linker();
        /// <summary>
        /// Holds every can size object built by CreateCanSizeFromReader, keyed by database plus
        /// CanSizeId, and keeps the first object stored for each key. GetCanSizeForId reads only
        /// from here and throws on a miss, so a read that passes through CreateCanSizeFromReader
        /// for that database must run first.
        /// </summary>
        readonly Dictionary<UniqueCanSizeId, ICanSize> _canSizes = new Dictionary<UniqueCanSizeId,ICanSize>();
        /// <summary>
        /// Full CANSIZES list per database. The first GetCanSizesForFormulaBook(IDatabase) call
        /// fills it, and later calls return that same list object. It is never refreshed, so rows
        /// added to a database later stay invisible to this instance.
        /// </summary>
        private readonly Dictionary<IDatabase, IList<ICanSize>> _formulaBookCanSizes = new Dictionary<IDatabase, IList<ICanSize>>();
        /// <summary>
        /// Builds a new product-name object on every call from GetProductLinesFor and
        /// GetProductLinesForFormulaBook; nothing it returns is cached here.
        /// </summary>
        private readonly ProductNamesSqlFactory _productNamesFactory;
        /// <summary>
        /// Passed to every connection and connection-string call, so it decides which server
        /// settings each query runs with.
        /// </summary>
        private readonly EApplicationType _applicationType;
        /// <summary>
        /// Resolves part numbers to installed databases and is called only from
        /// GetDatabaseForPartNumber.
        /// </summary>
        private readonly IInstalledDatabasesDao _installedDatabasesDao;
        /// <summary>
        /// Supplies the rounding setting that ScalingUtility uses whenever pigment amounts are
        /// scaled from a formula's native can to another can.
        /// </summary>
        private readonly IFormulaRoundingSettings _formulaRoundingSettings;
        /// <summary>
        /// Creates the fandeck color objects returned by GetColorItem, GetFandeckColorsForFandeck
        /// and GetFandeckColor.
        /// </summary>
        private readonly IFandeckColorFactory _fandeckColorFactory;
        /// <summary>
        /// Called once by CreateFandeck with the folder, name, part number and version, before the
        /// empty database is made.
        /// </summary>
        private readonly NameDatBuilder _nameDatBuilder;

        /// <summary>
        /// Supplies the two SQL script templates that CreateEmptyDatabase formats with the database
        /// name and file path and then runs in order.
        /// </summary>
        private readonly MatchriteDatabaseWriterFactory _databaseFactory;

        /// <summary>
        /// Returns every can size of a database in CanIndex order. This query feeds the
        /// per-database cache, and through it most of _canSizes.
        /// </summary>
        const string QueryCanSizesForDatabase = "Select CanName, CanVolume, CanIndex, CanSizeId, ShortName from CANSIZES order by CanIndex";
        /// <summary>
        /// ALLOWEDCANSIZES has one row per formula and size. DISTINCT collapses those rows to one
        /// row for each can size that at least one formula of the product name allows.
        /// </summary>
        const string QueryCanSizesForFormulaBook = "SELECT DISTINCT CANSIZES.CanName, CANSIZES.CanVolume, CANSIZES.CanIndex, CANSIZES.ShortName, CANSIZES.CanSizeId FROM ALLOWEDCANSIZES INNER JOIN FORMULAS ON ALLOWEDCANSIZES.FormulaId = FORMULAS.FormulaId INNER JOIN PRODUCTLINES ON FORMULAS.ProductLineId = PRODUCTLINES.ProductLineId INNER JOIN CANSIZES ON ALLOWEDCANSIZES.CanSizeId = CANSIZES.CanSizeId WHERE     (PRODUCTLINES.ProductName = @ProductName) order by CanIndex";
        /// <summary>
        /// Same as the product query but also joined to COLORS, so it returns only the sizes
        /// allowed for one color's formulas in one product line.
        /// </summary>
        const string QueryCanSizesForFormulaBookWithColor = "select distinct CANSIZES.CanName, CANSIZES.CanVolume, CANSIZES.CanIndex, CANSIZES.ShortName, CANSIZES.CanSizeId from ALLOWEDCANSIZES inner join FORMULAS on ALLOWEDCANSIZES.FormulaId = FORMULAS.FormulaId inner join PRODUCTLINES on FORMULAS.ProductLineId = PRODUCTLINES.ProductLineId inner join CANSIZES on ALLOWEDCANSIZES.CanSizeId = CANSIZES.CanSizeId inner join COLORS on FORMULAS.ColorId = COLORS.ColorId where (COLORS.ColorName = @ColorName AND COLORS.ColorNumber = @ColorNumber AND PRODUCTLINES.ProductName = @ProductName) order by CanIndex";
        /// <summary>
        /// Option columns may be NULL. GetMenuSelectionsForDatabase reads them by position 0, 1 and
        /// 2, so the column order here must stay as written.
        /// </summary>
        const string QueryFormulaBookMenuOptions = "SELECT DISTINCT Option1, Option2, Option3 from PRODUCTLINES order by Option1, Option2, Option3";
        /// <summary>
        /// Returns each distinct geometry code stored for any reflectance curve; the reader casts
        /// the 16-bit column to EGeometry.
        /// </summary>
        const string QueryDistinctReflectanceGeometriesForDatabase = "SELECT DISTINCT Geometry FROM REFLECTANCES";
        /// <summary>
        /// GetColorantsForDatabase reads these columns by position, so ColorantName must stay
        /// first, followed by R, G and B in that order.
        /// </summary>
        const string QueryColorants = "SELECT ColorantName, R, G, B from COLORANTS order by ColorantName";
        /// <summary>
        /// Pairs every option triple with its base, one row per distinct combination; a product
        /// line whose options are NULL still yields a row.
        /// </summary>
        const string QueryFormulaBookMenuAndBaseOptions = "SELECT DISTINCT PRODUCTLINES.Option1, PRODUCTLINES.Option2, PRODUCTLINES.Option3, BASES.BaseName, BASES.DisplayName " +
             "FROM BASES INNER JOIN " +
             "PRODUCTLINES ON BASES.BaseId = PRODUCTLINES.BaseId ORDER BY PRODUCTLINES.Option1, PRODUCTLINES.Option2, PRODUCTLINES.Option3";
        /// <summary>
        /// Returns all formulas for one ColorId across product lines, ordered by
        /// FORMULAS.ProductLineIndex. The base column is aliased to BaseDisplayName and carries the
        /// display name, not BaseName.
        /// </summary>
        const string QueryFormulasForColorId = "SELECT BASES.DisplayName as BaseDisplayName, PRODUCTLINES.Option1, PRODUCTLINES.Option2, PRODUCTLINES.Option3, PRODUCTLINES.ProductName, FORMULAS.FormulaId, FORMULAS.NativeCanSizeId, FORMULAS.MessageId" +
            " FROM BASES INNER JOIN PRODUCTLINES ON BASES.BaseId = PRODUCTLINES.BaseId INNER JOIN FORMULAS ON PRODUCTLINES.ProductLineId = FORMULAS.ProductLineId INNER JOIN COLORS ON FORMULAS.ColorId = COLORS.ColorId WHERE (COLORS.ColorId = @ColorId) ORDER BY FORMULAS.ProductLineIndex";
        /// <summary>
        /// Like QueryFormulasForColorId, but narrowed to one product name and returning
        /// BASES.BaseName; GetFormulaFor uses only its first row.
        /// </summary>
        const string QueryFormulasForColorAndProduct = "SELECT BASES.BaseName, PRODUCTLINES.Option1, PRODUCTLINES.Option2, PRODUCTLINES.Option3, PRODUCTLINES.ProductName, FORMULAS.FormulaId, FORMULAS.NativeCanSizeId, FORMULAS.MessageId" +
            " FROM BASES INNER JOIN PRODUCTLINES ON BASES.BaseId = PRODUCTLINES.BaseId INNER JOIN FORMULAS ON PRODUCTLINES.ProductLineId = FORMULAS.ProductLineId INNER JOIN COLORS ON FORMULAS.ColorId = COLORS.ColorId WHERE (COLORS.ColorId = @ColorId AND PRODUCTLINES.ProductName = @ProductName) ORDER BY FORMULAS.ProductLineIndex";
        /// <summary>
        /// Run with ExecuteScalar, so if several colors share a name and number, the first ColorId
        /// returned wins.
        /// </summary>
        const string QueryColorIdFromColorNameAndNumber = "SELECT ColorId FROM COLORS WHERE ColorName = @ColorName AND ColorNumber = @ColorNumber";
        private const string QueryColorItemsForFormulaBook = "SELECT ColorName, ColorNumber FROM COLORS ORDER BY ColorName, ColorNumber";
        /// <summary>
        /// The {0} slot takes either nothing or QueryColorCollectionsWhereClause. The result has
        /// one row per color, geometry and wavelength. Ordering by ColorId keeps each color's rows
        /// together, and ReadColorsForPaintLine depends on that to group them.
        /// </summary>
        private const string QueryColorItems = "SELECT COLORS.ColorName, COLORS.ColorNumber, REFLECTANCES.Geometry, REFLECTANCEVALUES.Wavelength, REFLECTANCEVALUES.Value, COLORS.BarCode FROM COLORS INNER JOIN REFLECTANCES ON COLORS.ColorId = REFLECTANCES.ColorId INNER JOIN REFLECTANCEVALUES ON REFLECTANCES.ReflectanceId = REFLECTANCEVALUES.ReflectanceId INNER JOIN COLORCOLLECTIONS ON COLORS.CollectionId = COLORCOLLECTIONS.CollectionId {0} ORDER BY COLORS.ColorId, REFLECTANCEVALUES.Wavelength";
        /// <summary>
        /// The {0} slot must end in WHERE or AND, because the LIKE filter follows it directly; the
        /// filtered GetColorItemsForColorCollection supplies one or the other.
        /// </summary>
        private const string QueryColorItemsForColorCollectionFiltered =  "SELECT COLORS.ColorName, COLORS.ColorNumber, REFLECTANCES.Geometry, REFLECTANCEVALUES.Wavelength, REFLECTANCEVALUES.Value, COLORS.BarCode FROM COLORS INNER JOIN REFLECTANCES ON COLORS.ColorId = REFLECTANCES.ColorId INNER JOIN REFLECTANCEVALUES ON REFLECTANCES.ReflectanceId = REFLECTANCEVALUES.ReflectanceId INNER JOIN COLORCOLLECTIONS ON COLORS.CollectionId = COLORCOLLECTIONS.CollectionId {0} ((Colors.ColorName LIKE @ColorName) OR (Colors.ColorNumber LIKE @ColorNumber) OR (Colors.BarCode LIKE @BarCode) ) ORDER BY COLORS.ColorId, REFLECTANCEVALUES.Wavelength";
        /// <summary>
        /// GetDelimiters reads only the first row, the one with the lowest DelimiterId.
        /// </summary>
        private const string QueryGetDelimiters = "SELECT * FROM DELIMITERS ORDER BY DelimiterId";
        const string QueryGetBasesForDatabase = "SELECT BaseName, DisplayName FROM BASES ORDER BY BaseId";
        const string QueryGetDatabaseColorCollections = "SELECT CollectionName FROM COLORCOLLECTIONS";
        /// <summary>
        /// Returns one row per product line of the product name; GetBasesForDatabase numbers the
        /// bases from 0 in ProductLineId order.
        /// </summary>
        const string QueryGetBasesForDatabaseFromProductName = "SELECT BASES.BaseName, BASES.DisplayName, PRODUCTLINES.ProductLineId From BASES INNER JOIN PRODUCTLINES ON Bases.BaseId = ProductLines.BaseId WHERE PRODUCTLINES.ProductName = @ProductName ORDER BY PRODUCTLINES.ProductLineId";
        /// <summary>
        /// The can size is matched by name, volume and short name together, not by CanSizeId. The
        /// ICanSize passed in must therefore carry the same three values as the CANSIZES row.
        /// </summary>
        const string QueryBasesForProductLineAndCanSize = "SELECT DISTINCT BASES.BaseName, BASES.DisplayName, PRODUCTLINES.ProductLineId from BASES INNER JOIN PRODUCTLINES ON BASES.BaseId = PRODUCTLINES.BaseId INNER JOIN FORMULAS ON PRODUCTLINES.ProductLineId = FORMULAS.ProductLineId INNER JOIN ALLOWEDCANSIZES ON FORMULAS.FormulaId = ALLOWEDCANSIZES.FormulaId INNER JOIN CANSIZES ON ALLOWEDCANSIZES.CanSizeId = CANSIZES.CanSizeId WHERE PRODUCTLINES.ProductName = @ProductName AND (CANSIZES.CanName = @CanName AND CANSIZES.CanVolume = @CanVolume AND CANSIZES.ShortName = @ShortName) ORDER BY PRODUCTLINES.ProductLineId";
        /// <summary>
        /// Yields the calset name of the base behind a product name; GetColorantFileFor reads only
        /// the first row.
        /// </summary>
        const string QueryIFSFileForProductName = "SELECT BASES.CalsetName FROM BASES INNER JOIN PRODUCTLINES ON BASES.BaseId = PRODUCTLINES.BaseId WHERE PRODUCTLINES.ProductName = @ProductName";
        /// <summary>
        /// FileContents is read as a string, and ExtractIFSFile writes it out as text.
        /// </summary>
        const string QueryFileContentsForFileName = "select FileContents from FORMULATIONINFOFILES where Filename = @Filename";
        const string QueryRGBForColorantName = "select R,G,B from COLORANTS where ColorantName = @ColorantName";
        /// <summary>
        /// Returns one row per formula and allowed can size of one color, ordered by FormulaId;
        /// GetAvailableCanSizesFor groups the rows into one list per formula.
        /// </summary>
        private const string QueryAllowedCanSizesForFormulasFromColorNameAndNumber = "SELECT CANSIZES.CanName, CANSIZES.ShortName, CANSIZES.CanVolume, CANSIZES.CanIndex, CANSIZES.CanSizeId, ALLOWEDCANSIZES.FormulaId FROM CANSIZES INNER JOIN ALLOWEDCANSIZES ON CANSIZES.CanSizeId = ALLOWEDCANSIZES.CanSizeId INNER JOIN FORMULAS ON ALLOWEDCANSIZES.FormulaId = FORMULAS.FormulaId INNER JOIN COLORS ON FORMULAS.ColorId = COLORS.ColorId WHERE COLORS.ColorName = @ColorName AND COLORS.ColorNumber = @ColorNumber ORDER BY ALLOWEDCANSIZES.FormulaId";
        /// <summary>
        /// Fetches every pigment row of every formula of one color in a single pass.
        /// GetPigmentQuanitiesForColorId splits the rows by FormulaId, so the formula loop can run
        /// on the same connection without opening a second reader.
        /// </summary>
        private const string QueryPigmentQuantitiesForColorId = "SELECT COLORANTS.ColorantName, COLORANTS.R, COLORANTS.G, COLORANTS.B, COLORANTQUANTITIES.FormulaId, COLORANTQUANTITIES.MajorAmount, COLORANTQUANTITIES.MinorAmount, COLORANTQUANTITIES.SubMinorAmount, COLORANTQUANTITIES.SubSubMinorAmount FROM COLORANTS INNER JOIN COLORANTQUANTITIES ON COLORANTS.ColorantId = COLORANTQUANTITIES.ColorantId INNER JOIN FORMULAS ON COLORANTQUANTITIES.FormulaId = FORMULAS.FormulaId INNER JOIN COLORS ON FORMULAS.ColorId = COLORS.ColorId WHERE COLORS.ColorId = @ColorId ORDER BY COLORANTS.ColorantName";
        /// <summary>
        /// Used when a color has no formula in the product line; GetMessageIdFor takes the first
        /// row if there is one.
        /// </summary>
        private const string QueryMessageIdFromProductLineAndColor = "SELECT FORMULAS.MessageId FROM PRODUCTLINES INNER JOIN FORMULAS ON PRODUCTLINES.ProductLineId = FORMULAS.ProductLineId WHERE PRODUCTLINES.ProductName = @ProductName AND FORMULAS.ColorId = @ColorId";
        /// <summary>
        /// Returns the pigment rows of a single formula, ordered by colorant name.
        /// </summary>
        private const string QueryPigmentQuantitiesForFormulaId = "SELECT COLORANTS.R, COLORANTS.G, COLORANTS.B, COLORANTS.ColorantName, COLORANTQUANTITIES.MajorAmount, COLORANTQUANTITIES.MinorAmount, COLORANTQUANTITIES.SubMinorAmount, COLORANTQUANTITIES.SubSubMinorAmount FROM COLORANTS INNER JOIN COLORANTQUANTITIES ON COLORANTS.ColorantId = COLORANTQUANTITIES.ColorantId WHERE COLORANTQUANTITIES.FormulaId = @FormulaId ORDER BY COLORANTS.ColorantName";
        /// <summary>
        /// Returns the allowed can sizes of one formula, in no fixed order. GetFormulaFor uses them
        /// both for the bitmask and for the check on the requested size.
        /// </summary>
        private const string QueryAvailableCanSizesFromFormulaId = "SELECT CANSIZES.CanName, CANSIZES.CanVolume, CANSIZES.CanIndex, CANSIZES.ShortName, CANSIZES.CanSizeId FROM CANSIZES INNER JOIN ALLOWEDCANSIZES ON CANSIZES.CanSizeId = ALLOWEDCANSIZES.CanSizeId WHERE ALLOWEDCANSIZES.FormulaId = @FormulaId";
        /// <summary>
        /// ExecuteScalar takes the first CanSizeId when several sizes share a name.
        /// </summary>
        private const string QueryCanSizeIdFromCanName = "SELECT CanSizeId FROM CANSIZES WHERE CanName = @CanName";
        /// <summary>
        /// Has no WHERE or ORDER BY, so filters can be appended. Each row is one color, product
        /// line and allowed can size, and becomes one designator.
        /// </summary>
        private const string QueryFormulaDesignatorsBase = "SELECT COLORS.ColorName, COLORS.ColorNumber, PRODUCTLINES.ProductName, ALLOWEDCANSIZES.CanSizeId FROM COLORS INNER JOIN FORMULAS ON COLORS.ColorId = FORMULAS.ColorId INNER JOIN PRODUCTLINES ON FORMULAS.ProductLineId = PRODUCTLINES.ProductLineId INNER JOIN ALLOWEDCANSIZES ON FORMULAS.FormulaId = ALLOWEDCANSIZES.FormulaId";
        /// <summary>
        /// The parameters must already hold % wildcards; callers wrap the search text as %text%.
        /// </summary>
        const string QueryFormulaDesignatorsColorNameNumberFilter = "((COLORS.ColorName LIKE @ColorName) OR (COLORS.ColorNumber LIKE @ColorNumber))";
        /// <summary>
        /// Adds a bar code match to the name and number match, for the paint line search.
        /// </summary>
        const string QueryFormulaDesignatorsColorNameNumberBarCodeFilter = "((COLORS.ColorName LIKE @ColorName) OR (COLORS.ColorNumber LIKE @ColorNumber) OR (COLORS.BarCode LIKE @BarCode))";
        const string QueryFormulaDesignatorsProductNameFilter = "PRODUCTLINES.ProductName = @ProductName";
        /// <summary>
        /// Ordered by geometry and then wavelength, so GetColorItem can close one geometry's curve
        /// as soon as the geometry changes.
        /// </summary>
        const string QueryColorItemFromNameNumber = "SELECT REFLECTANCES.Geometry, REFLECTANCEVALUES.Wavelength, REFLECTANCEVALUES.Value FROM COLORS INNER JOIN REFLECTANCES ON COLORS.ColorId = REFLECTANCES.ColorId INNER JOIN REFLECTANCEVALUES ON REFLECTANCES.ReflectanceId = REFLECTANCEVALUES.ReflectanceId WHERE COLORS.ColorName = @ColorName AND COLORS.ColorNumber = @ColorNumber ORDER BY REFLECTANCES.Geometry, REFLECTANCEVALUES.Wavelength";

        /// <summary>
        /// Ends with a space so that the optional collection clause and the order clause can be
        /// appended directly.
        /// </summary>
        const string QueryFandeckColors = "SELECT REFLECTANCES.Geometry, REFLECTANCEVALUES.Wavelength, REFLECTANCEVALUES.Value, COLORS.ColorName, COLORS.ColorNumber FROM COLORS INNER JOIN REFLECTANCES ON COLORS.ColorId = REFLECTANCES.ColorId INNER JOIN REFLECTANCEVALUES ON REFLECTANCES.ReflectanceId = REFLECTANCEVALUES.ReflectanceId ";
        const string QueryFandeckColorsCollectionWhereClause = "INNER JOIN COLORCOLLECTIONS ON COLORCOLLECTIONS.CollectionId = COLORS.CollectionId WHERE COLORCOLLECTIONS.CollectionName = @CollectionName ";
        const string QueryFandeckOrderClause = "ORDER BY COLORS.ColorId, REFLECTANCES.Geometry, REFLECTANCEVALUES.Wavelength";
        /// <summary>
        /// Returns one row per color, geometry, product line, allowed can size and wavelength. For
        /// example, a color with one geometry, two product lines, three can sizes and 31
        /// wavelengths returns 2 × 3 × 31 = 186 rows, which the loop collapses into 6 designators.
        /// </summary>
        const string QueryPaintLineFormulaDesignatorsBase = "SELECT COLORS.ColorName, COLORS.ColorNumber, REFLECTANCES.Geometry, PRODUCTLINES.ProductName, ALLOWEDCANSIZES.CanSizeId, REFLECTANCEVALUES.Wavelength, REFLECTANCEVALUES.Value, COLORS.BarCode, COLORCOLLECTIONS.CollectionName FROM COLORS INNER JOIN REFLECTANCES ON COLORS.ColorId = REFLECTANCES.ColorId INNER JOIN REFLECTANCEVALUES ON REFLECTANCES.ReflectanceId = REFLECTANCEVALUES.ReflectanceId INNER JOIN FORMULAS ON COLORS.ColorId = FORMULAS.ColorId INNER JOIN PRODUCTLINES ON FORMULAS.ProductLineId = PRODUCTLINES.ProductLineId INNER JOIN ALLOWEDCANSIZES ON FORMULAS.FormulaId = ALLOWEDCANSIZES.FormulaId INNER JOIN COLORCOLLECTIONS ON COLORS.CollectionId = COLORCOLLECTIONS.CollectionId ";
        /// <summary>
        /// Starts with WHERE, so any later filter is appended with AND. It is also placed into the
        /// {0} slots of the color item queries.
        /// </summary>
        const string QueryColorCollectionsWhereClause = "WHERE COLORCOLLECTIONS.CollectionName = @CollectionName ";
        /// <summary>
        /// The leading space separates it from the filters. Ordering by ColorId, CanSizeId and
        /// ProductName keeps all rows that share one designator key next to each other, which the
        /// grouping loop depends on.
        /// </summary>
        const string QueryPaintLineOrderClause = " ORDER BY COLORS.ColorId, ALLOWEDCANSIZES.CanSizeId, PRODUCTLINES.ProductName, REFLECTANCEVALUES.Wavelength ";
        /// <summary>
        /// Only whether any row exists is used, to answer SupportsFormulation.
        /// </summary>
        const string QueryFormulationInfoFilesForAnyData = "SELECT * FROM FORMULATIONINFOFILES";
        /// <summary>
        /// A set name equal to this selects the IsDefault = 'Y' filter instead of a SetName match.
        /// </summary>
        const string DefaultBarcodeSetName = "Default";
        /// <summary>
        /// Holds one barcode reader per database, fixed at the first GetBaseBarcodeReader call for
        /// that database.
        /// </summary>
        private readonly Dictionary<IDatabase, IBaseBarcodeReader> _databasesToBaseBarcodeReader;
        private readonly BaseBarcodeReaderFactory _baseBarcodeReaderFactory;
        /// <summary>
        /// Holds one message holder per database; only databases for which the factory returned a
        /// holder get an entry.
        /// </summary>
        private readonly Dictionary<IDatabase, ICustomMessageHolder> _databasesToCustomMessageHolders;
        private readonly CustomMessageFactory _customMessageFactory;
        /// <summary>
        /// Every fandeck database the linker may consider when looking for links to a formula book.
        /// </summary>
        private readonly IList<IDatabase> _fandeckDatabaseList;
        /// <summary>
        /// 31-point color math, also used for the XYZ to RGB and LCh conversions.
        /// </summary>
        private readonly IColorLib _colorLib;
        /// <summary>
        /// 16-point color math, used only when a curve has exactly 16 values.
        /// </summary>
        private readonly IColorMath _colorLib16;
        /// <summary>
        /// Set by GetOptionCategoriesForDatabase and read by GetFilteredOptionsForCategory, which
        /// throws if it runs before the set.
        /// </summary>
        private List<Category> _categories;
        /// <summary>
        /// Target of the fandeck being built. CreateFandeck sets it, and AddFandeckColors and
        /// DetatchSQLDatabase need it.
        /// </summary>
        private SoldaTix.Database _fandeckDatabase;
        /// <summary>
        /// The file names are fixed, so every fandeck created in a given folder uses the same .mdf
        /// and .ldf paths. CreateEmptyDatabase passes those paths to
        /// PaintLineFactory.RemovePreexistingDatabase before creating the new database.
        /// </summary>
        const string FandeckDatabaseName = "fandeck";
        const string FandeckMdfName = "fandeck.mdf";
        const string FandeckLdfName = "fandeck_log.ldf";
        /// <summary>
        /// Stores the result of SupportsFormulation per database after the first call.
        /// </summary>
        private readonly Dictionary<IDatabase, bool> _supportsFormulationCache;

        private static readonly ILog Log = LogManager.GetLogger(typeof(SQLSchema2Dao));
        /// <summary>
        /// Stores the injected services and creates the helpers and empty caches; no database is
        /// opened until a method is called.
        /// </summary>
        public SQLSchema2Dao(EApplicationType applicationType, IInstalledDatabasesDao installedDatabasesDao, ProductNamesSqlFactory productNamesFactory, IFormulaRoundingSettings formulaRoundingSettings, IList<IDatabase> fandeckDatabaseList, IFandeckColorFactory fandeckColorFactory)
        {
            _applicationType = applicationType;
            _installedDatabasesDao = installedDatabasesDao;
            _productNamesFactory = productNamesFactory;
            _formulaRoundingSettings = formulaRoundingSettings;
            _fandeckDatabaseList = fandeckDatabaseList;
            _fandeckColorFactory = fandeckColorFactory;
            _databasesToBaseBarcodeReader = new Dictionary<IDatabase, IBaseBarcodeReader>();
            _baseBarcodeReaderFactory = new BaseBarcodeReaderFactory();
            _databasesToCustomMessageHolders = new Dictionary<IDatabase, ICustomMessageHolder>();
            _customMessageFactory = new CustomMessageFactory();
            _colorLib = new ColorLib();
            _colorLib16 = new ColorMath();
            _nameDatBuilder = new NameDatBuilder();
            _databaseFactory = new MatchriteDatabaseWriterFactory();
            _supportsFormulationCache = new Dictionary<IDatabase, bool>();
        }

        public string GetSheenSelectionFor(IDatabase database, List<string> selections, double measuredGloss)
        {
            throw new NotSupportedException();
        }

        public IPaintDatabase GetPaintDatabase(IDatabase database)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns a new list copied from the cached full CANSIZES list, which is in CanIndex
        /// order.
        /// </summary>
        public List<ICanSize> GetUnsortedCanSizesFor(IDatabase database)
        {
            return GetCanSizesFor(database);
        }

        public IProductNames GetProductLinesFor(IDatabase database)
        {
            // Each call builds a new product-name object from the database; nothing is kept.
            return _productNamesFactory.CreateProductNamesSchema2(database, _applicationType);
        }

        public List<IBase> GetBasesForDatabaseAndCanSize(IDatabase database, ICanSize canSize)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Forwards to GetBasesForDatabase, which numbers the bases in ProductLineId order.
        /// </summary>
        public List<IBase> GetBasesForDatabaseAndProductLine(IDatabase database, string productLine)
        {
            return GetBasesForDatabase(database, productLine);
        }

        /// <summary>
        /// Lists the bases of a product line that have at least one formula allowing the given can
        /// size. Bases are numbered 0, 1, 2 and so on in the order the rows arrive, which is
        /// ProductLineId order, so the number is a position in this list rather than a database id.
        /// </summary>
        public List<IBase> GetBasesFor(IDatabase database, string productLine, ICanSize canSize)
        {
            List<IBase> bases = new List<IBase>();

            using (SqlConnection sqlConnection = database.CreateNewSqlConnection(_applicationType))
            {

                sqlConnection.Open();

                using (SqlCommand command = new SqlCommand(QueryBasesForProductLineAndCanSize, sqlConnection))
                {
                    command.Parameters.AddWithValue("@ProductName", productLine);
                    command.Parameters.AddWithValue("@CanName", canSize.Name);
                    command.Parameters.AddWithValue("@CanVolume", canSize.Volume);
                    command.Parameters.AddWithValue("@ShortName", canSize.ShortName);

                    int number = 0;
                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            bases.Add(CreateBaseFromReader(reader, number++));
                        }
                    }
                }

                sqlConnection.Close();
            }

            return bases;
        }
        /// <summary>
        /// Reads BaseName and DisplayName by column name and trims both; the query behind
        /// GetBasesFor returns both columns.
        /// </summary>
        private IBase CreateBaseFromReader(SqlDataReader reader, int number)
        {

            int baseNameOrdinal = reader.GetOrdinal("BaseName");
            int displayNameOrdinal = reader.GetOrdinal("DisplayName");

            return new SoldaTix.Paint.Base(reader.GetString(baseNameOrdinal).Trim(), reader.GetString(displayNameOrdinal).Trim(), number);
        }
    
        public List<IBase> GetBasesFor(IDatabase database, IList<string> selections, ICanSize canSize)
        {
            // Only the first selection is used, as the product name; an empty list is rejected
            // before it can be indexed.
            if (selections.Count < 1)
            {
                throw new ApplicationException("Trying to find bases for no selections. This seems bad");
            }

            return GetBasesFor(database, selections[0], canSize);
        }

        public List<IBase> GetBasesForColorantFile(IDatabase database, string colorantFile)
        {
            throw new NotSupportedException();
        }

        public List<Category> GetOptionCategoriesForDatabase(IDatabase database)
        {

            // Creates one option per product name, with the name used as both the value and the
            // label.
            List<Option> options = GetProductLinesFor(database).GetAllProductNames().Select(productName => new Option(productName, productName)).ToList();

            Category category = new Category(Strings.ProductLine, ECategoryType.Category3, options);

            // Stored so GetFilteredOptionsForCategory can return the same options later; a later
            // call for any database replaces it.
            _categories = new List<Category> { category };

            return _categories;
        }

        public List<Option> GetFilteredOptionsForCategory(IDatabase database, List<string> selections)
        {
            // Returns the options stored by the last GetOptionCategoriesForDatabase call,
            // whichever database that was, and throws if that method has not run.
            return _categories[0].Options;
        }

        public List<ICanSize> GetCanSizesFor(IDatabase database, IList<string> selections)
        {
            // Only the first selection is used, as the product name.
            if (!selections.Any())
                throw new Microsoft.SqlServer.Management.Common.InvalidArgumentException("selections must contain at least one value");
            return GetCanSizesFor(database, selections[0]);
        }

        public List<ICanSize> GetCanSizesFor(IDatabase database, string productLine)
        {
            // Copies the product line's allowed can sizes into a List. Every row also passes
            // through CreateCanSizeFromReader, which fills _canSizes.
            return GetCanSizesForFormulaBook(database, productLine).ToList();
        }

        public List<ICanSize> GetCanSizesFor(IDatabase database)
        {
            // Returns a copy of the cached list, so callers can change the returned List without
            // touching the cache.
            return GetCanSizesForFormulaBook(database).ToList();
        }

        /// <summary>
        /// Looks up the calset name of the base behind a product name and reads only the first row.
        /// If the product name has no row, Read returns false and the following GetString throws
        /// because no row is present.
        /// </summary>
        public string GetColorantFileFor(IDatabase database, string productName)
        {
            string ifsFile;
            using(SqlConnection sqlConnection = database.CreateNewSqlConnection(_applicationType))
            {

                sqlConnection.Open();

                using(SqlCommand command = new SqlCommand(QueryIFSFileForProductName, sqlConnection))
                {
                    command.Parameters.AddWithValue("@ProductName", productName);

                    using(SqlDataReader reader = command.ExecuteReader())
                    {
                        reader.Read();
                        int calSetOrdinal = reader.GetOrdinal("CalsetName");
                        ifsFile = reader.GetString(calSetOrdinal).Trim();
                    }
                }

                sqlConnection.Close();
            }
            return ifsFile;
        }


        public string GetColorantFileFor(IDatabase database, List<string> selections)
        {
            // The product name is taken from the first selection only.
            if (selections.Count < 1)
            {
                throw new ApplicationException("Trying to access colorant file for no selections. This seems bad");
            }

            return GetColorantFileFor(database, selections[0]);
        }

        public bool IsGlossDataAvailableFor(IDatabase database, List<string> selections)
        {
            return false;
        }

        public IProductNames GetProductLinesForFormulaBook(IDatabase database)
        {
            return _productNamesFactory.CreateProductNamesSchema2(database, _applicationType);
        }

        /// <summary>
        /// Resolves the part number to an installed database first; GetDatabaseForPartNumber
        /// decides which kind of database it is.
        /// </summary>
        public IList<ICanSize> GetCanSizesForFormulaBook(string databasePartNumber)
        {
            return GetCanSizesForFormulaBook(GetDatabaseForPartNumber(databasePartNumber));
        }

        /// <summary>
        /// Later calls return the cached list object itself, so a caller that changes it also
        /// changes the cache.
        /// </summary>
        public IList<ICanSize> GetCanSizesForFormulaBook(IDatabase database)
        {
            if (_formulaBookCanSizes.ContainsKey(database))
            {
                return _formulaBookCanSizes[database];
            }

            List<ICanSize> canSizes = new List<ICanSize>(); 
            using (SqlConnection sqlConnection = database.CreateNewSqlConnection(_applicationType))
            {
                sqlConnection.Open();
                using(SqlCommand command = new SqlCommand(QueryCanSizesForDatabase, sqlConnection))
                {
                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Besides building the list, each row registers its can size in
                            // _canSizes for GetCanSizeForId.
                            canSizes.Add(CreateCanSizeFromReader(database, reader));
                        }
                    }
                }

                sqlConnection.Close();
            }

            // Only reached for a database not yet cached, because the ContainsKey check above
            // returns first for a known one.
            _formulaBookCanSizes.Add(database, canSizes);
            return canSizes;
        }

        /// <summary>
        /// Results are not cached per product, but each row still registers its can size in
        /// _canSizes. The designator methods call this only for that side effect.
        /// </summary>
        public IList<ICanSize> GetCanSizesForFormulaBook(IDatabase database, string productName)
        {

            List<ICanSize> canSizes = new List<ICanSize>(); 
            using(SqlConnection sqlConnection = database.CreateNewSqlConnection(_applicationType))
            {
                sqlConnection.Open();

                using(SqlCommand command = new SqlCommand(QueryCanSizesForFormulaBook, sqlConnection))
                {
                    command.Parameters.Clear();
                    command.Parameters.AddWithValue("@ProductName", productName);
                    using(SqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {

                            canSizes.Add(CreateCanSizeFromReader(database, reader));
                        }
                    }
                }

                sqlConnection.Close();
            }
            return canSizes;
        }

        /// <summary>
        /// Narrows the product's can sizes to those allowed for the formulas of one color, matched
        /// by the color's name and number.
        /// </summary>
        public IList<ICanSize> GetCanSizesForFormulaBook(IDatabase database, string productName, IColorCollectionItem colorItem)
        {
            List<ICanSize> canSizes = new List<ICanSize>();
            using (SqlConnection sqlConnection = database.CreateNewSqlConnection(_applicationType))
            {
                sqlConnection.Open();

                using (SqlCommand command = new SqlCommand(QueryCanSizesForFormulaBookWithColor, sqlConnection))
                {
                    command.Parameters.Clear();
                    command.Parameters.AddWithValue("@ColorName", colorItem.Name);
                    command.Parameters.AddWithValue("@ColorNumber", colorItem.Number);
                    command.Parameters.AddWithValue("@ProductName", productName);
                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {

                            canSizes.Add(CreateCanSizeFromReader(database, reader));
                        }
                    }
                }

                sqlConnection.Close();
            }
            return canSizes;
        }

        public IList<FormulaDesignator> GetFormulaDesignatorsForPaintLine(string databasePartNumber, string collectionName, string nameNumberSearchFilter, string productNameSearchFilter, IFandeckDao fandeckDao, object sender)
        {
            // sender is cast with as, so a sender that is not a BackgroundWorker becomes null. The
            // reading loop checks CancellationPending on it, so callers must pass the
            // BackgroundWorker running the search.
            return GetFormulaDesignatorsForPaintLine(GetDatabaseForPartNumber(databasePartNumber), collectionName, nameNumberSearchFilter, productNameSearchFilter, sender as BackgroundWorker);
        }

        public IList<FormulaDesignator> GetFormulaDesignatorsForFormulaBook(string databasePartNumber, string nameNumberSearchFilter, string productNameSearchFilter, IFandeckDao fandeckDao, object sender)
        {
            // As in the paint line forwarder, sender must be the BackgroundWorker whose
            // CancellationPending the loop checks.
            return GetFormulaDesignatorsForFormulaBook(GetDatabaseForPartNumber(databasePartNumber), nameNumberSearchFilter, productNameSearchFilter, sender as BackgroundWorker);
        }

        /// <summary>
        /// Builds one designator per color, product line and allowed can size of a formula book,
        /// optionally filtered by a name or number substring and an exact product name. The display
        /// color comes from a linked fandeck, and colors without a matching link get Color.Empty.
        /// </summary>
        private IList<FormulaDesignator> GetFormulaDesignatorsForFormulaBook(IDatabase database, string nameNumberSearchFilter, string productNameSearchFilter, BackgroundWorker worker)
        {
            List<FormulaDesignator> formulaDesignators = new List<FormulaDesignator>();

            bool productNameFilterIsActive = !StringUtils.IsEmpty(productNameSearchFilter);
            bool colorNameNumberFilterIsActive = !StringUtils.IsEmpty(nameNumberSearchFilter);

            // Example: filter text 12 with product P gives base + WHERE ((name LIKE) OR (number
            // LIKE)) AND ProductName = @ProductName. Product P alone gives base + WHERE
            // ProductName = @ProductName. Neither filter leaves the base query unfiltered.
            string query = QueryFormulaDesignatorsBase;

            if (colorNameNumberFilterIsActive)
            {
                query += " WHERE (" + QueryFormulaDesignatorsColorNameNumberFilter + ")";

                if (productNameFilterIsActive)
                {
                    query += " AND " + QueryFormulaDesignatorsProductNameFilter;
                }
            }
            else if (productNameFilterIsActive)
            {
                query += " WHERE " + QueryFormulaDesignatorsProductNameFilter;
            }

            // Linked fandecks are read in full before the formula book connection opens, so each
            // row's color lookup is a list search rather than a query. They are read without the
            // attach step, so they must already be reachable on the server.
            List<IDatabase> linkedFandecks = _linker.GetFandecksLinkedToFormulaBook(_fandeckDatabaseList, database);

            Dictionary<IDatabase, List<SoldaTix.Fandeck.FandeckColor>> linkedFandecksToColorList = linkedFandecks.ToDictionary(linkedFandeck => linkedFandeck, linkedFandeck => GetFandeckColorsForFandeck(linkedFandeck).ToList());

            using (SqlConnection sqlConnection = database.CreateNewSqlConnection(_applicationType))
            {

                sqlConnection.Open();

                // The return value is discarded. The call ensures every CanSizeId in the rows
                // below is in _canSizes when GetCanSizeForId runs. With a product filter, only
                // that product's can sizes are needed, because the rows are filtered the same way.
                if (productNameFilterIsActive)
                {
                    GetCanSizesForFormulaBook(database, productNameSearchFilter);
                }
                else
                {
                    GetCanSizesForFormulaBook(database);
                }
                using (SqlCommand command = new SqlCommand(query, sqlConnection))
                {
                    command.Parameters.Clear();
                    if (colorNameNumberFilterIsActive)
                    {
                        // The same %text% pattern goes to both name and number, so the text found
                        // in either column matches.
                        command.Parameters.AddWithValue("@ColorName", string.Format("%{0}%", nameNumberSearchFilter));
                        command.Parameters.AddWithValue("@ColorNumber", string.Format("%{0}%", nameNumberSearchFilter));
                    }
                    if (productNameFilterIsActive)
                    {
                        command.Parameters.AddWithValue("@ProductName", productNameSearchFilter);
                    }

                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        // Cancellation is checked before each row; a cancelled search returns the
                        // designators built so far rather than an empty list.
                        while (reader.Read() && !worker.CancellationPending)
                        {
                            string colorName = reader.GetString(reader.GetOrdinal("ColorName")).Trim();
                            string colorNumber = reader.GetString(reader.GetOrdinal("ColorNumber")).Trim();
                            string productLine = reader.GetString(reader.GetOrdinal("ProductName")).Trim();
                            int canSizeId = reader.GetInt32(reader.GetOrdinal("CanSizeId"));

                            // The link is resolved again for every row, so a color listed under
                            // several product lines or can sizes is looked up once per row.
                            Color color = GetFormulaBookColor(database, colorName, colorNumber, linkedFandecks, linkedFandecksToColorList);
                            // The database fills both database slots and the product line fills
                            // both product slots. The last argument is the database name, where
                            // the paint line version passes the collection name.
                            formulaDesignators.Add(new FormulaDesignator(colorName, colorNumber, color, database, productLine, GetCanSizeForId(database, canSizeId), EDatabaseType.FormulaBook, database, productLine, new List<IBase>(), database.Name));
                        }
                    }
                }

                sqlConnection.Close();

            }

            return formulaDesignators;
        }

        /// <summary>
        /// Builds designators for a paint line, whose rows carry reflectance curves. Rows are
        /// grouped by color name, number, product line and can size, each group's curves become one
        /// RGB color, and each group becomes one designator. Filters can limit the rows by
        /// collection, by a name, number or bar code substring, and by exact product name.
        /// </summary>
        private IList<FormulaDesignator> GetFormulaDesignatorsForPaintLine(IDatabase database, string collectionName, string nameNumberSearchFilter, string productNameSearchFilter, BackgroundWorker worker)
        {

            List<FormulaDesignator> formulaDesignators = new List<FormulaDesignator>();

            bool productNameFilterIsActive = !StringUtils.IsEmpty(productNameSearchFilter);
            bool colorNameNumberFilterIsActive = !StringUtils.IsEmpty(nameNumberSearchFilter);
            bool colorCollectionFilterIsActive = !StringUtils.IsEmpty(collectionName);

            string query = QueryPaintLineFormulaDesignatorsBase;

            // The collection clause opens the WHERE, so each later filter picks WHERE or AND
            // depending on whether it was added. Example: collection A plus text 12 gives WHERE
            // CollectionName = @CollectionName AND ((name LIKE) OR (number LIKE) OR (bar code
            // LIKE)).
            if (colorCollectionFilterIsActive)
            {
                query += QueryColorCollectionsWhereClause ;

            }

            if (colorNameNumberFilterIsActive)
            {
                if (!colorCollectionFilterIsActive)
                {
                    query += " WHERE ";
                }
                else
                {
                    query += " AND ";
                }

                query += QueryFormulaDesignatorsColorNameNumberBarCodeFilter;

                if (productNameFilterIsActive)
                {
                    query += " AND " + QueryFormulaDesignatorsProductNameFilter;
                }
            }
            else if (productNameFilterIsActive)
            {
                if (!colorCollectionFilterIsActive)
                {
                    query += " WHERE ";
                }
                else
                {
                    query += " AND ";
                }

                query += QueryFormulaDesignatorsProductNameFilter;
            }

            // The order clause is added last so that it follows whatever filters were appended.
            query += QueryPaintLineOrderClause;

            using (SqlConnection sqlConnection = database.CreateNewSqlConnection(_applicationType))
            {
                sqlConnection.Open();

                // As in the formula book version, the can size read fills _canSizes for the
                // GetCanSizeForId call in AddColorToDesignators.
                if (productNameFilterIsActive) {
                    GetCanSizesForFormulaBook(database, productNameSearchFilter);
                }
                else {
                    GetCanSizesForFormulaBook(database);
                }
                using (SqlCommand command = new SqlCommand(query, sqlConnection))
                {
                    command.Parameters.Clear();
                    command.Parameters.AddWithValue("@CollectionName", collectionName);
                    if (colorNameNumberFilterIsActive)
                    {
                        // Name, number and bar code all get the same %text% pattern, so a match in
                        // any one column keeps the row.
                        command.Parameters.AddWithValue("@ColorName", string.Format("%{0}%", nameNumberSearchFilter));
                        command.Parameters.AddWithValue("@ColorNumber", string.Format("%{0}%", nameNumberSearchFilter));
                        command.Parameters.AddWithValue("@BarCode", string.Format("%{0}%", nameNumberSearchFilter));
                    }
                    if (productNameFilterIsActive)
                    {
                        command.Parameters.AddWithValue("@ProductName", productNameSearchFilter);
                    }

                    // One map from geometry to a wavelength-to-reflectance map, reused for every
                    // group and cleared each time a group is emitted.
                    Dictionary<EGeometry, Dictionary<int, double>> allReflectanceValues = new Dictionary<EGeometry, Dictionary<int, double>>();

                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        // These hold the state of the group being collected; an empty key means no
                        // group has started yet.
                        string oldNameAndNumber = "";
                        string oldName = "";
                        string oldNumber = "";
                        string productLine = "";
                        int canSizeId = 0;
                        
                        while (reader.Read())
                        {
                            string colorName = reader.GetString(reader.GetOrdinal("ColorName")).Trim();
                            string colorNumber = reader.GetString(reader.GetOrdinal("ColorNumber")).Trim();
                            EGeometry geometry = (EGeometry)reader.GetInt16(reader.GetOrdinal("Geometry"));
                            string currentProductLine = reader.GetString(reader.GetOrdinal("ProductName")).Trim();
                            int currentcanSizeId = reader.GetInt32(reader.GetOrdinal("CanSizeId"));
                            double reflectance = reader.GetDouble(reader.GetOrdinal("Value"));
                            int wavelength = reader.GetInt32(reader.GetOrdinal("Wavelength"));

                            // Ensures the geometry's inner map exists before the same-group Add
                            // below. In the new-group branch, Clear removes it, so it is added
                            // again there.
                            AddReflectanceDictionaryForGeometryIfNecessary(geometry, allReflectanceValues);

                            // The group key is name, number, product line and can size id joined
                            // as text. Within a group, Add throws if one geometry repeats a
                            // wavelength.
                            if (colorName + colorNumber + currentProductLine + currentcanSizeId == oldNameAndNumber) {
                                allReflectanceValues[geometry].Add(wavelength, reflectance);
                            }
                            else {
                                if (oldNameAndNumber!="") {
                                    // Add color to designators list
                                    AddColorToDesignators(formulaDesignators, allReflectanceValues, oldName, oldNumber, database, productLine, canSizeId, collectionName);
                                    allReflectanceValues.Clear();
                                }
                                // A different color, start over
                                // If the user asked for cancellation, this is a convenient place to jump out. No sense continuing
                                if (worker.CancellationPending)
                                    return formulaDesignators;
                                // The current row starts the new group, and its reflectance
                                // becomes the group's first value.
                                oldName = colorName;
                                oldNumber = colorNumber;
                                oldNameAndNumber = colorName + colorNumber + currentProductLine + currentcanSizeId;
                                productLine = currentProductLine;
                                canSizeId = currentcanSizeId;
                                AddReflectanceDictionaryForGeometryIfNecessary(geometry, allReflectanceValues);
                                allReflectanceValues[geometry].Add(wavelength, reflectance);
                            }
                        }
                        // Don't forget last color item
                        if (oldNameAndNumber != "") {
                            // The loop emits a group only when the next one starts, so the last
                            // group is emitted here; with no rows the key stays empty and nothing
                            // is added.
                            AddColorToDesignators(formulaDesignators, allReflectanceValues, oldName, oldNumber, database, productLine, canSizeId, collectionName);
                            allReflectanceValues.Clear();
                        }
                    }
                }

                sqlConnection.Close();
            }

            return formulaDesignators;

        }

        /// <summary>
        /// Turns one group's curves into an RGB color and appends a designator. The native geometry
        /// is sphere for sphere databases and 0/45 otherwise; GetReflectanceValuesFromReflectances
        /// builds the set, and GetNativeReflectances reads from it.
        /// </summary>
        private void AddColorToDesignators(List<FormulaDesignator> designators, Dictionary<EGeometry, Dictionary<int, double>> allReflectanceValues, string oldName, string oldNumber, IDatabase database, string productLine, int canSizeId, string collectionName)
        {
            Color rgb = Color.White;            // If we do not found valid reflectance values, keep this default color

            if (allReflectanceValues.Any())
            {
                EGeometry geometry = SoldaTix.Utility.Utility.IsSphereDatabase(database.Part) ? EGeometry.Sphere8degreeIncluded : EGeometry.Geometry045as0;
                ReflectanceSet reflectanceSet = GetReflectanceValuesFromReflectances(allReflectanceValues, geometry);
                // A group with none of the usable curves keeps white too.
                if (reflectanceSet != null)
                {
                    double[] refls = reflectanceSet.GetNativeReflectances();
                    // A 16-value curve goes through the 16-point library under D65 10°. Any other
                    // length, normally 31 values, goes through ReflToXYZ under D65 2°. In both
                    // cases the 31-point library then turns XYZ into RGB.
                    XYZ xyz = refls.Length == 16 ? _colorLib16.CalculateXYZfromRefls16(refls, EColorMath16Illuminant.D65_10deg) : _colorLib.ReflToXYZ(refls, EIllumObs.D65_2deg);
                    rgb = _colorLib.XYZtoRGB(xyz);
                }
            }

            // Unlike the formula book version, the designator type comes from database.Type and
            // the last argument is the collection name.
            designators.Add(new FormulaDesignator(oldName, oldNumber, rgb, database, productLine, GetCanSizeForId(database, canSizeId), database.Type, database, productLine, new List<IBase>(), collectionName));

        }

        /// <summary>
        /// Tries each linked fandeck in order and returns the RGB of the first fandeck color whose
        /// name and number match the link. A link whose target color is missing is skipped and the
        /// next fandeck is tried. Returns Color.Empty when nothing links or matches.
        /// </summary>
        private Color GetFormulaBookColor(IDatabase formulaBookDatabase, string name, string number, IList<IDatabase> linkedFandecks, Dictionary<IDatabase, List<SoldaTix.Fandeck.FandeckColor>> dbstoFandeckColors)
        {
            if (linkedFandecks == null || !linkedFandecks.Any()) 
                return Color.Empty;

            foreach (IDatabase linkedFandeck in linkedFandecks)
            {

                string linkID = null;
                string linkName = null;
                // linkID and linkName start null and are filled through ref only when the linker
                // finds a link; a null or empty linkID means this fandeck has no link.
                _linker.GetFandeckLinkToNumberForFormulaBookNumber(linkedFandeck, formulaBookDatabase, name, number,  ref linkID, ref linkName);

                if (!StringUtils.IsEmpty(linkID))
                {
                    SoldaTix.Fandeck.FandeckColor vswColorItem = dbstoFandeckColors[linkedFandeck].FirstOrDefault(color => color.Name == linkName && color.Number == linkID);
                    if (vswColorItem != null)
                    {
                        return vswColorItem.RGBColor;
                    }
                }
            }
            return Color.Empty;
        }

        /// <summary>
        /// Retrieves the formula book menu selections.
        /// </summary>
        /// <param name="database">The database.</param>
        /// <returns></returns>
        public IList<FormulaBookMenuSelections> GetMenuSelectionsForDatabase(IDatabase database)
        {
            // Creates one entry per distinct option triple. NULL options become null strings, and
            // the strings are not trimmed, unlike most other readers here.
            List<FormulaBookMenuSelections> menuSelections = new List<FormulaBookMenuSelections>();

            using(SqlConnection sqlConnection = database.CreateNewSqlConnection(_applicationType))
            {
                sqlConnection.Open();

                using(SqlCommand command = new SqlCommand(QueryFormulaBookMenuOptions, sqlConnection))
                {
                    using(SqlDataReader reader = command.ExecuteReader())
                    {

                        while(reader.Read())
                        {
                            string option1 = null;
                            string option2 = null;
                            string option3 = null;

                            // Read by position, so QueryFormulaBookMenuOptions must keep Option1,
                            // Option2 and Option3 as columns 0 to 2.
                            if (!reader.IsDBNull(0))
                            {
                                option1 = reader.GetString(0);
                            }

                            if (!reader.IsDBNull(1))
                            {
                                option2 = reader.GetString(1);
                            }

                            if (!reader.IsDBNull(2))
                            {
                                option3 = reader.GetString(2);
                            }

                            menuSelections.Add(new FormulaBookMenuSelections(option1, option2, option3));
                        }
                    }
                }

                sqlConnection.Close();
            }

            return menuSelections;
        }

        /// <summary>
        /// Retrieves the formula book menu and base selections.
        /// </summary>
        /// <param name="database">The database.</param>
        /// <returns></returns>
        public IList<MenuBaseSelections> GetMenuAndBaseSelectionsForDatabase(IDatabase database)
        {
            List<MenuBaseSelections> menuSelections = new List<MenuBaseSelections>();

            using(SqlConnection sqlConnection = database.CreateNewSqlConnection(_applicationType))
            {
                sqlConnection.Open();

                using(SqlCommand command = new SqlCommand(QueryFormulaBookMenuAndBaseOptions, sqlConnection))
                {
                    using(SqlDataReader reader = command.ExecuteReader())
                    {

                        while(reader.Read())
                        {
                            int option1Ordinal = reader.GetOrdinal("Option1");
                            int option2Ordinal = reader.GetOrdinal("Option2");
                            int option3Ordinal = reader.GetOrdinal("Option3");
                            int baseNameOrdinal = reader.GetOrdinal("BaseName");
                            int displayNameOrdinal = reader.GetOrdinal("DisplayName");

                            // NULL options become null. BaseName and DisplayName are read
                            // untrimmed, and every base here gets number 0.
                            string option1 = reader.IsDBNull(option1Ordinal) ? null : reader.GetString(option1Ordinal);
                            string option2 = reader.IsDBNull(option2Ordinal) ? null : reader.GetString(option2Ordinal);
                            string option3 = reader.IsDBNull(option3Ordinal) ? null : reader.GetString(option3Ordinal);
                            string baseName = reader.GetString(baseNameOrdinal);
                            string displayName = reader.GetString(displayNameOrdinal);


                            menuSelections.Add(new MenuBaseSelections(option1, option2, option3, new SoldaTix.Paint.Base(baseName, displayName, 0)));
                        }
                    }
                }

                sqlConnection.Close();
            }

            return menuSelections;
        }

        /// <summary>
        /// Returns one Formula per formula of the color and per allowed can size, with pigment
        /// amounts scaled from the formula's native can to that size. Sizes that cannot be scaled
        /// are skipped. The last scaling exception is thrown only when every size of every formula
        /// fails. A color with no formulas returns an empty list.
        /// </summary>
        public IList<PriviDor.Dao.Formula> GetFormulasForFormulaBookColorAndNumber(IDatabase database, string colorName, string colorNumber, bool autoConvert = true)
        {
            List<PriviDor.Dao.Formula> formulas = new List<PriviDor.Dao.Formula>();

            // Read first, on its own connection. It fills _canSizes with every allowed size of
            // this color's formulas, and the GetCanSizeForId call for the native can below relies
            // on that or on an earlier read.
            IDictionary<int, IList<ICanSize>> validCanSizes = GetAvailableCanSizesFor(database, colorName, colorNumber);
            FormulaBookCannotScaleException cannotScaleException = null;
            using (SqlConnection sqlConnection = database.CreateNewSqlConnection(_applicationType))
            {
                sqlConnection.Open();

                // A name and number with no COLORS row makes ExecuteScalar return null, and the
                // int cast then throws.
                int colorID = GetColorIdForNameNumber(sqlConnection, colorName, colorNumber);
                using (SqlCommand command = new SqlCommand(QueryFormulasForColorId, sqlConnection))
                {
                    command.Parameters.Clear();
                    command.Parameters.AddWithValue("@ColorId", colorID);
                    // GetDelimiters opens its own connection, so this connection stays free for
                    // the readers here.
                    IDelimiters delimiters = GetDelimiters(database);
                    // Runs its reader to the end before the formula reader opens. A SqlConnection
                    // without multiple active result sets allows only one open reader at a time,
                    // so the formula loop then looks up pigments in memory.
                    IDictionary<int, IList<IPigmentQuantity>> pigmentQuantitiesForColorId = GetPigmentQuanitiesForColorId(delimiters, colorID, sqlConnection);
                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            int formulaId = reader.GetInt32(reader.GetOrdinal("FormulaId"));
                            IList<IPigmentQuantity> pigmentsForFormula = new List<IPigmentQuantity>();
                            // A formula with no pigment rows keeps an empty list, so it still
                            // produces formulas, each with no pigments.
                            if (pigmentQuantitiesForColorId.Count > 0 && pigmentQuantitiesForColorId.ContainsKey(formulaId))
                                pigmentsForFormula = pigmentQuantitiesForColorId[formulaId];
                            // Throws ApplicationException when the native can size is neither
                            // allowed for some formula of this color nor cached by an earlier
                            // read.
                            ICanSize nativeCanSize = GetCanSizeForId(database, reader.GetInt32(reader.GetOrdinal("NativeCanSizeId")));
                            // Option1 serves as the product line and is read without a NULL check,
                            // while Option2 and Option3 may be NULL.
                            string productLine = reader.GetString(reader.GetOrdinal("Option1")).Trim();

                            string option2 = null, option3 = null;
                            int option2Ordinal = reader.GetOrdinal("Option2");
                            int option3Ordinal = reader.GetOrdinal("Option3");
                            if (!reader.IsDBNull(option2Ordinal))
                                option2 = reader.GetString(option2Ordinal).Trim();
                            if (!reader.IsDBNull(option3Ordinal))
                                option3 = reader.GetString(option3Ordinal).Trim();

                            // The BaseDisplayName alias carries the base's display name.
                            string baseName = reader.GetString(reader.GetOrdinal("BaseDisplayName"));
                            string productName = reader.GetString(reader.GetOrdinal("ProductName"));
                            short messageId = GetMessageId(reader);
                            // validCanSizes has an entry only for formulas with at least one
                            // ALLOWEDCANSIZES row; for any other formula this indexer throws
                            // KeyNotFoundException.
                            IEnumerable<ICanSize> allowedCanSizes = validCanSizes[formulaId];
                            // Every Formula built from this row carries the same mask of all the
                            // formula's allowed sizes.
                            short canSizeBitmask = CreateCanSizeBitMaskFromValidCanSizes(validCanSizes[formulaId]);
                            foreach (var allowedCanSize in allowedCanSizes)
                            {
                                bool canScale;
                                // Each size scales a fresh ObservableCollection copied from the
                                // native list, so every size starts from the native amounts.
                                IList<IPigmentQuantity> scaledPigments = new List<IPigmentQuantity>(ScalingUtility.ScalePigmentCollection(
                                        new ObservableCollection<IPigmentQuantity>(pigmentsForFormula),
                                        nativeCanSize.Volume,
                                        allowedCanSize.Volume, _formulaRoundingSettings.FormulaRounding, out canScale));
                                // Only the most recent failure is kept. It is thrown after the
                                // loops, and only when no formula was produced at all.
                                if (!canScale)
                                {
                                    cannotScaleException = new FormulaBookCannotScaleException(nativeCanSize, allowedCanSize);
                                    continue;
                                }

                                // The float array is empty, and productLine (Option1), option2 and
                                // option3 fill the option slots.
                                PriviDor.Dao.Formula formula = new PriviDor.Dao.Formula(productName, new float[0], canSizeBitmask, scaledPigments, allowedCanSize, baseName, delimiters, messageId, productLine, option2, option3);
                                formulas.Add(formula);
                            }
                        }
                    }
                }
                sqlConnection.Close();
            }

            if(formulas.Count == 0 && cannotScaleException != null) throw cannotScaleException;

            return formulas;
        }

        /// <summary>
        /// Reads every pigment row of every formula of a color and groups them into one list per
        /// FormulaId, in colorant name order within each list. Runs on the caller's open connection
        /// and closes its reader before returning.
        /// </summary>
        private IDictionary<int, IList<IPigmentQuantity>> GetPigmentQuanitiesForColorId(IDelimiters delimiters, int colorID, SqlConnection sqlConnection)
        {
            Dictionary<int, IList<IPigmentQuantity>> pigmentQuanitiesForAllFormulasForColor = new Dictionary<int, IList<IPigmentQuantity>>();
            using (SqlCommand command = new SqlCommand(QueryPigmentQuantitiesForColorId, sqlConnection))
            {
                command.Parameters.Clear();
                command.Parameters.AddWithValue("@ColorId", colorID);

                using (SqlDataReader reader = command.ExecuteReader())
                {

                    while (reader.Read())
                    {
                        int r = reader.GetInt32(reader.GetOrdinal("R"));
                        int g = reader.GetInt32(reader.GetOrdinal("G"));
                        int b = reader.GetInt32(reader.GetOrdinal("B"));
                        int formulaId = reader.GetInt32(reader.GetOrdinal("FormulaId"));

                        Color color = Color.Empty;

                        bool isColorSquareVisible = false;
                        // A negative component marks a colorant without a display color: RGB stays
                        // Color.Empty and the color square is hidden. A component above 255 makes
                        // Color.FromArgb throw ArgumentException.
                        if (r >= 0 && g >= 0 && b >= 0)
                        {
                            color = Color.FromArgb(r, g, b);
                            isColorSquareVisible = true;
                        }

                        PigmentQuantity pigmentQuantity = new PigmentQuantity
                                                    {
                                                        PigmentName = reader.GetString(reader.GetOrdinal("ColorantName")).Trim(),
                                                        MajorAmount = reader.GetInt32(reader.GetOrdinal("MajorAmount")),
                                                        MinorAmount = reader.GetInt32(reader.GetOrdinal("MinorAmount")),
                                                        SubMinorAmount = reader.GetInt32(reader.GetOrdinal("SubMinorAmount")),
                                                        SubSubMinorAmount = reader.GetInt32(reader.GetOrdinal("SubSubMinorAmount")),
                                                        RGB = color,
                                                        ARGB = ColorTranslator.ToHtml(color),
                                                        Delimiters = delimiters,
                                                        IsColorSquareVisible = isColorSquareVisible
                                                    };
                        // The volume is worked out from the parts, which scaling starts from.
                        pigmentQuantity.Amount = pigmentQuantity.CalculateVolumeFromParts();

                        IList<IPigmentQuantity> pigmentQuanitiesForFormula;
                        // The first row of a formula creates its list, and later rows append to
                        // it. Example: rows for formulas 7, 7 and 9 give {7: two pigments, 9: one
                        // pigment}.
                        if (pigmentQuanitiesForAllFormulasForColor.ContainsKey(formulaId))
                        {
                            pigmentQuanitiesForFormula = pigmentQuanitiesForAllFormulasForColor[formulaId];
                        }
                        else
                        {
                            pigmentQuanitiesForFormula = new List<IPigmentQuantity>();
                            pigmentQuanitiesForAllFormulasForColor[formulaId] = pigmentQuanitiesForFormula;
                        }
                        pigmentQuanitiesForFormula.Add(pigmentQuantity);
                    }
                }
            }
            return pigmentQuanitiesForAllFormulasForColor;
        }

        /// <summary>
        /// Looks up a can size only in _canSizes and never queries. The key combines the database
        /// with CanSizeId, so equal ids from different databases stay apart.
        /// </summary>
        private ICanSize GetCanSizeForId(IDatabase database, int canSizeId)
        {
            UniqueCanSizeId id = new UniqueCanSizeId { Database = database, CanSizeId = canSizeId };

            if (_canSizes.ContainsKey(id))
            {
                return _canSizes[id];
            }

            throw new ApplicationException("Make sure Dictionary _canSizes is populated");
        }

        /// <summary>
        /// Sets bit canSize.Number for each size and ORs the bits together. Example: Numbers 0, 2
        /// and 3 give 1 | 4 | 8 = 13. The short cast keeps only the low 16 bits of the result.
        /// </summary>
        private static short CreateCanSizeBitMaskFromValidCanSizes(IEnumerable<ICanSize> canSizes)
        {
            return (short)canSizes.Aggregate(0, (current, canSize) => current | (1 << canSize.Number));
        }

        /// <summary>
        /// Maps each FormulaId of a color to its allowed can sizes, in the order the rows arrive.
        /// Every row also passes through CreateCanSizeFromReader, so all of these sizes land in
        /// _canSizes. The using block closes the connection.
        /// </summary>
        private IDictionary<int, IList<ICanSize>> GetAvailableCanSizesFor(IDatabase database, string colorName, string colorNumber)
        {
            IDictionary<int, IList<ICanSize>> availableCanSizes = new Dictionary<int, IList<ICanSize>>();
            using (SqlConnection sqlConnection = database.CreateNewSqlConnection(_applicationType))
            {
                sqlConnection.Open();

                using(SqlCommand command = new SqlCommand(QueryAllowedCanSizesForFormulasFromColorNameAndNumber, sqlConnection))
                {
                    command.Parameters.Clear();
                    command.Parameters.AddWithValue("@ColorName", colorName);
                    command.Parameters.AddWithValue("@ColorNumber", colorNumber);

                    using(SqlDataReader reader = command.ExecuteReader())
                    {
                        while(reader.Read())
                        {
                            int formulaId = reader.GetInt32(reader.GetOrdinal("FormulaId"));
                            IList<ICanSize> canSizes;
                            if(availableCanSizes.ContainsKey(formulaId))
                            {
                                canSizes = availableCanSizes[formulaId];
                            }
                            else
                            {
                                canSizes = new List<ICanSize>();
                                availableCanSizes[formulaId] = canSizes;
                            }
                            canSizes.Add(CreateCanSizeFromReader(database, reader));
                        }
                    }
                }
            }

            return availableCanSizes;
        }

        /// <summary>
        /// Runs on the caller's connection. ExecuteScalar returns the first ColorId, and a missing
        /// color gives null, which the int cast rejects with an exception.
        /// </summary>
        private int GetColorIdForNameNumber(SqlConnection sqlConnection, string colorName, string colorNumber)
        {
            using (SqlCommand command = new SqlCommand(QueryColorIdFromColorNameAndNumber, sqlConnection))
            {
                command.Parameters.Clear();

                command.Parameters.AddWithValue("@ColorName", colorName);
                command.Parameters.AddWithValue("@ColorNumber", colorNumber);

                int colorId = (int)command.ExecuteScalar();
                return colorId;
            }
        }

        /// <summary>
        /// MessageId is stored as text and parsed to a short. NULL, non-numeric text or a value
        /// outside the short range all give 0; for example, 12 gives 12 and 40000 gives 0.
        /// </summary>
        private short GetMessageId(SqlDataReader reader)
        {
            short messageId = 0;

            int messageIdOrdinal = reader.GetOrdinal("MessageId");
            if (!reader.IsDBNull(messageIdOrdinal))
            {
                if (!short.TryParse(reader.GetString(messageIdOrdinal), out messageId))
                {
                    messageId = 0;
                }
            }

            return messageId;
        }

        public IList<IColorItem> GetColorsItemsFormulasForFormulaBook(IDatabase database, out IDictionary<IColorItem, IList<PriviDor.Dao.Formula>> formulas, out int totalNumberFormulas)
        {
            throw new ApplicationException("This method is only implemented by the Garrovia Formula book dao");
        }

        /// <summary>
        /// Forwards GetFormulaFor to its internal version, using the database for the given partnumber.
        /// </summary>
        public PriviDor.Dao.Formula GetFormulaFor(string databasePartNumber, string colorName, string colorNumber, string productLine, string canSize)
        {
            return GetFormulaFor(GetDatabaseForPartNumber(databasePartNumber), colorName, colorNumber, productLine, canSize);
        }
        
        /// <summary>
        /// Get the information for a formula. This includes the options available for this formula, the base, the message and the pigment quantities.
        /// </summary>
        private PriviDor.Dao.Formula GetFormulaFor(IDatabase database, string colorName, string colorNumber, string productLine, string canSize)
        {
            // Delimiters are read on their own connection before this method's connection opens.
            IDelimiters delimiters = GetDelimiters(database);

            using (SqlConnection sqlConnection = database.CreateNewSqlConnection(_applicationType))
            {
                sqlConnection.Open();

                // The color id is resolved first, so a missing color throws here before any
                // formula is read.
                int colorID = GetColorIdForNameNumber(sqlConnection, colorName, colorNumber);

                using (SqlCommand command = new SqlCommand(QueryFormulasForColorAndProduct, sqlConnection))
                {
                    command.Parameters.Clear();
                    command.Parameters.AddWithValue("@ColorId", colorID);
                    command.Parameters.AddWithValue("@ProductName", productLine);

                    // Resolved before the formula reader opens, because this connection can run
                    // only one reader at a time.
                    int canSizeID = GetCanSizeIDForName(sqlConnection, canSize);
                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        // When the product line has no formula for this color, an empty formula is
                        // returned for the requested size, with the message id looked up
                        // separately. GetCanSizeForId here relies on an earlier read having cached
                        // that size for the database.
                        if (!reader.Read())
                        {
                            // The reader is closed so that GetMessageIdFor can run a new command
                            // on the same connection.
                            reader.Close();
                            return new PriviDor.Dao.Formula(productLine, new float[0], 0, new List<IPigmentQuantity>(), GetCanSizeForId(database, canSizeID), "", delimiters, GetMessageIdFor(sqlConnection, colorID, productLine), new List<string>());
                        }

                        // Only the first formula row, in ProductLineIndex order, is used.
                        int formulaID = reader.GetInt32(reader.GetOrdinal("FormulaId"));
                        int nativeCanSizeId = reader.GetInt32(reader.GetOrdinal("NativeCanSizeId"));
                        string sqlProductName = reader.GetString(reader.GetOrdinal("ProductName"));
                        string baseName = reader.GetString(reader.GetOrdinal("BaseName"));
                        int option1Ordinal = reader.GetOrdinal("Option1");
                        int option2Ordinal = reader.GetOrdinal("Option2");
                        int option3Ordinal = reader.GetOrdinal("Option3");
                        string option1 = reader.IsDBNull(option1Ordinal) ? null : reader.GetString(option1Ordinal);
                        string option2 = reader.IsDBNull(option2Ordinal) ? null : reader.GetString(option2Ordinal);
                        string option3 = reader.IsDBNull(option3Ordinal) ? null : reader.GetString(option3Ordinal);
                        short messageId = GetMessageId(reader);
                        // Closed before the pigment and can size queries, which need the same
                        // connection.
                        reader.Close();

                        IList<IPigmentQuantity> pigmentQuanitiesForFormula = GetPigmentQuanitiesForFormula(sqlConnection, formulaID, delimiters);

                        // This read also caches the formula's allowed sizes, so the
                        // GetCanSizeForId calls below can find the requested size.
                        IList<ICanSize> availableCanSizes = new List<ICanSize>(GetAvailableCanSizesFor(database, sqlConnection, formulaID));

                        short canSizeBitmask = CreateCanSizeBitMaskFromValidCanSizes(availableCanSizes);

                        ICanSize nativeCanSize = GetCanSizeForId(database, nativeCanSizeId);
                        ICanSize requestedCanSize;
                        // The requested size must be allowed for this formula, matched by name;
                        // otherwise a plain Exception is thrown that names the size.
                        if (availableCanSizes.Any(allowedCanSize => allowedCanSize.Name == canSize))
                        {
                            requestedCanSize = GetCanSizeForId(database, canSizeID);
                        }
                        else
                        {
                            throw new Exception(string.Format("The can size [{0}] is not available for this formula", canSize));
                        }

                        // Scaling happens in GetFormula, which throws
                        // FormulaBookCannotScaleException if the amounts cannot reach the
                        // requested size.
                        return GetFormula(delimiters, pigmentQuanitiesForFormula, requestedCanSize, nativeCanSize, sqlProductName, baseName, messageId, option1, option2, option3, canSizeBitmask);
                    }
                }
            }
        }

        /// <summary>
        /// Runs on the caller's connection; an unknown can name gives null, and the int cast then
        /// throws.
        /// </summary>
        private static int GetCanSizeIDForName(SqlConnection sqlConnection, string canSize)
        {
            using (SqlCommand command = new SqlCommand(QueryCanSizeIdFromCanName, sqlConnection))
            {
                command.Parameters.Clear();
                command.Parameters.AddWithValue("@CanName", canSize);
                int canSizeID = (int)command.ExecuteScalar();
                return canSizeID;
            }
        }

        /// <summary>
        /// Scales the native pigments to the requested size and wraps them in a Formula with an
        /// empty float array.
        /// </summary>
        private PriviDor.Dao.Formula GetFormula(IDelimiters delimiters, IList<IPigmentQuantity> pigmentQuanitiesForFormula, ICanSize requestedCanSize, ICanSize nativeCanSize, string productName, string baseName, short messageId, string option1, string option2, string option3, short canSizeBitmask)
        {
            IList<IPigmentQuantity> scaledPigments = GetScaledPigments(pigmentQuanitiesForFormula, nativeCanSize, requestedCanSize);
            return new PriviDor.Dao.Formula(productName, new float[0], canSizeBitmask, scaledPigments, requestedCanSize, baseName, delimiters, messageId, option1, option2, option3);
        }

        /// <summary>
        /// Scales pigment amounts from the native can volume to the selected one. The same size
        /// returns the native list unchanged. Otherwise WillCanSizeScale is checked first and
        /// ScalePigmentCollection's own flag second, and either failure throws
        /// FormulaBookCannotScaleException naming both sizes.
        /// </summary>
        private IList<IPigmentQuantity> GetScaledPigments(IList<IPigmentQuantity> nativePigmentQuantities, ICanSize nativeCanSize, ICanSize selectedCanSize)
        {
            if (nativeCanSize.Equals(selectedCanSize))
            {
                return nativePigmentQuantities;
            }

            if (!ScalingUtility.WillCanSizeScale(nativePigmentQuantities, nativeCanSize.Volume, selectedCanSize.Volume, _formulaRoundingSettings.FormulaRounding))
            {
                throw new FormulaBookCannotScaleException(nativeCanSize, selectedCanSize);
            }

            bool canScale;
            var scaledPigments = ScalingUtility.ScalePigmentCollection(nativePigmentQuantities, nativeCanSize.Volume, selectedCanSize.Volume, _formulaRoundingSettings.FormulaRounding, out canScale);
            if (!canScale)
            {
                throw new FormulaBookCannotScaleException(nativeCanSize, selectedCanSize);
            }
            return new List<IPigmentQuantity>(scaledPigments);
        }

        /// <summary>
        /// Lists one formula's allowed can sizes on the caller's connection, and every row also
        /// registers its size in _canSizes.
        /// </summary>
        private IEnumerable<ICanSize> GetAvailableCanSizesFor(IDatabase database, SqlConnection sqlConnection, int formulaID)
        {
            IList<ICanSize> availableCanSizes = new List<ICanSize>();
            using (SqlCommand command = new SqlCommand(QueryAvailableCanSizesFromFormulaId, sqlConnection))
            {
                command.Parameters.Clear();
                command.Parameters.AddWithValue("@FormulaId", formulaID);

                using (SqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        availableCanSizes.Add(CreateCanSizeFromReader(database, reader));
                    }
                }
            }
            return availableCanSizes;
        }

        /// <summary>
        /// Applies the same pigment mapping as GetPigmentQuanitiesForColorId, but for a single
        /// formula and without grouping.
        /// </summary>
        private IList<IPigmentQuantity> GetPigmentQuanitiesForFormula(SqlConnection sqlConnection, int formulaID, IDelimiters delimiters)
        {
            IList<IPigmentQuantity> pigmentQuanitiesForAllFormulasForColor = new List<IPigmentQuantity>();
            using (SqlCommand command = new SqlCommand(QueryPigmentQuantitiesForFormulaId, sqlConnection))
            {
                command.Parameters.Clear();
                command.Parameters.AddWithValue("@FormulaId", formulaID);

                using (SqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        int r = reader.GetInt32(reader.GetOrdinal("R"));
                        int g = reader.GetInt32(reader.GetOrdinal("G"));
                        int b = reader.GetInt32(reader.GetOrdinal("B"));
                        Color color = Color.Empty;
                        bool isColorSquareVisible = false;
                        if (r >= 0 && g >= 0 && b >= 0)
                        {
                            color = Color.FromArgb(r, g, b);
                            isColorSquareVisible = true;
                        }
                        PigmentQuantity pigmentQuantity = new PigmentQuantity
                                                                {
                                                                    PigmentName = reader.GetString(reader.GetOrdinal("ColorantName")).Trim(),
                                                                    MajorAmount = reader.GetInt32(reader.GetOrdinal("MajorAmount")),
                                                                    MinorAmount = reader.GetInt32(reader.GetOrdinal("MinorAmount")),
                                                                    SubMinorAmount = reader.GetInt32(reader.GetOrdinal("SubMinorAmount")),
                                                                    SubSubMinorAmount = reader.GetInt32(reader.GetOrdinal("SubSubMinorAmount")),
                                                                    RGB = color,
                                                                    ARGB = ColorTranslator.ToHtml(color),
                                                                    Delimiters = delimiters,
                                                                    IsColorSquareVisible = isColorSquareVisible
                                                                };
                        // The volume is worked out from the parts, which scaling starts from.
                        pigmentQuantity.Amount = pigmentQuantity.CalculateVolumeFromParts();
                        pigmentQuanitiesForAllFormulasForColor.Add(pigmentQuantity);
                    }
                }
            }
            return pigmentQuanitiesForAllFormulasForColor;
        }

        /// <summary>
        /// Returns the message id of the first formula of the color in the product line, or 0 when
        /// there is none; GetMessageId applies the same parsing rules.
        /// </summary>
        private short GetMessageIdFor(SqlConnection sqlConnection, int colorId, string productLine)
        {
            using (SqlCommand command = new SqlCommand(QueryMessageIdFromProductLineAndColor, sqlConnection))
            {
                command.Parameters.Clear();
                command.Parameters.AddWithValue("@ProductName", productLine);
                command.Parameters.AddWithValue("@ColorId", colorId);

                using (SqlDataReader reader = command.ExecuteReader())
                {
                    if (!reader.Read())
                    {
                        return 0;
                    }

                    return GetMessageId(reader);
                }
            }
        }

        /// <summary>
        /// Reads a fandeck's colors, first attaching its database when the server does not list it
        /// as attached. GetFandeckColorsForFandeck builds its whole list before returning, so the
        /// finally block detaches only after every row is read. Only a database attached here is
        /// detached.
        /// </summary>
        private IEnumerable<SoldaTix.Fandeck.FandeckColor> GetFandeckColorsForFandeckAttachIfNecessary(IDatabase fandeckDatabase)
        {
            string connectionString = SqlConnectionProvider.GetConnectionString(_applicationType);
            bool attached = false;
            if (!DatabaseUtility.IsDatabaseAttached(connectionString, fandeckDatabase.SqlServerDatabaseName()))
            {
                fandeckDatabase.Attach(_applicationType);
                attached = true;
            }
            try
            {
                return GetFandeckColorsForFandeck(fandeckDatabase);
            }
            finally
            {
                if (attached)
                {
                    fandeckDatabase.Detach(_applicationType);
                }
            }
        }

        /// <summary>
        /// Gets one copy of all the colors in the database. 
        /// </summary>
        /// <param name="database"></param>
        /// <returns></returns>
        public IList<IColorItem> GetColorsItemsForFormulaBook(IDatabase database)
        {
            List<IColorItem> colorItems = new List<IColorItem>();
            // Unlike the designator search, linked fandecks are read through the
            // attach-if-necessary path, so detached fandecks can still supply colors.
            var linkedFandecks = _linker.GetFandecksLinkedToFormulaBook(_fandeckDatabaseList, database);
            var fandeckDBstoColors = linkedFandecks.ToDictionary(fandeck => fandeck, fandeck => GetFandeckColorsForFandeckAttachIfNecessary(fandeck).ToList());
            using (SqlConnection sqlConnection = database.CreateNewSqlConnection(_applicationType))
            {
                sqlConnection.Open();

                using (SqlCommand command = new SqlCommand(QueryColorItemsForFormulaBook, sqlConnection))
                {
                    // Errors while reading are logged and swallowed, so a failure partway through
                    // returns the items built until then instead of throwing.
                    try
                    {
                        using (SqlDataReader reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                string name = reader.GetString(reader.GetOrdinal("ColorName")).Trim();
                                string number = reader.GetString(reader.GetOrdinal("ColorNumber")).Trim();
                                // GetLinkedFandeckColor uses First, so a link to a color absent
                                // from the fandeck throws, and the catch above ends the loop at
                                // that point.
                                var linkedFandeckColor = GetLinkedFandeckColor(database, name, number, linkedFandecks, fandeckDBstoColors);
                                Color color = Color.Empty;
                                LCh lCh = null;
                                ReflectanceSet reflectanceSet = null;
                                // Colors with no linked fandeck color keep Color.Empty, a null LCh
                                // and no reflectance set.
                                if (linkedFandeckColor != null)
                                {
                                    color = linkedFandeckColor.RGBColor;
                                    lCh = linkedFandeckColor.LCh;
                                    reflectanceSet = linkedFandeckColor.GetReflectanceSet();
                                }
                                // The database name fills the collection slot and the bar code
                                // slot stays empty, following the argument order that
                                // AddColorToResultsList uses.
                                IColorItem colorItem = new ColorItem(name, number, color, lCh, database.Name, database.Part, "", database.Type, reflectanceSet);
                                colorItems.Add(colorItem);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Error("GetColorsItemsForFormulaBook: ", ex);
                    }
                }

                sqlConnection.Close();
            }

            return colorItems;
        }

        /// <summary>
        /// Returns the fandeck color from the first linked fandeck that has a link for this name
        /// and number, or null when no fandeck does or none are linked. Unlike GetFormulaBookColor,
        /// it stops at the first link and uses First, which throws if that fandeck lacks the linked
        /// color.
        /// </summary>
        private SoldaTix.Fandeck.FandeckColor GetLinkedFandeckColor(IDatabase database, string name, string number, List<IDatabase> linkedFandecks, Dictionary<IDatabase, List<SoldaTix.Fandeck.FandeckColor>> fandeckDBstoColors)
        {
            if (linkedFandecks == null || !linkedFandecks.Any()) 
                return null;

            foreach (IDatabase linkedFandeck in linkedFandecks)
            {
                string linkID = null;
                string linkName = null;
                _linker.GetFandeckLinkToNumberForFormulaBookNumber(linkedFandeck, database, name, number, ref linkID, ref linkName);

                if (!StringUtils.IsEmpty(linkID))
                {
                    return fandeckDBstoColors[linkedFandeck].First(color => color.Name == linkName && color.Number == linkID);
                }
            }
            return null;
        }

        /// <summary>
        /// Gets the formula message for the given message ID <seealso cref="GetFormulasForFormulaBookColorAndNumber"/>
        /// </summary>
        public string GetFormulaMessage(string databasePartNumber, short messageID)
        {
            return GetFormulaMessage(GetDatabaseForPartNumber(databasePartNumber), messageID);
        }

        /// <summary>
        /// Gets the formula message for the given message ID <seealso cref="GetFormulasForFormulaBookColorAndNumber"/>
        /// </summary>
        public string GetFormulaMessage(IDatabase database, short messageID)
        {
            // A missing holder triggers one load attempt. If the factory returns null nothing is
            // stored, so the load is retried on every later call for that database.
            if (!HasCustomMessageHolder(database))
            {
                LoadCustomMessageHolder(database);
            }

            // Returns an empty string when there is no holder or the holder has no message with
            // this id.
            if (HasCustomMessageHolder(database) && _databasesToCustomMessageHolders[database].HasMessage(messageID))
            {
                return _databasesToCustomMessageHolders[database].GetMessage(messageID);
            }

            return "";
        }

        private void LoadCustomMessageHolder(IDatabase database)
        {
            // The holder is built from the database's folder path, not from a query.
            ICustomMessageHolder holder = _customMessageFactory.CreateCustomMessageHolder(database.Path);
            if (holder != null)
            {
                _databasesToCustomMessageHolders.Add(database, holder);
            }
        }

        private bool HasCustomMessageHolder(IDatabase database)
        {
            return _databasesToCustomMessageHolders.ContainsKey(database);
        }

        /// <summary>
        /// Gets the delimiters for database.
        /// </summary>
        /// <param name="database">The database.</param>
        /// <returns></returns>
        public IDelimiters GetDelimiters(IDatabase database)
        {
            Delimiters delimiter;
            using (SqlConnection sqlConnection = database.CreateNewSqlConnection(_applicationType))
            {
                sqlConnection.Open();

                using (SqlCommand command = new SqlCommand(QueryGetDelimiters, sqlConnection))
                {
                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        // Only the first delimiter row is read; an empty table makes the following
                        // reads throw because no row is present.
                        reader.Read();
                        DelimiterUnit major = GetDelimiterUnitFromReader("Major", reader);
                        DelimiterUnit minor = GetDelimiterUnitFromReader("Minor", reader);
                        DelimiterUnit submini = GetDelimiterUnitFromReader("SubMinor", reader);
                        DelimiterUnit subsubmini = GetDelimiterUnitFromReader("SubSubMinor", reader);

                        int terminationStringOrdinal = reader.GetOrdinal("TerminationString");
                        string termination = reader.GetString(terminationStringOrdinal).Trim();
                        // The database's path, part and version are copied into the delimiters
                        // together with the four units and the trimmed termination string.
                        delimiter = new Delimiters(major, minor, submini, subsubmini, database.Path, termination, database.Part, database.Version);
                    }
                }

                sqlConnection.Close();
            }
            return delimiter;
        }

        /// <summary>
        /// Reads one delimiter level's columns, whose names are the level followed by Unit, Prefix,
        /// Suffix or Title. Example: Minor reads MinorUnit, MinorPrefix, MinorSuffix and
        /// MinorTitle.
        /// </summary>
        private DelimiterUnit GetDelimiterUnitFromReader(string unitLevel, SqlDataReader reader)
        {
            int unitOrdinal = reader.GetOrdinal(unitLevel + "Unit");
            int prefixOrdinal = reader.GetOrdinal(unitLevel + "Prefix");
            int suffixOrdinal = reader.GetOrdinal(unitLevel + "Suffix");
            int titleOrdinal = reader.GetOrdinal(unitLevel + "Title");

            // MajorUnit is read as a double column and the other levels' units as decimal columns,
            // each converted to float; the level comparison ignores case.
            float unit = unitLevel.ToLower() == "major" ? Convert.ToSingle(reader.GetDouble(unitOrdinal)) : Convert.ToSingle(reader.GetDecimal(unitOrdinal));
            return new DelimiterUnit(reader.GetString(titleOrdinal).Trim(), unit, reader.GetString(prefixOrdinal).Trim(), reader.GetString(suffixOrdinal).Trim());
        }

        /// <summary>
        /// Returns the cached reader for the database, creating it on first use. The barcode set
        /// takes effect only on that first call, so later calls with a different set get the first
        /// reader. A NullBaseBarcodeReader is returned, uncached, only when the database still has
        /// no entry after loading.
        /// </summary>
        public IBaseBarcodeReader GetBaseBarcodeReader(IDatabase database, string selectedBarCodeSet)
        {
            if (!HasBaseBarcodeReader(database))
            {
                LoadBaseBarcodeReader(database, selectedBarCodeSet);
            }

            if(!HasBaseBarcodeReader(database))
            {
                IBaseBarcodeReader baseReader = new NullBaseBarcodeReader();
                return baseReader;
            }
            return _databasesToBaseBarcodeReader[database];
        }

        private bool HasBaseBarcodeReader(IDatabase database)
        {
            return _databasesToBaseBarcodeReader.ContainsKey(database);
        }

        /// <summary>
        /// Counts UPC values in the default set or in a named set. Any exception is logged as a
        /// warning and reported as false.
        /// </summary>
        private bool IsBarcodesAvailable(IDatabase database, string setName)
        {
            try
            {
                // The query ends with where, so BuildIsBarcodesAvailableSql must supply the
                // condition with a leading space.
                const string query = "SELECT COUNT(*) FROM UPCSET INNER JOIN UPCVALUES ON UPCSET.SetId = UPCVALUES.SetId where";
                string additional = BuildIsBarcodesAvailableSql(setName);

                using (SqlConnection sqlConnection = database.CreateNewSqlConnection(_applicationType))
                {
                    sqlConnection.Open();
                    using(SqlCommand command = new SqlCommand(query + additional, sqlConnection))
                    {
                        // The parameter is added only for a named set, matching the SQL, which
                        // uses @SetName only in that case.
                        if (setName != DefaultBarcodeSetName)
                        {
                            command.Parameters.AddWithValue("SetName", setName);
                        }

                        int count = (int)command.ExecuteScalar();
                        return count > 0;
                    }
                }
            }
            catch(Exception e)
            {
                Log.Warn(string.Format("IsBarcodesAvailable query resulted in Exception [{0}]", e.Message));
                return false;
            }
        }

        private static string BuildIsBarcodesAvailableSql(string setName)
        {
            string additional = " IsDefault = 'Y'";
            if (setName != DefaultBarcodeSetName)
            {
                additional = " SetName = @SetName";
            }
            return additional;
        }

        private void LoadBaseBarcodeReader(IDatabase database, string selectedBarCodeSet)
        {
            // Availability is tested with Strings.Default, while the chosen set goes only to the
            // SQL reader. When the test is false, the database is cached with a
            // NullBaseBarcodeReader and is never retested by this instance.
            _databasesToBaseBarcodeReader.Add(database, IsBarcodesAvailable(database, Strings.Default) ? _baseBarcodeReaderFactory.CreateSQLBaseBarCodeReader(database, SqlConnectionProvider.GetConnectionString(_applicationType), selectedBarCodeSet) : new NullBaseBarcodeReader() as IBaseBarcodeReader);
        }

        public string GetProductNameForSelections(IDatabase database, IList<string> selections)
        {
            return GetProductLinesForFormulaBook(database).GetProductNameFor(selections);
        }

        public IList<string> GetSelectionsForProductName(IDatabase database, string productName)
        {
            return GetProductLinesForFormulaBook(database).GetSelectionsForProductName(productName);
        }

        /// <summary>
        /// Returns the bases of the whole database numbered from 0 in BaseId order; the using block
        /// closes the connection on return.
        /// </summary>
        public List<IBase> GetBasesForDatabase(IDatabase database)
        {
            using (SqlConnection sqlConnection = database.CreateNewSqlConnection(_applicationType))
            {

                sqlConnection.Open();

                List<IBase> bases = new List<IBase>();

                int number = 0;
                using (SqlCommand command = new SqlCommand(QueryGetBasesForDatabase, sqlConnection))
                {
                    using (SqlDataReader reader = command.ExecuteReader())
                    {

                        while (reader.Read())
                        {
                            int baseNameOrdinal = reader.GetOrdinal("BaseName");
                            int displayNameOrdinal = reader.GetOrdinal("DisplayName");

                            bases.Add(new SoldaTix.Paint.Base(reader.GetString(baseNameOrdinal).Trim(), reader.GetString(displayNameOrdinal).Trim(), number++));
                        }
                    }
                }

                return bases.ToList();
            }
        }

        /// <summary>
        /// Returns the bases behind one product name, one per product line row, numbered from 0 in
        /// ProductLineId order.
        /// </summary>
        public List<IBase> GetBasesForDatabase(IDatabase database, string productName)
        {
            using (SqlConnection sqlConnection = database.CreateNewSqlConnection(_applicationType))
            {
                sqlConnection.Open();

                List<IBase> bases = new List<IBase>();

                int number = 0;

                using (SqlCommand command = new SqlCommand(QueryGetBasesForDatabaseFromProductName, sqlConnection))
                {
                    command.Parameters.Clear();
                    command.Parameters.AddWithValue("@ProductName", productName);
                    using (SqlDataReader reader = command.ExecuteReader())
                    {

                        while (reader.Read())
                        {
                            int baseNameOrdinal = reader.GetOrdinal("BaseName");
                            int displayNameOrdinal = reader.GetOrdinal("DisplayName");

                            bases.Add(new SoldaTix.Paint.Base(reader.GetString(baseNameOrdinal).Trim(), reader.GetString(displayNameOrdinal).Trim(), number++));
                        }
                    }
                }

                return bases.ToList();
            }
        }

        /// <summary>
        /// Writes the database object's name, part number and version into the database information
        /// table inside a transaction. The UPDATE has no WHERE, so every row of that table receives
        /// these values.
        /// </summary>
        public void UpdateDatabaseInformation(IDatabase database)
        {
            using(SqlConnection sqlConnection = database.CreateNewSqlConnection(_applicationType))
            {
                sqlConnection.Open();

                using(SqlCommand command = sqlConnection.CreateCommand())
                {

                    SqlTransaction transaction = sqlConnection.BeginTransaction();

                    command.Transaction = transaction;

                    command.CommandText =
                "UPDATE MATCHRITEDATABASE set DatabaseName=@DatabaseName,DatabasePartNumber=@DatabasePartNumber,DatabaseVersion=@DatabaseVersion ";

                    command.Parameters.Clear();
                    command.Parameters.AddWithValue("@DatabaseName", database.Name);
                    command.Parameters.AddWithValue("@DatabasePartNumber", database.Part);
                    command.Parameters.AddWithValue("@DatabaseVersion", database.Version);

                    // The connection was opened above, so this branch runs only if it has closed
                    // since; it logs a warning before reopening.
                    if (command.Connection.State == System.Data.ConnectionState.Closed)
                    {
                        Log.Warn("Connection was closed. Trying to open.");
                        command.Connection.Open();
                    }

                    command.ExecuteNonQuery();

                    // If ExecuteNonQuery throws, Commit is not reached and the transaction is left
                    // uncommitted when the connection is disposed.
                    transaction.Commit();
                }

                sqlConnection.CloseIgnoreException();
            }
        }

        /// <summary>
        /// Gets the reflectance values for the given color collection item.
        /// </summary>
        public IReflectanceSet GetReflectanceSetForColor(IColorCollectionItem colorCollectionItem)
        {
            // The collection item's part number selects the database, through
            // GetDatabaseForPartNumber.
            IDatabase database = GetDatabaseForPartNumber(colorCollectionItem.PaintDatabasePartNumber);

            // Reads and converts every color of the item's collection, then picks the one with a
            // matching name and number, so the cost grows with the size of the collection.
            IColorItem colorItem = GetColorItemsForColorCollection(database, colorCollectionItem.ColorCollection).FirstOrDefault(item => item.Name == colorCollectionItem.Name && item.Number == colorCollectionItem.Number);
            // A color that is not found yields an empty ReflectanceSet rather than null.
            if (colorItem == null) return new ReflectanceSet(null, null);

            return colorItem.Reflectances;
        }

        /// <summary>
        /// Builds up to three option categories from PRODUCTLINES. With a color number, only the
        /// first product line of some formula of that color is read, so each category holds at most
        /// one option. With null, all product lines are read and each category lists its distinct
        /// non-empty values.
        /// </summary>
        public List<Category> GetOptionCategoriesForFormulaBook(IDatabase database, string colorNumber)
        {
            List<Category> categoryList = new List<Category>();

            using (SqlConnection sqlConnection = database.CreateNewSqlConnection(_applicationType))
            {
                sqlConnection.Open();
                string query = "select Option1, Option2, Option3, Option4, ProductName from PRODUCTLINES";

                if (colorNumber != null)
                {
                    query = "select top(1) Option1, Option2, Option3, Option4, ProductName from COLORS INNER JOIN FORMULAS ON COLORS.ColorId = FORMULAS.ColorId INNER JOIN PRODUCTLINES ON FORMULAS.ProductLineId = PRODUCTLINES.ProductLineId WHERE (COLORS.ColorNumber = @ColorNumber)";
                }


                using (SqlCommand command = new SqlCommand(query, sqlConnection))
                {

                    if (colorNumber != null)
                    {
                        command.Parameters.AddWithValue("@ColorNumber", colorNumber);
                    }
                    List<string> option1 = new List<string>();
                    List<string> option2 = new List<string>();
                    List<string> option3 = new List<string>();

                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        int option1Ordinal = reader.GetOrdinal("Option1");
                        int option2Ordinal = reader.GetOrdinal("Option2");
                        int option3Ordinal = reader.GetOrdinal("Option3");

                        while (reader.Read())
                        {
                            string optionOne = (reader.IsDBNull(option1Ordinal) ? null : reader.GetString(option1Ordinal).Trim());
                            string optionTwo = (reader.IsDBNull(option2Ordinal) ? null : reader.GetString(option2Ordinal).Trim());
                            string optionThree = (reader.IsDBNull(option3Ordinal) ? null : reader.GetString(option3Ordinal).Trim());

                            // Trimmed values are kept once each, in first-seen order; null and
                            // empty values are skipped.
                            if (!StringUtils.IsEmpty(optionOne) && !option1.Contains(optionOne))
                            {
                                option1.Add(optionOne);
                            }
                            if (!StringUtils.IsEmpty(optionTwo) && !option2.Contains(optionTwo))
                            {
                                option2.Add(optionTwo);
                            }
                            if (!StringUtils.IsEmpty(optionThree) && !option3.Contains(optionThree))
                            {
                                option3.Add(optionThree);
                            }
                        }
                    }

                    // A category is added only when it has options, so in a database with no
                    // Option1 values the list starts with Option 2 at index 0.
                    if (option1.Any())
                    {
                        categoryList.Add(new Category("Option 1", ECategoryType.Category0, new List<Option>(option1.Select(option => new Option(option, option)))));
                    }
                    if (option2.Any())
                    {
                        categoryList.Add(new Category("Option 2", ECategoryType.Category1, new List<Option>(option2.Select(option => new Option(option, option)))));
                    }
                    if (option3.Any())
                    {
                        categoryList.Add(new Category("Option 3", ECategoryType.Category2, new List<Option>(option3.Select(option => new Option(option, option)))));
                    }

                }

                sqlConnection.Close();
            }

            return categoryList;
        }

        /// <summary>
        /// Returns the options for the next unanswered menu level. The query keeps the selected
        /// color's product lines that match the answered levels, and the result is the category at
        /// index selections.Count. Example: selections [Interior] filter Option1 = Interior and
        /// return the category at index 1, which is Option 2 unless no Option2 values remain.
        /// </summary>
        public IEnumerable<Option> GetFilteredOptionsForFormulaBookCategory(IDatabase database, List<string> selections, IColorCollectionItem selectedColorItem)
        {
            List<Category> categoryList = new List<Category>();

            using (SqlConnection sqlConnection = database.CreateNewSqlConnection(_applicationType))
            {
                sqlConnection.Open();

                // The query text and its parameters come from two helpers that must agree on which
                // levels are filtered.
                using (SqlCommand command = new SqlCommand(BuildFilteredOptionsQueryForSelections(selections), sqlConnection))
                {
                    AddParametersToCommandForSelections(command, selections, selectedColorItem);
                    List<string> option1 = new List<string>();
                    List<string> option2 = new List<string>();
                    List<string> option3 = new List<string>();

                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        int option1Ordinal = reader.GetOrdinal("Option1");
                        int option2Ordinal = reader.GetOrdinal("Option2");
                        int option3Ordinal = reader.GetOrdinal("Option3");

                        while (reader.Read())
                        {
                            string optionOne = (reader.IsDBNull(option1Ordinal) ? null : reader.GetString(option1Ordinal).Trim());
                            string optionTwo = (reader.IsDBNull(option2Ordinal) ? null : reader.GetString(option2Ordinal).Trim());
                            string optionThree = (reader.IsDBNull(option3Ordinal) ? null : reader.GetString(option3Ordinal).Trim());

                            if (!StringUtils.IsEmpty(optionOne) && !option1.Contains(optionOne))
                            {
                                option1.Add(optionOne);
                            }
                            if (!StringUtils.IsEmpty(optionTwo) && !option2.Contains(optionTwo))
                            {
                                option2.Add(optionTwo);
                            }
                            if (!StringUtils.IsEmpty(optionThree) && !option3.Contains(optionThree))
                            {
                                option3.Add(optionThree);
                            }

                        }
                    }

                    if (option1.Any())
                    {
                        categoryList.Add(new Category("Option 1", ECategoryType.Category0, new List<Option>(option1.Select(option => new Option(option, option)))));
                    }
                    if (option2.Any())
                    {
                        categoryList.Add(new Category("Option 2", ECategoryType.Category1, new List<Option>(option2.Select(option => new Option(option, option)))));
                    }
                    if (option3.Any())
                    {
                        categoryList.Add(new Category("Option 3", ECategoryType.Category2, new List<Option>(option3.Select(option => new Option(option, option)))));
                    }

                }

                sqlConnection.Close();
            }

            // When no category exists at that index, whether every level is answered or empty
            // categories were skipped, an empty list is returned.
            if (categoryList.Count <= selections.Count)
            {
                return new List<Option>();
            }

            return categoryList[selections.Count].Options;

        }

        /// <summary>
        /// Counts how many of Option1 to Option3 are non-empty on the first product line row
        /// returned for a formula with this color number; no row gives 0.
        /// </summary>
        public int GetNumberOfOptionsForColor(IDatabase database, string number, string name)
        {
            int count = 0;
            using (SqlConnection sqlConnection = database.CreateNewSqlConnection(_applicationType))
            {
                sqlConnection.Open();
                string query = "select top(1) Option1, Option2, Option3, Option4, ProductName from COLORS INNER JOIN FORMULAS ON COLORS.ColorId = FORMULAS.ColorId INNER JOIN PRODUCTLINES ON FORMULAS.ProductLineId = PRODUCTLINES.ProductLineId WHERE (COLORS.ColorNumber = @ColorNumber)";
                using (SqlCommand command = new SqlCommand(query, sqlConnection))
                {
                    command.Parameters.AddWithValue("@ColorNumber", number);

                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        int option1Ordinal = reader.GetOrdinal("Option1");
                        int option2Ordinal = reader.GetOrdinal("Option2");
                        int option3Ordinal = reader.GetOrdinal("Option3");

                        if (reader.Read())
                        {
                            string optionOne = (reader.IsDBNull(option1Ordinal) ? null : reader.GetString(option1Ordinal).Trim());
                            string optionTwo = (reader.IsDBNull(option2Ordinal) ? null : reader.GetString(option2Ordinal).Trim());
                            string optionThree = (reader.IsDBNull(option3Ordinal) ? null : reader.GetString(option3Ordinal).Trim());

                            if (!StringUtils.IsEmpty(optionOne))
                            {
                                count++;
                            }
                            if (!StringUtils.IsEmpty(optionTwo))
                            {
                                count++;
                            }
                            if (!StringUtils.IsEmpty(optionThree))
                            {
                                count++;
                            }
                        }
                    }

                }
            }
            return count;
        }

        /// <summary>
        /// Adds the color parameters and one parameter per answered level, with the same thresholds
        /// as BuildFilteredOptionsQueryForSelections. A fourth selection is treated as the product
        /// name.
        /// </summary>
        private static void AddParametersToCommandForSelections(SqlCommand command, IList<string> selections, IColorCollectionItem selectedColorItem)
        {
            command.Parameters.AddWithValue("@ColorName", selectedColorItem.Name);
            command.Parameters.AddWithValue("@ColorNumber", selectedColorItem.Number);
            if (selections.Count >= 1)
            {
                command.Parameters.AddWithValue("@Option1", selections[0]);
            }
            if (selections.Count >= 2)
            {
                command.Parameters.AddWithValue("@Option2", selections[1]);
            }
            if (selections.Count >= 3)
            {
                command.Parameters.AddWithValue("@Option3", selections[2]);
            }
            if (selections.Count >= 4)
            {
                command.Parameters.AddWithValue("@ProductName", selections[3]);
            }
        }

        private static string BuildFilteredOptionsQueryForSelections(System.Collections.ICollection selections)
        {
            string query = "select PRODUCTLINES.Option1, PRODUCTLINES.Option2, PRODUCTLINES.Option3, PRODUCTLINES.Option4, PRODUCTLINES.ProductName from PRODUCTLINES " +
                "inner join FORMULAS on PRODUCTLINES.ProductLineId = FORMULAS.ProductLineId " +
                "inner join COLORS on FORMULAS.ColorId = COLORS.ColorId " +
                "where COLORS.ColorName = @ColorName and COLORS.ColorNumber = @ColorNumber ";
            if (selections.Count >= 1)
            {
                query += "and PRODUCTLINES.Option1 = @Option1 ";
            }
            if (selections.Count >= 2)
            {
                query += "and PRODUCTLINES.Option2 = @Option2 ";
            }
            if (selections.Count >= 3)
            {
                query += "and PRODUCTLINES.Option3 = @Option3 ";
            }
            if (selections.Count >= 4)
            {
                query += "and PRODUCTLINES.ProductName = @ProductName ";
            }
            query += "order by FORMULAS.ProductLineIndex";
            return query;
        }

        /// <summary>
        /// Lists the colorants with an opaque display color. A NULL component defaults to 255, so R
        /// NULL with G 0 and B 0 gives (255, 0, 0).
        /// </summary>
        public List<IColorant> GetColorantsForDatabase(IDatabase database)
        {

            List<IColorant> colorants = new List<IColorant>();

            using (SqlConnection sqlConnection = database.CreateNewSqlConnection(_applicationType))
            {
                sqlConnection.Open();

                using (SqlCommand command = new SqlCommand(QueryColorants, sqlConnection))
                {
                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            int r = 255;
                            int g = 255;
                            int b = 255;
                            string name = reader.GetString(0);

                            if (!reader.IsDBNull(1))
                            {
                                r = reader.GetInt32(1);
                            }

                            if (!reader.IsDBNull(2))
                            {
                                g = reader.GetInt32(2);
                            }

                            if (!reader.IsDBNull(3))
                            {
                                b = reader.GetInt32(3);
                            }

                            // Alpha 255 makes the color fully opaque; components outside 0 to 255
                            // make FromArgb throw.
                            Color rgb = Color.FromArgb(255, r, g, b);
                            string html = ColorTranslator.ToHtml(rgb);
                            colorants.Add(new SoldaTix.Colorant(name, rgb, html));
                        }
                    }
                }

                sqlConnection.Close();
            }

            return colorants;
        }

        public IList<string> GetColorCollectionsForPaintLine(IDatabase database)
        {
            return GetColorCollectionsForDatabase(database);
        }

        /// <summary>
        /// Searches color items by a name, number or bar code substring, optionally within one
        /// collection, converting each color's reflectances as ReadColorsForPaintLine groups them.
        /// Errors are logged and rethrown.
        /// </summary>
        private IList<IColorItem> GetColorItemsForColorCollection(IDatabase database, string colorCollection, String searchFilter, BackgroundWorker worker)
        {

            List<IColorItem> colorItems = new List<IColorItem>();

            using (SqlConnection sqlConnection = database.CreateNewSqlConnection(_applicationType))
            {
                sqlConnection.Open();

                // With a collection, the {0} slot becomes the collection WHERE followed by AND;
                // without one it is a bare WHERE, so the LIKE filter always has a keyword in front
                // of it.
                using (SqlCommand command = new SqlCommand(string.Format(QueryColorItemsForColorCollectionFiltered, colorCollection != null ? QueryColorCollectionsWhereClause + "AND " : "WHERE"), sqlConnection))
                {
                    try
                    {
                        Dictionary<EGeometry, Dictionary<int, double>> reflectanceValuesForGeometries = new Dictionary<EGeometry, Dictionary<int, double>>();

                        command.Parameters.Clear();

                        if (colorCollection != null)
                        {
                            command.Parameters.AddWithValue("@CollectionName", colorCollection);
                        }

                        // The search text is wrapped as %text%. string.Format turns a null filter
                        // into %%, which matches any non-null value.
                        command.Parameters.AddWithValue("@ColorName", string.Format("%{0}%", searchFilter));
                        command.Parameters.AddWithValue("@ColorNumber", string.Format("%{0}%", searchFilter));
                        command.Parameters.AddWithValue("@BarCode", string.Format("%{0}%", searchFilter));

                        ReadColorsForPaintLine(database, colorCollection, command, reflectanceValuesForGeometries, colorItems, worker);
                    }
                    catch (Exception ex)
                    {
                        Log.Error("GetColorItemsForColorCollection: ", ex);
                        throw;
                    }

                }

                sqlConnection.Close();

            }
            return colorItems;
        }

        /// <summary>
        /// Reads every color of a collection, or of the whole database when colorCollection is
        /// null, with RGB and LCh computed from the reflectances. Colors whose curves cannot be
        /// used are logged and left out.
        /// </summary>
        public IList<IColorItem> GetColorItemsForColorCollection(IDatabase database, string colorCollection)
        {
            List<IColorItem> colorItems = new List<IColorItem>();

            using (SqlConnection sqlConnection = database.CreateNewSqlConnection(_applicationType))
            {
                sqlConnection.Open();

                // With null, the {0} slot is empty and no WHERE is added, so all collections are
                // read.
                using (SqlCommand command = new SqlCommand(string.Format(QueryColorItems, colorCollection != null ? QueryColorCollectionsWhereClause : ""), sqlConnection))
                {
                    try
                    {
                        Dictionary<EGeometry, Dictionary<int, double>> reflectanceValuesForGeometries = new Dictionary<EGeometry, Dictionary<int, double>>();

                        command.Parameters.Clear();

                        if (colorCollection != null)
                        {
                            command.Parameters.AddWithValue("@CollectionName", colorCollection);
                        }
                        
                        // A new BackgroundWorker is never cancelled, so the whole result is always
                        // read.
                        ReadColorsForPaintLine(database, colorCollection, command, reflectanceValuesForGeometries, colorItems, new BackgroundWorker());
                    }
                    catch (Exception ex)
                    {
                        Log.Error("GetColorItemsForColorCollection: ", ex);
                        throw;
                    }
                }

                sqlConnection.Close();
            }
            return colorItems;
        }

        /// <summary>
        /// Lists every color's name and number without reflectances or a display color. Each item
        /// is typed Fandeck whatever the database is, and the names are not trimmed.
        /// </summary>
        public IList<IColorItem> GetColorItems(IDatabase database)
        {
            List<IColorItem> colorItems = new List<IColorItem>();

            using (SqlConnection sqlConnection = database.CreateNewSqlConnection(_applicationType))
            {
                sqlConnection.Open();

                using (SqlCommand command = new SqlCommand("SELECT ColorId, ColorName, ColorNumber, CollectionId, BarCode FROM COLORS", sqlConnection))
                {
                    try
                    {
                        using (SqlDataReader reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                string name = reader.GetString(reader.GetOrdinal("ColorName"));
                                string number = reader.GetString(reader.GetOrdinal("ColorNumber"));
                                colorItems.Add(new ColorItem(name, number, "", "", EDatabaseType.Fandeck));
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Error("GetColorItems: ", ex);
                        throw;
                    }

                }

                sqlConnection.Close();

            }
            return colorItems;
        }

        /// <summary>
        /// This assumes that there will be no null values in the database to equate to white reflectances, which killed it whenever rgb = null.
        /// The database is assumed to have an order to it, so it must be ordered by Name and Number. Then ordered by Geometry and Wavelength.
        /// </summary>
        private void ReadColorsForPaintLine(IDatabase database, String colorCollection, SqlCommand cmd, Dictionary<EGeometry, Dictionary<int, double>> geometriesToReflectances, List<IColorItem> colorItems, BackgroundWorker worker)
        {
            // Rows must arrive grouped by color. Each time name plus number changes, the collected
            // group is converted and appended, and a group for the new color starts.
            using (SqlDataReader reader = cmd.ExecuteReader())
            {
                string oldNameAndNumber = "";
                string oldName = "";
                string oldNumber = "";
                string barCode = "";

                // Ordinals are looked up once before the loop, since the columns are the same for
                // every row.
                int nameOrd = reader.GetOrdinal("ColorName");
                int numberOrd = reader.GetOrdinal("ColorNumber");
                int geometryOrd = reader.GetOrdinal("Geometry");
                int valueOrd = reader.GetOrdinal("Value");
                int wavelengthOrd = reader.GetOrdinal("Wavelength");
                int barCodeOrd = reader.GetOrdinal("BarCode");

                while (reader.Read())
                {
                    string name = reader.GetString(nameOrd).Trim();
                    string number = reader.GetString(numberOrd).Trim();
                    EGeometry geometry = (EGeometry)reader.GetInt16(geometryOrd);
                    double reflectance = reader.GetDouble(valueOrd);
                    int wavelength = reader.GetInt32(wavelengthOrd);
                    // A NULL bar code becomes null, and each color keeps the bar code of its first
                    // row.
                    string currentBarCode = reader.IsDBNull(barCodeOrd) ? null : reader.GetString(barCodeOrd).Trim();

                    if (name + number == oldNameAndNumber)
                    {
                        AddReflectanceDictionaryForGeometryIfNecessary(geometry, geometriesToReflectances);

                        // Unlike the designator loop, a repeated wavelength for the same geometry
                        // is logged and skipped rather than throwing.
                        if (!geometriesToReflectances[geometry].ContainsKey(wavelength))
                        {
                            geometriesToReflectances[geometry].Add(wavelength, reflectance);
                        }
                        else
                        {
                            Log.Warn(string.Format("Duplicate Wavelength [{0}] and Geometry [{1}] for Color Name [{2}] Number [{3}] detected. Ignoring duplicate value", wavelength, geometry, name, number));
                        }
                    }
                    else
                    {
                        // The empty key means no color has started yet, so nothing is emitted
                        // before the first row.
                        if (oldNameAndNumber != "")
                        {
                            // Add color to designators list
                            AddColorToResultsList(colorItems, geometriesToReflectances, oldName, oldNumber, database.Part, colorCollection, barCode);
                            geometriesToReflectances.Clear();
                        }
                        // A different color, start over
                        // If the user asked for cancellation, this is a convenient place to jump out. No sense continuing
                        if (worker.CancellationPending)
                            return;

                        // The new color's first row seeds its group and fixes its bar code. A
                        // cancel seen just above returns with all finished colors and drops this
                        // new one.
                        oldName = name;
                        oldNumber = number;
                        oldNameAndNumber = name + number;
                        barCode = currentBarCode;
                        AddReflectanceDictionaryForGeometryIfNecessary(geometry, geometriesToReflectances);
                        geometriesToReflectances[geometry].Add(wavelength, reflectance);
                    }
                }
                // Don't forget last color item
                AddColorToResultsList(colorItems, geometriesToReflectances, oldName, oldNumber, database.Part, colorCollection, barCode);
                geometriesToReflectances.Clear();
            }
        }

        /// <summary>
        /// Adds an empty wavelength map for a geometry unless one exists, so the caller's following
        /// Add never meets a missing key.
        /// </summary>
        private static void AddReflectanceDictionaryForGeometryIfNecessary(EGeometry geometry, Dictionary<EGeometry, Dictionary<int, double>> geometriesToReflectances)
        {
            if (!geometriesToReflectances.ContainsKey(geometry))
            {
                geometriesToReflectances.Add(geometry, new Dictionary<int, double>());
            }
        }

        /// <summary>
        /// Converts one color's curves to RGB and LCh and appends a ColorItem. Fandeck part numbers
        /// use Geometry450as0 as the native geometry and the Fandeck type; other databases use
        /// sphere or 0/45 and the PaintLine type. Colors with no usable set or no native curve are
        /// logged and skipped.
        /// </summary>
        private void AddColorToResultsList(ICollection<IColorItem> colorItems,
                Dictionary<EGeometry, Dictionary<int, double>> allReflectanceValues, string oldName, string oldNumber, string partNumber, string colorCollection, string barCode)
        {
            EGeometry geometry;
            EDatabaseType type;
            if (SoldaTix.Utility.Utility.IsFandeckDatabase(partNumber))
            {
                geometry = EGeometry.Geometry450as0;
                type = EDatabaseType.Fandeck;
            }
            else
            {
                geometry = SoldaTix.Utility.Utility.IsSphereDatabase(partNumber) ? EGeometry.Sphere8degreeIncluded : EGeometry.Geometry045as0;
                type = EDatabaseType.PaintLine;
            }

            ReflectanceSet reflectanceSet = GetReflectanceValuesFromReflectances(allReflectanceValues, geometry);
            if (reflectanceSet == null)
            {
                Log.Warn(string.Format("No valid reflectance values found for Color [{0}] in database [{1}]", oldName, partNumber));
                return;
            }
            double[] refls = reflectanceSet.GetNativeReflectances();
            // GetNativeReflectances can return null even when the set exists; such colors are
            // skipped with a warning.
            if (refls == null)
            {
                Log.Warn(string.Format("Reflectance for native geometry [{0}] not found for color [{1}] in database [{2}]", geometry, oldName, partNumber));
                return;
            }
            // Uses the same 16-point versus 31-point choice as AddColorToDesignators.
            XYZ xyz = refls.Length == 16 ? _colorLib16.CalculateXYZfromRefls16(refls, EColorMath16Illuminant.D65_10deg) : _colorLib.ReflToXYZ(refls, EIllumObs.D65_2deg);
            Color rgb = _colorLib.XYZtoRGB(xyz);
            // LCh is always computed under D65 2°, even when the XYZ came from the 16-point path
            // under D65 10°.
            LCh lCh = _colorLib.XYZtoCIELCh(xyz, EIllumObs.D65_2deg);
            colorItems.Add(new ColorItem(oldName, oldNumber, rgb, lCh, colorCollection, partNumber, barCode, type, reflectanceSet));
        }

        /// <summary>
        /// Places each geometry's wavelength map into its ReflectanceSet slot, converting each
        /// through GetReflectanceCurve. Geometries outside the five handled cases, Geometry450as0
        /// among them, are logged and ignored.
        /// </summary>
        private static ReflectanceSet GetReflectanceValuesFromReflectances(Dictionary<EGeometry, Dictionary<int, double>> allReflectanceValues, EGeometry nativeGeometry)
        {
            double[] reflectances045 = null;
            double[] reflectancesDComponentExcluded = null;
            double[] reflectancesSphereComponentExcluded = null;
            double[] reflectancesDComponentExcludedColorgen = null;
            double[] reflectancesSphereComponentExcludedColorgen = null;
            foreach (var geometry in allReflectanceValues.Keys)
            {
                switch (geometry)
                {
                    case EGeometry.Geometry045as0:
                        reflectances045 = GetReflectanceCurve(allReflectanceValues[geometry]);
                        break;
                    case EGeometry.Sphere8degreeIncluded:
                        reflectancesSphereComponentExcluded = GetReflectanceCurve(allReflectanceValues[geometry]);
                        break;
                    case EGeometry.Geometry450as0Colorgen:
                        reflectancesDComponentExcludedColorgen = GetReflectanceCurve(allReflectanceValues[geometry]);
                        break;
                    // The slots are mapped as written: Sphere8degreeIncludedColorgen fills
                    // reflectancesDComponentExcluded and Geometry450as0Colorgen fills
                    // reflectancesDComponentExcludedColorgen. The constructor call below places
                    // each variable by position.
                    case EGeometry.Sphere8degreeIncludedColorgen:
                        reflectancesDComponentExcluded = GetReflectanceCurve(allReflectanceValues[geometry]);
                        break;
                    case EGeometry.Sphere8degreeSpecularIncludedColorgen:
                        reflectancesSphereComponentExcludedColorgen = GetReflectanceCurve(allReflectanceValues[geometry]);
                        break;
                    default:
                        Log.Warn(string.Format("The reflectance curve for geometry [{0}] is not supported and will be ignored", geometry));
                        break;
                }
            }

            // Null only when the 0/45, sphere-included and Sphere8degreeIncludedColorgen curves
            // are all absent; a set holding only the other Colorgen curves counts as no data.
            if (reflectances045 == null && reflectancesSphereComponentExcluded == null && reflectancesDComponentExcluded == null)
                return null;

            return new ReflectanceSet(reflectances045, reflectancesSphereComponentExcluded, reflectancesDComponentExcludedColorgen, reflectancesDComponentExcluded, reflectancesSphereComponentExcludedColorgen, nativeGeometry);
        }

        /// <summary>
        /// Builds an array from a wavelength map: 31 values at 10 nm steps from 400 to 700 if all
        /// are present, otherwise 16 values at 20 nm steps. Example: a map with only 400, 420 … 700
        /// fails the 10 nm pass at 410, clears the list and returns 16 values. A map missing any 20
        /// nm point throws, which ends the caller's read.
        /// </summary>
        private static double[] GetReflectanceCurve(Dictionary<int, double> reflectances)
        {
            List<double> reflectanceValues = new List<double>();
            for (int wavelength = 400; wavelength <= 700; wavelength += 10)
            {
                if (reflectances.ContainsKey(wavelength))
                {
                    reflectanceValues.Add(reflectances[wavelength]);
                }
                else
                {
                    // One missing point discards the whole pass, so a partial 31-point curve is
                    // never returned.
                    reflectanceValues.Clear();
                    break;
                }
            }
            if (reflectanceValues.Any())
                return reflectanceValues.ToArray();
            // This is for phantom
            for (int wavelength = 400; wavelength <= 700; wavelength += 20)
            {
                if (reflectances.ContainsKey(wavelength))
                {
                    reflectanceValues.Add(reflectances[wavelength]);
                }
                else
                {
                    reflectanceValues.Clear();
                    break;
                }
            }
            if (reflectanceValues.Any())
                return reflectanceValues.ToArray();
            throw new Exception("Cannot scale reflectance values to 31pt or 16pt spectrum");
        }

        /// <summary>
        /// Chooses the kind of database from the part number. If the text before the first hyphen
        /// contains 903, it is looked up as a paint line; otherwise it is looked up as a formula
        /// book. A part number without a hyphen is checked as a whole.
        /// </summary>
        private IDatabase GetDatabaseForPartNumber(string databasePartNumber)
        {
            string colorsDatabaseIndentifier = databasePartNumber.Split('-').First();
            if (colorsDatabaseIndentifier.Contains("903"))
            {
                return _installedDatabasesDao.GetPaintLineDatabasesForPartNumber(databasePartNumber);
            }
            return _installedDatabasesDao.GetFormulaBookDatabaseForPartNumber(databasePartNumber);
        }

        /// <summary>
        /// Creates the Can size from reader.
        /// </summary>
        /// <param name="database">The database.</param>
        /// <param name="reader">The reader.</param>
        /// <returns></returns>
        private ICanSize CreateCanSizeFromReader(IDatabase database, SqlDataReader reader)
        {
            // A NULL short name becomes an empty string; the other can size columns must not be
            // NULL.
            int shortNameOrdinal = reader.GetOrdinal("ShortName");
            string shortName = reader.IsDBNull(shortNameOrdinal) ? "" : reader.GetString(shortNameOrdinal);

            int canNameOrdinal = reader.GetOrdinal("CanName");
            int canVolume = reader.GetOrdinal("CanVolume");
            int canIndex = reader.GetOrdinal("CanIndex");
            int canSizeIdOrdinal = reader.GetOrdinal("CanSizeId");
            // CanVolume is read as a double and stored as a float, and CanIndex is passed as the
            // fourth argument.
            CanSize canSize = new CanSize(reader.GetString(canNameOrdinal), shortName, (float)reader.GetDouble(canVolume), reader.GetInt32(canIndex));

            UniqueCanSizeId id = new UniqueCanSizeId
            {
                CanSizeId = reader.GetInt32(canSizeIdOrdinal),
                Database = database
            };
            // The first object read for a database and id stays in the cache. Later reads return
            // their own new object without replacing it, so objects from GetCanSizeForId and from
            // the read lists can differ while describing the same row.
            if (!_canSizes.ContainsKey(id))
            {
                _canSizes.Add(id, canSize);
            }

            return canSize;
        }

        public IList<IColorItem> GetColorItemsForFandeckBook(IDatabase database, string colorCollection)
        {
            // With a null collection, each collection's colors are read in turn and appended in
            // the order GetColorCollectionsForDatabase returns the names.
            if (colorCollection == null)
            {
                var colorItems = new List<IColorItem>();
                foreach (var collection in GetColorCollectionsForDatabase(database))
                {
                    colorItems.AddRange(GetColorItemsForColorCollection(database, collection));
                }
                return colorItems;
            }
            return GetColorItemsForColorCollection(database, colorCollection);
        }

        public IList<IColorItem> GetColorItemsForFandeckBook(IDatabase database, string searchFilter, string colorCollection, object sender)
        {
            // The sender is cast with as, and it must be a BackgroundWorker because the reading
            // loop checks its CancellationPending.
            return GetColorItemsForColorCollection(database, colorCollection, searchFilter, sender as BackgroundWorker);
        }

        public string ColorCollectionForFandeckSearch { get; set; }

        /// <summary>
        /// Gets the available geometries for Fandeck.
        /// </summary>
        /// <param name="database">The database.</param>
        /// <returns></returns>
        public List<EGeometry> GetAvailableGeometriesForFandeck(IDatabase database)
        {
            List<EGeometry> geometries = new List<EGeometry>();

            using (SqlConnection sqlConnection = database.CreateNewSqlConnection(_applicationType))
            {
                sqlConnection.Open();

                using (SqlCommand command = new SqlCommand(QueryDistinctReflectanceGeometriesForDatabase, sqlConnection))
                {
                    try
                    {
                        using (SqlDataReader reader = command.ExecuteReader())
                        {
                            int geometryOrd = reader.GetOrdinal("Geometry");
                            while (reader.Read())
                            {
                                // Each distinct stored code is cast to EGeometry without checking
                                // that the enum defines it.
                                geometries.Add((EGeometry)reader.GetInt16(geometryOrd));
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Error("GetAvailableGeometriesForFandeck: ", ex);
                        throw;
                    }

                }

                sqlConnection.Close();

            }
            return geometries;
        }

        public IEnumerable<string> GetColorCollectionsForFandeck(IDatabase colorCollectionDatabase)
        {
            return GetColorCollectionsForDatabase(colorCollectionDatabase);
        }

        /// <summary>
        /// Returns trimmed collection names in the order the server returns them, since the query
        /// has no ORDER BY.
        /// </summary>
        private IList<string> GetColorCollectionsForDatabase(IDatabase database)
        {

            using (SqlConnection sqlConnection = database.CreateNewSqlConnection(_applicationType))
            {
                sqlConnection.Open();

                List<string> colorCollections = new List<string>();

                using (SqlCommand command = new SqlCommand(QueryGetDatabaseColorCollections, sqlConnection))
                {
                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            colorCollections.Add(reader.GetString(reader.GetOrdinal("CollectionName")).Trim());
                        }
                    }
                }
                return colorCollections;
            }
        }

        /// <summary>
        /// Answers true when FORMULATIONINFOFILES has any row, and caches the answer per database
        /// for this instance.
        /// </summary>
        public bool SupportsFormulation(IDatabase database)
        {
            if (_supportsFormulationCache.ContainsKey(database))
            {
                return _supportsFormulationCache[database];
            }

            using (SqlConnection sqlConnection = database.CreateNewSqlConnection(_applicationType))
            {
                sqlConnection.Open();

                using (SqlCommand command = new SqlCommand(QueryFormulationInfoFilesForAnyData, sqlConnection))
                {
                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        _supportsFormulationCache.Add(database, reader.HasRows);
                        return reader.HasRows;
                    }
                }
            }
        }

        public void ExtractIFSFile(IDatabase database, string ifsFile, string destination)
        {
            string fileContents;
            using (SqlConnection sqlConnection = database.CreateNewSqlConnection(_applicationType))
            {
                sqlConnection.Open();

                using (SqlCommand command = new SqlCommand(QueryFileContentsForFileName, sqlConnection))
                {
                    command.Parameters.AddWithValue("@FIlename", ifsFile);

                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        // A missing file name throws, with the file name and the database in the
                        // message.
                        if(!reader.HasRows) 
                            throw new Microsoft.SqlServer.Management.Common.InvalidArgumentException("IFS file name " + ifsFile + " was not found in the database: " + database);

                        reader.Read();
                        int fileContentsOrdinal = reader.GetOrdinal("FileContents");
                        fileContents = reader.GetString(fileContentsOrdinal);
                    }
                }

                sqlConnection.Close();
            }

            // The file keeps its name from the database and is placed inside destination;
            // File.WriteAllText overwrites any existing file there.
            File.WriteAllText(Path.Combine(destination, ifsFile), fileContents);
        }

        /// <summary>
        /// Returns the colorant's RGB from its first row, or white with a warning when the name is
        /// not found. NULL components are not defaulted here, unlike in GetColorantsForDatabase.
        /// </summary>
        public Color GetRGBForColorant(IDatabase database, string name)
        {
            using (SqlConnection sqlConnection = database.CreateNewSqlConnection(_applicationType))
            {
                sqlConnection.Open();

                using (SqlCommand command = new SqlCommand(QueryRGBForColorantName, sqlConnection))
                {
                    command.Parameters.AddWithValue("@ColorantName", name);

                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        if (!reader.HasRows)
                        {
                            Log.Warn(string.Format("Colorant [{0}] was not found in the database. Possible database conversion error", name));
                            return Color.White; // Use white color
                        }

                        reader.Read();
                        int rOrdinal = reader.GetOrdinal("R");
                        int gOrdinal = reader.GetOrdinal("G");
                        int bOrdinal = reader.GetOrdinal("B");

                        return Color.FromArgb(reader.GetInt32(rOrdinal), reader.GetInt32(gOrdinal), reader.GetInt32(bOrdinal));
                    }
                }
            }
        }

        /// <summary>
        /// Reads one color's reflectance rows and builds a 16-point array per supported geometry.
        /// It returns a fandeck color with index 0 and with the native geometry chosen from the
        /// part number.
        /// </summary>
        public SoldaTix.Fandeck.FandeckColor GetColorItem(IDatabase database, string name, string number)
        {
            float[] reflsIncludesD = null;
            float[] reflsIncludesSphere = null;
            float[] reflsSphere = null;
            EGeometry nativeGeometry;
            using (SqlConnection sqlConnection = database.CreateNewSqlConnection(_applicationType))
            {
                sqlConnection.Open();

                using (SqlCommand command = new SqlCommand(QueryColorItemFromNameNumber, sqlConnection))
                {
                    try
                    {
                        Dictionary<EGeometry, Dictionary<int, double>> reflectanceValuesForGeometries = new Dictionary<EGeometry, Dictionary<int, double>>();

                        command.Parameters.Clear();

                        command.Parameters.AddWithValue("@ColorName", name);
                        command.Parameters.AddWithValue("@ColorNumber", number);

                        using (SqlDataReader reader = command.ExecuteReader())
                        {
                            EGeometry? currentGeometry = null;

                            int geometryOrd = reader.GetOrdinal("Geometry");
                            int valueOrd = reader.GetOrdinal("Value");
                            int wavelengthOrd = reader.GetOrdinal("Wavelength");

                            while (reader.Read())
                            {
                                EGeometry geometry = (EGeometry)reader.GetInt16(geometryOrd);
                                double reflectance = reader.GetDouble(valueOrd);
                                int wavelength = reader.GetInt32(wavelengthOrd);

                                AddReflectanceDictionaryForGeometryIfNecessary(geometry, reflectanceValuesForGeometries);
                                // currentGeometry starts null, so the first row always falls
                                // through and starts a run; comparing a null nullable with a value
                                // gives false.
                                if (geometry == currentGeometry)
                                {
                                    reflectanceValuesForGeometries[geometry].Add(wavelength, reflectance);
                                    continue;
                                }

                                // A geometry change closes the previous run: its points are
                                // converted and the map is cleared before the new run starts.
                                if (currentGeometry != null)
                                {
                                    AddReflectancesToArrays(reflectanceValuesForGeometries[currentGeometry.Value], currentGeometry.Value, ref reflsIncludesD, ref reflsSphere, ref reflsIncludesSphere);
                                    reflectanceValuesForGeometries.Clear();
                                }

                                currentGeometry = geometry;
                                AddReflectanceDictionaryForGeometryIfNecessary(geometry, reflectanceValuesForGeometries);
                                reflectanceValuesForGeometries[geometry].Add(wavelength, reflectance);
                            }

                            // The last geometry is converted here, because the loop converts a run
                            // only when the geometry changes.
                            if (currentGeometry != null)
                            {
                                AddReflectancesToArrays(reflectanceValuesForGeometries[currentGeometry.Value], currentGeometry.Value, ref reflsIncludesD, ref reflsSphere, ref reflsIncludesSphere);
                                reflectanceValuesForGeometries.Clear();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Error("GetColorItemsForColorCollection: ", ex);
                        throw;
                    }

                }

                sqlConnection.Close();

            }
            if (SoldaTix.Utility.Utility.IsFandeckDatabase(database.Part))
            {
                nativeGeometry = EGeometry.Geometry450as0;
            }
            else
            {
                nativeGeometry = SoldaTix.Utility.Utility.IsSphereDatabase(database.Part) ? EGeometry.Sphere8degreeIncluded : EGeometry.Geometry045as0;
            }
            // Arrays for geometries absent from the rows stay null.
            return _fandeckColorFactory.CreateFandeckColor(name, number, 0, nativeGeometry, reflsIncludesD, reflsSphere, reflsIncludesSphere);
        }

        /// <summary>
        /// Samples a wavelength map at 20 nm steps from 400 to 700 into 16 floats and stores them
        /// in the slot for the geometry. A 31-point curve at 10 nm steps also works, since only
        /// every other point is read. Fewer than 16 points throws before the geometry is checked,
        /// so even an unsupported geometry with a short curve fails the read.
        /// </summary>
        private static void AddReflectancesToArrays(Dictionary<int, double> reflectances, EGeometry geometry, ref float[] refls045, ref float[] reflsSphereIncluded, ref float[] reflsSphereColorgen)
        {
            List<float> reflectanceValues = new List<float>();
            for (int wavelength = 400; wavelength <= 700; wavelength += 20)
            {
                if (reflectances.ContainsKey(wavelength))
                {
                    reflectanceValues.Add(Convert.ToSingle(reflectances[wavelength]));
                }
            }
            if (reflectanceValues.Count != 16)
                throw new Exception("Cannot scale reflectance values to 16pt spectrum");
            switch (geometry)
            {
                case EGeometry.Geometry045as0:
                    refls045 = reflectanceValues.ToArray();
                    break;
                case EGeometry.Sphere8degreeIncluded:
                    reflsSphereIncluded = reflectanceValues.ToArray();
                    break;
                case EGeometry.Sphere8degreeIncludedColorgen:
                    reflsSphereColorgen = reflectanceValues.ToArray();
                    break;
                default:
                    Log.Warn(string.Format("Discarding reflectances for geometry [{0}] which is not supported for Fandeck Colors.", geometry));
                    break;
            }
        }

        /// <summary>
        /// Creates the folder if needed, calls the name builder, records the fandeck as the target
        /// for AddFandeckColors and DetatchSQLDatabase, and then creates the empty SQL database.
        /// The target is recorded before creation, so it stays set even if creation fails.
        /// </summary>
        public void CreateFandeck(string fandeckOutputFolder, string fandeckName, string fandeckPartNumber, string fandeckVersion)
        {
            if (!Directory.Exists(fandeckOutputFolder))
            {
                Directory.CreateDirectory(fandeckOutputFolder);
            }

            _nameDatBuilder.BuildNameDatFile(fandeckOutputFolder, fandeckName, fandeckPartNumber, fandeckVersion);

            _fandeckDatabase = new SoldaTix.Database(fandeckName, fandeckOutputFolder, fandeckPartNumber, fandeckVersion);
            CreateEmptyDatabase(fandeckPartNumber, fandeckOutputFolder);
        }

        /// <summary>
        /// Creates an empty fandeck database from the two script templates. Any database using the
        /// fixed .mdf and .ldf paths is handed to RemovePreexistingDatabase first. Both scripts
        /// then run, the server's database list is refreshed so the new database can be found, and
        /// its recovery model is set to bulk-logged.
        /// </summary>
        private void CreateEmptyDatabase(string databasePartNumber, string outputFolder)
        {
            string connectionString = SqlConnectionProvider.GetConnectionString(_applicationType);
            string mainFilePath = Path.Combine(outputFolder, FandeckMdfName);
            string logFilePath = Path.Combine(outputFolder, FandeckLdfName);
            // The SQL Server database name comes from the part number, while the files use fixed
            // names in the output folder.
            string databaseName = DatabaseUtility.GetDatabaseNameFromPartNumber(databasePartNumber);
            string databaseCommonPathWithoutExtension = Path.Combine(outputFolder, FandeckDatabaseName);

            Log.Info("Creating new database for Part Number: " + databasePartNumber);

            // Create a connection object
            using (var sqlConnection = new SqlConnection(connectionString))
            {
                sqlConnection.Open();
                Server server = new Server(new Microsoft.SqlServer.Management.Common.ServerConnection(sqlConnection));
                PaintLineFactory.RemovePreexistingDatabase(connectionString, mainFilePath, logFilePath, server, databaseName);

                Log.Info("Executing SQL to create database");
                // Both templates take {0} as the database name and {1} as the folder path plus the
                // base file name without extension.
                string sql = string.Format(_databaseFactory.GetCreateMatchriteSqlDatabaseScript(), databaseName, databaseCommonPathWithoutExtension);
                server.ConnectionContext.ExecuteNonQuery(sql);
                sql = string.Format(_databaseFactory.GetCreateSqlDatabaseVersion2Script(), databaseName, databaseCommonPathWithoutExtension);
                server.ConnectionContext.ExecuteNonQuery(sql);
                Log.Info("Database created.");

                // Refresh reloads SMO's cached database list; without it, the indexer below could
                // miss the database just created.
                server.Databases.Refresh();
                var createdDatabase = server.Databases[databaseName];
                // Alter sends the changed recovery model to the server; setting the property alone
                // changes only the SMO object.
                createdDatabase.RecoveryModel = RecoveryModel.BulkLogged;
                createdDatabase.Alter();
                sqlConnection.Close();
            }
        }

        /// <summary>
        /// Writes colors into the database that CreateFandeck recorded, and throws if CreateFandeck
        /// has not run on this instance. The adder gets a connection string for that database and
        /// reports progress through the optional handlers.
        /// </summary>
        public void AddFandeckColors(string fandeckPath, IList<SoldaTix.Fandeck.FandeckColor> fandeckColors, IProgressReporter progressReporter, GenericEventWithIntHandler onSaveProgressPercentChanged = null, GenericEventWithStringHandler onBusyTextChanged = null)
        {
            if(_fandeckDatabase == null)
                throw new ApplicationException("Must Create a database before it can be populated");
            FormulaSqlAdderVersion2 formulaSqlAdderVersion2 = new FormulaSqlAdderVersion2(SqlConnectionProvider.GetConnectionStringForDatabase(_applicationType, _fandeckDatabase.SqlServerDatabaseName()), onSaveProgressPercentChanged, onBusyTextChanged);
            // The database record is added before its colors.
            formulaSqlAdderVersion2.AddDatabase(_fandeckDatabase);
            formulaSqlAdderVersion2.AddFandeckColors(_fandeckDatabase, fandeckColors);
        }

        /// <summary>
        /// Detaches the recorded fandeck database by its part-derived name, then calls
        /// DeleteAllLdfFiles on the folder. CreateFandeck must have run first, since
        /// _fandeckDatabase is read here without a check.
        /// </summary>
        public void DetatchSQLDatabase(string fandeckPath)
        {
            string connectionString = SqlConnectionProvider.GetConnectionString(_applicationType);
            DatabaseUtility.DetachDatabase(DatabaseUtility.GetDatabaseNameFromPartNumber(_fandeckDatabase.Part), connectionString);
            DatabaseUtility.DeleteAllLdfFiles(fandeckPath);
        }

        /// <summary>
        /// Reads every color of a database, or of one collection, as fandeck colors. Rows arrive
        /// ordered by color, geometry and wavelength, and each run of one geometry becomes a
        /// 16-point array. A change of color emits the previous color with the arrays gathered so
        /// far.
        /// </summary>
        public IEnumerable<SoldaTix.Fandeck.FandeckColor> GetFandeckColorsForFandeck(IDatabase database, string colorCollection = null, GenericEventWithIntHandler onSaveProgressPercentChanged = null, GenericEventWithStringHandler onBusyTextChanged = null, string analyzingDatabaseStatus = null, string preparingToConvertStatus = null, string readingRecordStatus = null)
        {
            float[] refls045 = null;
            float[] reflsSphereIncluded = null;
            float[] reflsSphereColorgen = null;
            EGeometry nativeGeometry;
            if (SoldaTix.Utility.Utility.IsFandeckDatabase(database.Part))
            {
                nativeGeometry = EGeometry.Geometry450as0;
            }
            else
            {
                nativeGeometry = SoldaTix.Utility.Utility.IsSphereDatabase(database.Part) ? EGeometry.Sphere8degreeIncluded : EGeometry.Geometry045as0;
            }
            List<SoldaTix.Fandeck.FandeckColor> fandeckColors = new List<SoldaTix.Fandeck.FandeckColor>();

            using (SqlConnection sqlConnection = database.CreateNewSqlConnection(_applicationType))
            {
                sqlConnection.Open();

                // The collection clause brings its own join and WHERE, and sits between the base
                // query and the order clause.
                string query = QueryFandeckColors;
                if (colorCollection != null)
                    query += QueryFandeckColorsCollectionWhereClause;
                query += QueryFandeckOrderClause;
                using (SqlCommand command = new SqlCommand(query, sqlConnection))
                {
                    try
                    {
                        Dictionary<EGeometry, Dictionary<int, double>> reflectanceValuesForGeometries = new Dictionary<EGeometry, Dictionary<int, double>>();

                        command.Parameters.Clear();
                        if (colorCollection != null)
                        {
                            command.Parameters.AddWithValue("@CollectionName", colorCollection);
                        }

                        using (SqlDataReader reader = command.ExecuteReader())
                        {
                            EGeometry? currentGeometry = null;

                            string oldName = null;
                            string oldNumber = null;
                            string nameNumber = null;

                            int geometryOrd = reader.GetOrdinal("Geometry");
                            int valueOrd = reader.GetOrdinal("Value");
                            int wavelengthOrd = reader.GetOrdinal("Wavelength");
                            int nameOrd = reader.GetOrdinal("ColorName");
                            int numberOrd = reader.GetOrdinal("ColorNumber");

                            while (reader.Read())
                            {
                                string name = reader.GetString(nameOrd).Trim();
                                string number = reader.GetString(numberOrd).Trim();
                                EGeometry geometry = (EGeometry)reader.GetInt16(geometryOrd);
                                double reflectance = reader.GetDouble(valueOrd);
                                int wavelength = reader.GetInt32(wavelengthOrd);
                                // The concatenated name and number serve as the color key and are
                                // compared with the previous row's key.
                                string nameNumberCurrent=name + number;

                                AddReflectanceDictionaryForGeometryIfNecessary(geometry, reflectanceValuesForGeometries);

                                // Only a row of the same color in the same geometry is appended;
                                // any other row closes the current geometry run.
                                if (nameNumberCurrent == nameNumber)
                                {
                                    if (geometry == currentGeometry)
                                    {
                                        reflectanceValuesForGeometries[geometry].Add(wavelength, reflectance);
                                        continue;
                                    }
                                }
                                if (currentGeometry != null)
                                {
                                    // Arguments match by position. The variable named
                                    // reflsSphereColorgen fills the reflsSphereIncluded slot of
                                    // AddReflectancesToArrays, and it is passed in that same
                                    // position to CreateFandeckColor, the one GetFandeckColor
                                    // fills with reflsSphereIncluded.
                                    AddReflectancesToArrays(reflectanceValuesForGeometries[currentGeometry.Value], currentGeometry.Value, ref refls045, ref reflsSphereColorgen, ref reflsSphereIncluded);
                                    reflectanceValuesForGeometries.Clear();
                                }

                                // A colour change emits the previous colour and resets its arrays
                                // for the next one; a geometry change within a colour does not.
                                if (nameNumber != null && nameNumberCurrent != nameNumber)
                                {
                                     // oldName and oldNumber still name the previous color here,
                                     // since they are updated only after this emit.
                                     fandeckColors.Add(_fandeckColorFactory.CreateFandeckColor(oldName, oldNumber, 0, nativeGeometry, refls045, reflsSphereColorgen, reflsSphereIncluded));
                                    refls045 = null;
                                    reflsSphereIncluded = null;
                                    reflsSphereColorgen = null;
                                }

                                // The current row becomes the first point of a new geometry run,
                                // and of a new color if the key changed.
                                currentGeometry = geometry;
                                oldName = name;
                                oldNumber = number;
                                nameNumber = nameNumberCurrent;
                                AddReflectanceDictionaryForGeometryIfNecessary(geometry, reflectanceValuesForGeometries);
                                reflectanceValuesForGeometries[geometry].Add(wavelength, reflectance);
                            }

                            // After the loop, the last geometry run is converted and the last
                            // color emitted; with no rows neither step runs and an empty list is
                            // returned.
                            if (currentGeometry != null)
                            {
                                AddReflectancesToArrays(reflectanceValuesForGeometries[currentGeometry.Value], currentGeometry.Value, ref refls045, ref reflsSphereColorgen, ref reflsSphereIncluded);
                                reflectanceValuesForGeometries.Clear();
                            }

                            if (nameNumber != null)
                            {
                                fandeckColors.Add(_fandeckColorFactory.CreateFandeckColor(oldName, oldNumber, 0, nativeGeometry, refls045, reflsSphereColorgen, reflsSphereIncluded));
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Error("GetColorItemsForColorCollection: ", ex);
                        throw;
                    }

                }

                sqlConnection.Close();

            }
            return fandeckColors;
        }

        public SoldaTix.Fandeck.FandeckColor GetFandeckColor(string name, string number, int index, EGeometry geometry, float[] refls045, float[] reflsSphereIncluded, float[] reflsSphereColorgen)
        {
            // Passes the arguments straight to the factory, for callers that already hold the
            // reflectance arrays.
            return _fandeckColorFactory.CreateFandeckColor(name, number, index, geometry, refls045, reflsSphereIncluded, reflsSphereColorgen);
        }
    }
}
