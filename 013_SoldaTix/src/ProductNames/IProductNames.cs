using System.Collections.Generic;
using SoldaTix.Utility;

namespace SoldaTix.ProductNames
{
    /// <summary>
    /// Two-way map between menu selection paths and product names.
    /// </summary>
    public interface IProductNames
    {
        string GetProductNameFor(IList<string> optionSelections);
        IList<string> GetSelectionsForProductName(string productName);
        IList<string> GetAllProductNames();
        int NumberProductNames { get; }
    }

    /// <summary>
    /// Writes the ProductNames.xml of a database.
    /// </summary>
    public interface IProductNameGenerator
    {
        void GenerateProductNamesFile(IDatabase database);
    }

    public interface IProductNameFactory
    {
        IProductNames LoadProductNames(IDatabase database);
        IProductNames CreateEmptyProductNames();
    }

    /// <summary>
    /// Reads the product options of one database and writes them as ProductNames.xml.
    /// </summary>
    public interface IProductNamesIO
    {
        List<ProductOptions.ProductOptions> Load(bool isGetFromSQL = false);
        string SaveAsXML(bool useOption);
    }

    public interface IProductNamesIOFactory
    {
        IProductNamesIO Create(string path);
    }

    public delegate IFileUtils CreateFileUtilsDelegate();
}
