/*
 * Writes a formula book into SQL. AddFormulaBook returns a Guid that the other members take as
 * formulaBookId or formulaBookID when they add formulas, can sizes and delimiters.
 */
using System;
using System.Collections.Generic;
using SoldaTix;
using SoldaTix.CanSizes;
using SoldaTix.ProductNames;
using WombatDao.ProductNames;
using PriviDor.Dao;


namespace WombatDao.MatchRite
{
    public interface IFormulaSqlAdder
    {
        Guid AddFormulaBook(IDatabase database);

        /// <summary>
        /// Adds formulas from converter data. The bool return reports the outcome.
        /// </summary>
        bool AddFormulas(IMatchriteDatabaseConverterData matchriteDatabaseConverterData, Guid formulaBookId, ProductNames.IProductNamesSQL productOptions);

        void AddCansizesForDatabase(IDatabase databaseToAdd, Guid formulaBookID);

        void AddDelimitersToFormulaBook(Guid formulaBookID, FormulaDisplaySettings delimiterSettings);

        /// <summary>
        /// Overload that takes color items with their formulas, product options and product names
        /// instead of converter data, and returns nothing.
        /// </summary>
        void AddFormulas(Guid formulaBookId, IList<IColorItem> colorItems, IDictionary<IColorItem, IList<Formula>> allFormulas,List<SoldaTix.ProductOptions.ProductOptions> productOptions, IProductNames productNames);
    }
}
