using System.Collections.Generic;
using SoldaTix.BaseBarcode;
using SoldaTix.CanSizes;
using SoldaTix.ProductNames;
using SoldaTix.ProductOptions;

namespace SoldaTix.Paint
{
    /// <summary>
    /// Read access to the product options, can sizes, bases and colorants of a paint database
    /// (bases, colorants, delimiters, barcodes and product names as every DAO answers them).
    /// </summary>
    public interface IPaintDatabaseDao : IDaoCommon
    {
        List<ICanSize> GetCanSizesFor(IDatabase database);
        List<ICanSize> GetCanSizesFor(IDatabase database, string productLine);
        List<ICanSize> GetCanSizesFor(IDatabase database, IList<string> selections);
        List<ICanSize> GetUnsortedCanSizesFor(IDatabase database);
        IProductNames GetProductLinesFor(IDatabase database);
        List<IBase> GetBasesFor(IDatabase database, string productLine, ICanSize canSize);
        List<IBase> GetBasesFor(IDatabase database, IList<string> selections, ICanSize canSize);
        List<IBase> GetBasesForDatabaseAndCanSize(IDatabase database, ICanSize canSize);
        List<IBase> GetBasesForDatabaseAndProductLine(IDatabase database, string productLine);
        List<IBase> GetBasesForColorantFile(IDatabase database, string colorantFile);
        string GetColorantFileFor(IDatabase database, string productName);
        string GetColorantFileFor(IDatabase database, List<string> selections);
        List<Category> GetOptionCategoriesForDatabase(IDatabase database);
    }

    /// <summary>
    /// The header values and product-line helpers of an 803 paint database.
    /// </summary>
    public interface IPaintDatabaseDao803 : IPaintDatabaseDao
    {
        string GetVelocisNameForDatabase(IDatabase database);
        double GetShotSizeForDatabase(IDatabase database);
        string GetPartNumberForDatabase(IDatabase database);
        string GetSortCriteriaForDatabase(IDatabase database);
        string GetAutoIlluminantFor(IDatabase database, string lastProductSelection);
        string GetProductLineSelectionFromSelections(IDatabase database, IList<string> selections);
    }
}
