using System.Collections.Generic;
using System.Drawing;
using SoldaTix;
using SoldaTix.Paint;
using SoldaTix.Utility;

namespace PriviDor.Dao
{
    /// <summary>
    /// DAO for paint line databases.  This interface combines all of the functionality required
    /// to work with a paint line database.
    /// </summary>
    public interface IPaintLineDao : IFormulaBookDao, IFandeckDao, IPaintDatabaseDao
    {
        /// <summary>
        /// Gets the names of all color collections known to the paint line database.  Exclude oracle, color
        /// gen, and the RGB collection.
        /// </summary>
        /// <param name="database">paint database of interest</param>
        /// <returns>non-null sorted list of color collections</returns>
        IList<string> GetColorCollectionsForPaintLine(IDatabase database);

        /// <summary>
        /// Get color collection for collection name of formula book
        /// </summary>
        /// <param name="database">database of formula book</param>
        /// <param name="colorCollection">collection to locate</param>
        /// <returns>color collection; otherwise empty list</returns>
        IList<IColorItem> GetColorItemsForColorCollection(IDatabase database, string colorCollection);

        /// <summary>
        /// Composes a list of <see cref="FormulaDesignator"/> based on the provided inputs.
        /// </summary>
        /// <param name="databasePartNumber"></param>
        /// <param name="collectionName"></param>
        /// <param name="nameNumberSearchFilter">
        /// Filter to apply to limit the colors returned.
        /// Search filter applies to both color name and number.
        /// </param>
        /// <param name="productNameSearchFilter"></param>
        /// <param name="fandeckDao"></param>
        /// <param name="sender"></param>
        /// <returns></returns>
        IList<FormulaDesignator> GetFormulaDesignatorsForPaintLine(string databasePartNumber,
                                                                     string collectionName,
                                                                     string nameNumberSearchFilter,
                                                                     string productNameSearchFilter,
                                                                     IFandeckDao fandeckDao,
                                                                     object sender);

        /// <summary>
        /// Whether the paint database supports formulation
        /// </summary>
        /// <param name="database"></param>
        /// <returns></returns>
        bool SupportsFormulation(IDatabase database);

        /// <summary>
        /// Extracts an IFS file from an APP into a specified folder
        /// </summary>
        /// <param name="paintDatabase"></param>
        /// <param name="ifsFile"></param>
        /// <param name="destination"></param>
        void ExtractIFSFile(IDatabase paintDatabase, string ifsFile, string destination);

        /// <summary>
        /// Returns the RGB value for the colorant with the specified name
        /// </summary>
        /// <param name="database"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        Color GetRGBForColorant(IDatabase database, string name);
    }
}
