using System.Collections.Generic;
using ColorLibWrapper.ColorSpace;
using SoldaTix;
using SoldaTix.Fandeck;
using SoldaTix.Utility;

namespace PriviDor.Dao
{
    /// <summary>
    /// Interface for fan deck database access
    /// </summary>
    public interface IFandeckDao
    {
        /// <summary>
        /// Returns the list of <see cref="IColorItem"/>s.
        /// </summary>
        /// <param name="database"></param>
        /// <param name="colorCollection"></param>
        /// <returns></returns>
        IList<IColorItem> GetColorItemsForFandeckBook(IDatabase database, string colorCollection);

        /// <summary>
        /// Returns the list of <see cref="IColorItem"/>s.
        /// </summary>
        /// <param name="database"></param>
        /// <param name="searchFilter"></param>
        /// <param name="colorCollection"></param>
        /// <param name="sender"></param>
        /// <returns></returns>
        IList<IColorItem> GetColorItemsForFandeckBook(IDatabase database, string searchFilter, string colorCollection, object sender);

        /// <summary>
        /// Get a color from the fandeck
        /// </summary>
        /// <param name="database"></param>
        /// <param name="name"></param>
        /// <param name="number"></param>
        /// <returns></returns>
        FandeckColor GetColorItem(IDatabase database, string name, string number);

        /// <summary>
        /// Create a GARROVIA fandeck
        /// </summary>
        /// <param name="fandeckOutputFolder"></param>
        /// <param name="fandeckName"></param>
        /// <param name="fandeckPartNumber"></param>
        /// <param name="fandeckVersion"></param>
        void CreateFandeck(string fandeckOutputFolder, string fandeckName, string fandeckPartNumber, string fandeckVersion);

        /// <summary>
        /// Create a GARROVIA fandeck
        /// </summary>
        /// <param name="fandeckPath"></param>
        /// <param name="fandeckColors"></param>
        /// <param name="progressReporter"></param>
        /// <param name="onSaveProgressPercentChanged"></param>
        /// <param name="onBusyTextChanged"></param>
        void AddFandeckColors(string fandeckPath, IList<FandeckColor> fandeckColors, IProgressReporter progressReporter,
            GenericEventWithIntHandler onSaveProgressPercentChanged = null, GenericEventWithStringHandler onBusyTextChanged = null);

        /// <summary>
        /// Gets all the colors in the fandeck's database
        /// </summary>
        /// <param name="database"></param>
        /// <param name="colorCollection">
        /// Not all fandecks have a color collection so this should only be supplied if
        /// one exists.
        /// </param>
        /// <param name="onSaveProgressPercentChanged"></param>
        /// <param name="onBusyTextChanged"></param>
        /// <param name="analyzingDatabaseStatus"></param>
        /// <param name="preparingToConvertStatus"></param>
        /// <param name="readingRecordStatus"></param>
        /// <returns></returns>
        IEnumerable<FandeckColor> GetFandeckColorsForFandeck(IDatabase database, string colorCollection = null,
                                        GenericEventWithIntHandler onSaveProgressPercentChanged = null,
                                        GenericEventWithStringHandler onBusyTextChanged = null,
                                        string analyzingDatabaseStatus = null,
                                        string preparingToConvertStatus = null,
                                        string readingRecordStatus = null);

        /// <summary>
        /// Get the indicated fandeck color
        /// </summary>
        /// <param name="name"></param>
        /// <param name="number"></param>
        /// <param name="index"></param>
        /// <param name="geometry"></param>
        /// <param name="refls045"></param>
        /// <param name="reflsSphereIncluded"></param>
        /// <param name="reflsSphereColorgen"></param>
        /// <returns></returns>
        FandeckColor GetFandeckColor(string name, string number, int index, EGeometry geometry, float[] refls045, float[] reflsSphereIncluded, float[] reflsSphereColorgen);

        /// <summary>
        /// Deattach the SQL portion of a GARROVIA fandeck
        /// </summary>
        /// <param name="fandeckPath"></param>
        void DetatchSQLDatabase(string fandeckPath);

        /// <summary>
        /// Gets all the geometries for which this fandeck has been measured at
        /// </summary>
        /// <param name="database"></param>
        /// <returns></returns>
        List<EGeometry> GetAvailableGeometriesForFandeck(IDatabase database);

        /// <summary>
        /// Gets all the IDs for the color collections that are in this database
        /// </summary>
        /// <param name="colorCollectionDatabase"></param>
        /// <returns></returns>
        IEnumerable<string> GetColorCollectionsForFandeck(IDatabase colorCollectionDatabase);
    }
}
