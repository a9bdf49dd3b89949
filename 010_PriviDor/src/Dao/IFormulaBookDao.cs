using System.Collections.Generic;
using SoldaTix;
using SoldaTix.CanSizes;
using SoldaTix.Paint;
using SoldaTix.ProductNames;
using SoldaTix.ProductOptions;

namespace PriviDor.Dao
{
    /// <summary>
    /// Interface for formula book data access
    /// </summary>
    public interface IFormulaBookDao : IDaoCommon
    {
        /// <summary>
        /// Gets a list of the product lines in the database
        /// </summary>
        /// <param name="database"></param>
        /// <returns></returns>
        IProductNames GetProductLinesForFormulaBook(IDatabase database);

        /// <summary>
        /// Gets a list of the can sizes
        /// </summary>
        /// <param name="databasePartNumber"></param>
        /// <returns></returns>
        IList<ICanSize> GetCanSizesForFormulaBook(string databasePartNumber);

        /// <summary>
        /// Gets a list of the can sizes
        /// </summary>
        /// <param name="database"></param>
        /// <returns></returns>
        IList<ICanSize> GetCanSizesForFormulaBook(IDatabase database);

        /// <summary>
        /// Get can sizes for specified product line.
        /// </summary>
        /// <param name="database">DAO database</param>
        /// <param name="productName">product line to get can sizes for</param>
        IList<ICanSize> GetCanSizesForFormulaBook(IDatabase database, string productName);

        /// <summary>
        /// Get can sizes for specified product line and color.
        /// </summary>
        /// <param name="database">DAO database</param>
        /// <param name="productName">product line to get can sizes for</param>
        /// <param name="colorItem">color to use to filter out formula that are not found</param>
        IList<ICanSize> GetCanSizesForFormulaBook(IDatabase database, string productName, IColorCollectionItem colorItem);

        /// <summary>
        /// Takes the name/number and product name search filters and applies a wildcard on
        /// the front and back of them when performing a query.  This is how most users expect
        /// a filter box to work.  Typing in "bl" should find all names/numbers/products with
        /// blue in it.  Technically, the "SearchFilter" function only finds items that start
        /// with the letters "bl".
        /// </summary>
        /// <param name="databaseName"></param>
        /// <param name="nameNumberSearchFilter">
        /// Filter to apply to limit the colors returned.
        /// Search filter applies to both color name and number.
        /// </param>
        /// <param name="productNameSearchFilter"></param>
        /// <param name="fandeckDao"></param>
        /// <param name="sender"></param>
        /// <returns></returns>
        IList<FormulaDesignator> GetFormulaDesignatorsForFormulaBook(string databaseName,
                                                                        string nameNumberSearchFilter,
                                                                        string productNameSearchFilter,
                                                                        IFandeckDao fandeckDao,
                                                                        object sender);

        /// <summary>
        /// Queries the database and returns a list of all menu selections.
        /// Menu selection strings are concatenated in a single menu selections
        /// object.
        /// </summary>
        /// <param name="database"></param>
        /// <returns></returns>
        IList<FormulaBookMenuSelections> GetMenuSelectionsForDatabase(IDatabase database);

        /// <summary>
        /// Queries the database and returns a list of all menu and base selections.
        /// </summary>
        /// <param name="database"></param>
        /// <returns></returns>
        IList<MenuBaseSelections> GetMenuAndBaseSelectionsForDatabase(IDatabase database);

        /// <summary>
        /// Looks for all formulas for a color.
        /// </summary>
        /// <param name="database">DAO database of formula book</param>
        /// <param name="colorName">name of color being sought</param>
        /// <param name="colorNumber">number of color being sought</param>
        /// <param name="autoConvert">whether should return converted formulas if standard/conversion run true</param>
        /// <returns>formulas for specified color</returns>
        IList<Formula> GetFormulasForFormulaBookColorAndNumber(IDatabase database, string colorName, string colorNumber, bool autoConvert = true);

        /// <summary>
        /// Gets all of the formulas for the given formula book, grouped by
        /// color.
        /// </summary>
        /// <param name="database"></param>
        /// <param name="formulas"></param>
        /// <param name="totalNumberFormulas"></param>
        /// <returns></returns>
        IList<IColorItem> GetColorsItemsFormulasForFormulaBook(IDatabase database,
                                                                 out IDictionary<IColorItem, IList<Formula>> formulas,
                                                                 out int totalNumberFormulas);

        /// <summary>
        /// Returns a formula for the given search criteria.  This should be used by all edit boxes.
        /// </summary>
        /// <param name="databasePartNumber"></param>
        /// <param name="colorName"></param>
        /// <param name="colorNumber"></param>
        /// <param name="productLine"></param>
        /// <param name="canSize"></param>
        /// <returns></returns>
        Formula GetFormulaFor(string databasePartNumber,
                               string colorName,
                               string colorNumber,
                               string productLine,
                               string canSize);

        /// <summary>
        /// Gets a list of the colors in the given database.
        /// </summary>
        /// <param name="database"></param>
        /// <returns></returns>
        IList<IColorItem> GetColorsItemsForFormulaBook(IDatabase database);

        /// <summary>
        /// Returns the association defined message.
        /// </summary>
        /// <param name="databasePartNumber">part number of database containing message</param>
        /// <param name="messageID">ID of message</param>
        /// <returns>
        /// non-null message
        /// </returns>
        string GetFormulaMessage(string databasePartNumber, short messageID);

        /// <summary>
        /// Get formula message associated with specified formula.
        /// Message may be null or may be message with no text.
        /// </summary>
        /// <param name="database">database containing formula and message</param>
        /// <param name="messageID">formula message ID</param>
        /// <returns>
        /// Message of specified ID or null if message does not exist.
        /// </returns>
        string GetFormulaMessage(IDatabase database, short messageID);

        /// <summary>
        /// Get bases for the specified database and product line
        /// </summary>
        /// <param name="database">database</param>
        /// <param name="productName">
        /// name of product to get bases for
        /// </param>
        /// <returns>
        /// Strings will be the sizes.  
        /// Base Properties will be Actual Size, Lt, PPG/P2 TotalVolume
        /// </returns>
        List<IBase> GetBasesForDatabase(IDatabase database, string productName);

        /// <summary>
        /// Updates the passed in database with database information (formula book database: product lines, can sizes, menu/base (option) selections).
        /// Note that this method does not filter based on what is in the color collection.
        /// </summary>
        /// <param name="database">An instantiated database object</param>
        void UpdateDatabaseInformation(IDatabase database);

        /// <summary>
        /// Get the reflectance set for the passed in color.  Uses the specified color's name and number properties
        /// to query the database.
        /// </summary>
        /// <param name="colorCollectionItem"></param>
        /// <returns></returns>
        IReflectanceSet GetReflectanceSetForColor(IColorCollectionItem colorCollectionItem);

        /// <summary>
        /// Gets the formula book categories for the given database
        /// </summary>
        /// <param name="database"></param>
        /// <param name="number"></param>
        /// <returns></returns>
        List<Category> GetOptionCategoriesForFormulaBook(IDatabase database, string number);

        /// <summary>
        /// Returns the filtered option categories for formula book color collection database
        /// </summary>
        /// <param name="database"></param>
        /// <param name="selections"></param>
        /// <param name="selectedColorItem"></param>
        /// <returns></returns>
        IEnumerable<SoldaTix.ProductOptions.Option> GetFilteredOptionsForFormulaBookCategory(IDatabase database, List<string> selections, IColorCollectionItem selectedColorItem);

        /// <summary>
        /// Returns the number of options for a particular color database
        /// </summary>
        /// <param name="database"></param>
        /// <param name="number"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        int GetNumberOfOptionsForColor(IDatabase database, string number, string name);
    }
}
