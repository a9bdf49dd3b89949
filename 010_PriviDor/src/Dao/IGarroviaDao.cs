using System.Collections.Generic;
using SoldaTix;
using SoldaTix.CanSizes;
using SoldaTix.Fandeck;
using SoldaTix.ProductNames;
using SoldaTix.Utility;

namespace PriviDor.Dao
{
    /// <summary>
    /// Interface for GARROVIA Databases
    /// </summary>
    public interface IGarroviaDao
    {
        /// <summary>
        /// Gets all FandeckDatabases
        /// </summary>
        IList<IDatabase> FandeckDatabases { get; }

        /// <summary>
        /// Gets all FormulaBookDatabases
        /// </summary>
        IList<IDatabase> FormulaBookDatabases { get; }

        /// <summary>
        /// Gets all PaintDatabases
        /// </summary>
        IList<IDatabase> PaintDatabases { get; }

        /// <summary>
        /// Gets all ScreenSaverDatabases
        /// </summary>
        IList<IDatabase> ScreenSaverDatabases { get; }

        /// <summary>
        /// Gets all LogoDatabases
        /// </summary>
        IList<IDatabase> LogoDatabases { get; }

        /// <summary>
        /// Gets the CBO number for the installed Matchrite
        /// </summary>
        uint CboNumber { get; }

        /// <summary>
        /// Get formula book color items.
        /// </summary>
        /// <param name="database">formula book database</param>
        /// <returns>color items</returns>
        IList<IColorItem> GetColorsItemsForFormulaBook(IDatabase database);

        /// <summary>
        /// Create a designator of a formula.
        /// Result will match the database and selections.
        /// </summary>
        /// <param name="database">formula book database</param>
        /// <param name="nameNumberSearchFilter">
        /// Filter to apply to limit the colors returned.
        /// Search filter applies to both color name and number.
        /// </param>
        /// <param name="optionSelections">area's selection's: see GetMenuAndPaintBaseSelections</param>
        /// <param name="productLineName">product line option for formula book</param>
        /// <param name="fandeckDao">data access object for a fandeck</param>
        /// <returns>list of designators</returns>
        IList<FormulaDesignator> GetFormulaDesignatorsForFormulaBook(IDatabase database, string nameNumberSearchFilter,
                                                                     IList<string> optionSelections, string productLineName,
                                                                     IFandeckDao fandeckDao);

        /// <summary>
        /// Create a designator of all product line formulas.
        /// </summary>
        /// <param name="database">formula book database</param>
        /// <param name="nameNumberSearchFilter">
        /// Filter to apply to limit the colors returned.
        /// Search filter applies to both color name and number.
        /// </param>
        /// <param name="productNames">all product lines in database</param>
        /// <param name="fandeckDao">data access object for a fandeck</param>
        /// <returns>list of designators</returns>
        IList<FormulaDesignator> GetFormulaDesignatorsForAllProductsForFormulaBook(IDatabase database, string nameNumberSearchFilter, IProductNames productNames, IFandeckDao fandeckDao);

        /// <summary>
        /// Returns an object that lists the can sizes for the given database
        /// </summary>
        /// <param name="database"></param>
        /// <returns></returns>
        IEnumerable<ICanSize> GetCanSizesForFormulaBook(IDatabase database);

        /// <summary>
        /// Returns all of the formulas for the given color in the provided database
        /// </summary>
        /// <param name="database">DAO database containing formulations</param>
        /// <param name="colorName">name of color</param>
        /// <param name="colorNumber">number of color</param>
        /// <param name="addConvertedFormulas">whether conversion formulas should be addded</param>
        /// <returns>
        /// list of all formulas for the specified color
        /// </returns>
        IList<Formula> GetFormulasForFormulaBookColorAndNumber(IDatabase database, string colorName, string colorNumber, bool addConvertedFormulas = true);

        /// <summary>
        /// Queries the database and returns a list of all menu selections.
        /// Menu selection strings are concatenated in a single menu selections
        /// object.
        /// </summary>
        /// <param name="database"></param>
        /// <returns></returns>
        IList<FormulaBookMenuSelections> GetMenuSelectionsForDatabase(IDatabase database);

        /// <summary>
        /// Gets all of the formulas for the given formula book, grouped by
        /// color.
        /// </summary>
        /// <param name="database"></param>
        /// <param name="onUpdatePercentComplete"></param>
        /// <param name="onUpdateBusyMessage"></param>
        /// <param name="analyzingDatabaseStatus"></param>
        /// <param name="preparingToConvertStatus"></param>
        /// <param name="readingRecordStatus"></param>
        /// <param name="formulas"></param>
        /// <param name="totalFormulas"></param>
        /// <returns></returns>
        IList<IColorItem> GetColorsItemsFormulasForFormulaBook(IDatabase database,
                                                                GenericEventWithIntHandler onUpdatePercentComplete,
                                                                GenericEventWithStringHandler onUpdateBusyMessage,
                                                                string analyzingDatabaseStatus,
                                                                string preparingToConvertStatus,
                                                                string readingRecordStatus,
                                                                out IDictionary<IColorItem, IList<Formula>> formulas,
                                                                out int totalFormulas);

        /// <summary>
        /// Gets all of the formulas for the given formula book, grouped by
        /// color.
        /// </summary>
        /// <remarks>
        /// Convenience overload that allows not passing in status values.
        /// </remarks>
        /// <param name="database"></param>
        /// <param name="formulas"></param>
        /// <param name="totalFormulas"></param>
        /// <returns></returns>
        IList<IColorItem> GetColorsItemsFormulasForFormulaBook(IDatabase database,
                                                                out IDictionary<IColorItem, IList<Formula>> formulas,
                                                                out int totalFormulas);

        /// <summary>
        /// Locates a formula from a color that matches/satisfies given search criteria
        /// </summary>
        /// <param name="database">DAO database to search in for color and formula</param>
        /// <param name="colorName">color to locate</param>
        /// <param name="colorNumber">color number to search for</param>
        /// <param name="optionSelections">0, 1, or 2 options for display</param>
        /// <param name="canSize">can size to locate</param>
        /// <returns>
        /// first formula that meets search criteria.  Null is returned if not formula is found.
        /// </returns>
        Formula GetFormulaBookFormulaFor(IDatabase database, string colorName, string colorNumber, IList<string> optionSelections, string canSize);

        /// <summary>
        /// Loads the colors of a fandeck.
        /// </summary>
        /// <param name="fandeckColorFactory">
        /// Factory to use to get the fandeck colors.
        /// </param>
        /// <param name="database"></param>
        /// <param name="onSaveProgressPercentChanged"></param>
        /// <param name="onBusyTextChanged"></param>
        /// <param name="analyzingDatabaseStatus"></param>
        /// <param name="preparingToConvertStatus"></param>
        /// <param name="readingRecordStatus"></param>
        /// <returns></returns>
        List<FandeckColor> LoadFandeckColors(IFandeckColorFactory fandeckColorFactory,
                                              IDatabase database,
                                              GenericEventWithIntHandler onSaveProgressPercentChanged,
                                              GenericEventWithStringHandler onBusyTextChanged,
                                              string analyzingDatabaseStatus,
                                              string preparingToConvertStatus,
                                              string readingRecordStatus);

        /// <summary>
        /// Returns a <see cref="IDelimiters"/> object for a particular database
        /// </summary>
        /// <returns></returns>
        IDelimiters GetDelimiters(IDatabase database);

        /// <summary>
        /// Gets the fan deck database list.
        /// </summary>
        IList<IDatabase> FandeckDatabaseList { get; }

        /// <summary>
        /// Gets the formula book database list.
        /// </summary>
        IList<IDatabase> FormulaBookDatabaseList { get; }

        /// <summary>
        /// Get/set whether database has rounding of formula turned on or off.
        /// </summary>
        bool FormulaRounding { get; set; }

        /// <summary>
        /// Create a GARROVIA fandeck.
        /// </summary>
        /// <param name="fandeckOutputFolder"></param>
        void CreateGarroviaFandeck(string fandeckOutputFolder);

        /// <summary>
        /// Creates a GARROVIA Fandeck.
        /// </summary>
        /// <param name="fandeckDirectory">path where fandeck will be stored</param>
        /// <param name="fandeckColors"></param>
        /// <param name="progressReporter"></param>
        void AddGarroviaFandeckColors(string fandeckDirectory, IList<FandeckColor> fandeckColors, IProgressReporter progressReporter);

        /// <summary>
        /// Returns a formula book at the given path(SingleTintbase).
        /// NOTE: Do not use this method.  It will not set up the object completely.
        /// </summary>
        /// <param name="databasePath"></param>
        /// <returns></returns>
        IDatabase FormulaBookAtPath(string databasePath);

        /// <summary>
        /// Return a paint database at the given path.
        /// Useful for paint lines like HPR17.
        /// </summary>
        /// <param name="pathOfDatabase">path of database</param>
        /// <returns>database if paint database is found</returns>
        IDatabase PaintDatabaseAtPath(string pathOfDatabase);

        /// <summary>
        /// Create and add color to a formula book
        /// </summary>
        /// <param name="formulaBookName"></param>
        /// <param name="matchriteDatabaseConverterData"></param>
        /// <param name="delimiters"></param>
        /// <param name="formulaBookLogger"></param>
        /// <param name="isCrfFormulaBook"></param>
        bool AddGarroviaFormulaBookColors(string formulaBookName,
                                                IMatchriteDatabaseConverterData matchriteDatabaseConverterData, 
                                                IDelimiters delimiters, 
                                                WombatLegacy.Crf.IConversionLogger formulaBookLogger, 
                                                bool isCrfFormulaBook);

    }
}
