using System.Collections.Generic;
using System.IO;
using SoldaTix;

namespace PriviDor.Dao
{
    /// <summary>
    /// Interface for assembling available, installed databases
    /// </summary>
    public interface IInstalledDatabasesDao
    {
        /// <summary>
        /// Get valid fandeck databases.
        /// </summary>
        /// <returns>non-null list of valid databases</returns>
        IList<IDatabase> GetFandeckDatabases();

        /// <summary>
        /// Get all valid Formula Book databases
        /// </summary>
        /// <returns>non-null valid databases</returns>
        IList<IDatabase> GetFormulaBookDatabases();

        /// <summary>
        /// Valid color matching databases
        /// </summary>
        /// <returns>non-null databases</returns>
        IList<IDatabase> GetColorMatchingDatabases();

        /// <summary>
        /// Get all ScreenSaver databases
        /// </summary>
        /// <returns>non-null collection of databases</returns>
        IList<IDatabase> GetScreenSaverDatabases();

        /// <summary>
        /// Get all Logo databases
        /// </summary>
        /// <returns>non-null collection of databases</returns>
        IList<IDatabase> GetLogoDatabases();

        /// <summary>
        /// Get all paint line databases
        /// </summary>
        /// <returns>non-null list of paint line databases</returns>
        IList<IDatabase> GetPaintLineDatabases();

        /// <summary>
        /// Locate paint line fandeck database.
        /// </summary>
        /// <param name="partNumber"> part number of paint line</param>
        /// <returns> matching paint line fandeck; null if not found.</returns>
        IDatabase GetFandeckDatabaseForPartNumber(string partNumber);

        /// <summary>
        /// Locate formula book database by part number
        /// </summary>
        /// <param name="partNumber">part number of desired formula book</param>
        /// <returns>null if an valid, installed database or not found</returns>
        IDatabase GetFormulaBookDatabaseForPartNumber(string partNumber);

        /// <summary>
        /// Locate paint database by part number
        /// </summary>
        /// <param name="partNumber">part number of paint database to look for</param>
        /// <returns>
        /// database containing colors or null.
        /// </returns>
        /// <exception cref="FileLoadException">
        /// Database exists but is missing key files
        /// </exception>
        IDatabase GetPaintDatabaseForPartNumber(string partNumber);

        /// <summary>
        /// Locate paint line fandeck database.
        /// </summary>
        /// <param name="partNumber">part number of paint line</param>
        /// <returns> matching paint line fandeck; null if not found.</returns>
        IDatabase GetPaintLineDatabasesForPartNumber(string partNumber);

        /// <summary>
        /// Whether system has paint line with specified part number.
        /// </summary>
        /// <param name="partNumber">paint line number to look for</param>
        /// <returns>true if database for part number exists.</returns>
        bool HasPaintDatabaseForPartNumber(string partNumber);

        /// <summary>
        /// Find ScreenSaver database with part number.
        /// </summary>
        /// <param name="partNumber">part number to search for</param>
        /// <returns>database is matching database is found; otherwise null</returns>
        IDatabase GetScreenSaverDatabaseForPartNumber(string partNumber);

        /// <summary>
        /// Locate Logo database.
        /// </summary>
        /// <param name="partNumber">part number of database to search for</param>
        /// <returns>matching logo database if found; otherwise null</returns>
        IDatabase GetLogoDatabaseForPartNumber(string partNumber);

        /// <summary>
        /// Gets the CBO number for the installed Matchrite
        /// </summary>
        uint CboNumber { get; }
    }
}
