/*
 * Read-side contract over paint and color collection databases, with each query scoped to an
 * IDatabase. It returns product lists, can sizes, bases, colorants, color items, delimiters,
 * barcode readers and colorant file names. It also looks up formula designators for color
 * collections, paint lines, fandecks and custom colors. Many lookups come in linked and unlinked
 * forms, and in forms keyed by one product name or by a list of selections.
 */
using System.Collections.Generic;
using System.ComponentModel;
using PriviDor.Dao;
using SoldaTix;
using SoldaTix.BaseBarcode;
using SoldaTix.CanSizes;
using SoldaTix.Formulation;
using SoldaTix.Paint;

namespace WombatDao
{
    public interface IWombatDao
    {
        IList<string> GetListofProductsFor(IDatabase database);

        /// <summary>
        /// The sorted counterpart of GetUnsortedCanSizesFor.
        /// </summary>
        IList<ICanSize> GetCanSizesFor(IDatabase database);

        IList<ICanSize> GetUnsortedCanSizesFor(IDatabase database);

        IList<ICanSize> GetCanSizesFor(IDatabase database, string productName);

        /// <summary>
        /// Overload keyed by a list of selections instead of a single product name.
        /// </summary>
        IList<ICanSize> GetCanSizesFor(IDatabase database, IList<string> selections);

        IList<EMatchriteIlluminant> GetAvailableIlluminants();

        List<IBase> GetBasesForDatabase(IDatabase database);

        List<IBase> GetBasesForDatabaseAndCanSize(IDatabase database, ICanSize canSize);

        List<IBase> GetBasesForDatabaseAndProductLine(IDatabase database, string productName);

        /// <summary>
        /// Filters bases by both product line and can size. The two-argument overloads above each
        /// filter on only one of these.
        /// </summary>
        List<IBase> GetBasesForDatabase(IDatabase database, string productLine, ICanSize canSize);

        List<IBase> GetBasesForColorMatchingDatabase(IDatabase database, IList<string> selections, ICanSize canSize);

        /// <summary>
        /// The Unlinked overloads mirror the four GetBasesForDatabase variants above. The
        /// product-line parameter is named unlinkedProductLine in these.
        /// </summary>
        List<IBase> GetBasesForDatabaseUnlinked(IDatabase database);

        List<IBase> GetBasesForDatabaseAndCanSizeUnlinked(IDatabase database, ICanSize canSize);

        List<IBase> GetBasesForDatabaseAndUnlinkedProductLine(IDatabase database, string unlinkedProductLine);

        List<IBase> GetBasesForDatabaseUnlinked(IDatabase database, string unlinkedProductLine, ICanSize canSize);

        List<IColorant> GetColorantsForDatabase(IDatabase database);

        /// <summary>
        /// colorCollection defaults to null when omitted.
        /// </summary>
        IList<IColorItem> GetColorsItemsForColorCollection(IDatabase colorCollectionDatabase, string colorCollection = null);

        /// <summary>
        /// sender is typed as object, so any progress or cancellation object a caller passes must
        /// be cast by the implementation.
        /// </summary>
        IList<FormulaDesignator> LookupFormulaDesignatorsFor(IDatabase colorCollectionDatabase, IDatabase paintDatabase,
                                                             string colorCollectionSearchFilter, string productLineSearchFilter,
                                                             ICanSize canSizeSearchFilter, IBase baseSearchFilter,
                                                             string collectionName, object sender);

        /// <summary>
        /// This overload adds linkedFormulaBookDatabase and takes a BackgroundWorker instead of an
        /// object sender.
        /// </summary>
        IList<FormulaDesignator> GetCustomColorFormulaDesignatorsFor(string colorName, string colorNumber,
                                                                     System.Drawing.Color colorColor, IDatabase paintDatabase,
                                                                     string productLineSearchFilter, ICanSize canSizeSearchFilter,
                                                                     IBase baseSearchFilter, IDatabase linkedFormulaBookDatabase,
                                                                     BackgroundWorker worker);

        IList<FormulaDesignator> GetCustomColorFormulaDesignatorsFor(string colorName, string colorNumber,
                                                                     System.Drawing.Color colorColor, IDatabase paintDatabase,
                                                                     string productLineSearchFilter, ICanSize canSizeSearchFilter,
                                                                     IBase baseSearchFilter, BackgroundWorker worker);

        /// <summary>
        /// The product-name overload of GetColorantFileFor. The overload after it takes a
        /// selections list.
        /// </summary>
        string GetColorantFileFor(IDatabase database, string productName);

        string GetColorantFileFor(IDatabase database, List<string> selections);

        IList<IBase> GetBasesForColorantFile(IDatabase database, string colorantFile);

        IPaintDatabaseDao PaintDatabaseDaoForDatabase(IDatabase database);

        IBaseBarcodeReader GetBaseBarcodeReader(IDatabase database);

        /// <summary>
        /// Paired with GetSelectionsForProductName, which maps the other way between a product name
        /// and its selection list.
        /// </summary>
        string GetProductNameForSelections(IDatabase database, IList<string> selections);

        IList<string> GetSelectionsForProductName(IDatabase database, string productName);

        string GetColorantSetNameForDatabase(IDatabase database);

        bool HasProductLine(IDatabase database, string productName);

        IDelimiters GetDelimiters(IDatabase database);

        IList<string> GetColorCollectionListForPaintLine(IDatabase database);

        IList<string> GetColorCollectionsForFandeck(IDatabase database);

        IList<FormulaDesignator> LookupFormulaDesignatorsForPaintLine(IDatabase colorCollectionDatabase, string colorCollectionName,
                                                                      IDatabase paintDatabase, string colorCollectionSearchFilter,
                                                                      string productLineSearchFilter, ICanSize canSizeSearchFilter,
                                                                      IBase baseSearchFilter, object sender);

        /// <summary>
        /// Takes the same parameters as LookupFormulaDesignatorsForPaintLine, as a separate
        /// "AsFandeck" lookup.
        /// </summary>
        IList<FormulaDesignator> LookupFormulaDesignatorsForPaintLineAsFandeck(IDatabase colorCollectionDatabase, string colorCollectionName,
                                                                               IDatabase paintDatabase, string colorCollectionSearchFilter,
                                                                               string productLineSearchFilter, ICanSize canSizeSearchFilter,
                                                                               IBase baseSearchFilter, object sender);

        bool PaintLineSupportsFormulation(IDatabase paintLine);

        /// <summary>
        /// Returns IEnumerable rather than IList, so callers get no Count or indexer without first
        /// copying the results.
        /// </summary>
        IEnumerable<FormulaDesignator> LookupFormulaDesignatorsForFormulaBookAsFandeck(IDatabase database, IDatabase paintDatabase,
                                                                                       string searchFilter, string productLineSearchFilter,
                                                                                       ICanSize canSizeSearchFilter, IBase baseSearchFilter,
                                                                                       object sender, IList<IDatabase> allFandecks);
    }
}
