/*
 * Product-name contracts. IProductNamesCollector takes option lists one product at a time.
 * IProductNamesSQL adds loading from SQL or a database, saving as XML or CSV strings, and writing
 * products back. The factory builds either that type or an IProductNamesIO from a path.
 */
using System.Collections.Generic;
using SoldaTix;
using SoldaTix.ProductOptions;
using SoldaTix.ProductNames;
using WombatDao.MatchRite;

namespace WombatDao.ProductNames
{
    public interface IProductNamesCollector
    {        
        void AddProductOption(List<string> options, string productName);
    }

    public interface IProductNamesSQL : IProductNamesCollector
    {        

        List<ProductOptions> LoadFromSQL();

        /// <summary>
        /// option2IsProductName is a caller-chosen flag that SaveAsXML takes.
        /// </summary>
        string SaveAsXML(bool option2IsProductName);

        string SaveAsCSV();        

        bool UpdateSQLProducts(List<ProductOptions> products);        

        List<ProductOptions> LoadFromDatabase();
    }

    public interface IProductNamesSQLFactory
    {
        /// <summary>
        /// Two creators take a path: one returns the SQL-backed type, the other an IProductNamesIO.
        /// </summary>
        IProductNamesSQL CreateSQLProductNames(string path);

        IProductNamesIO Create( string path );

        EApplicationType ApplicationType { get; }
    }

}
