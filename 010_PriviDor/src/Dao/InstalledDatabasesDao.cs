/*
 * Finds installed databases by scanning each subfolder of the data directory, reading its name.dat
 * and keeping the folders whose part number maps to the requested kind. The kind lists, other than
 * screen saver and logo, rescan the disk on every call, so there is no caching. Each part-number
 * lookup builds its kind's full list and takes the first exact match. Folders are visited in
 * case-insensitive name order, which decides which of two folders with the same part number wins.
 * CboNumber is read separately through MRConfig.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using log4net;
using SoldaTix;
using WombatLegacy;
using WombatLegacy.Dao;

namespace PriviDor.Dao
{
    /// <summary>
    /// The databases installed under the data directory: one folder each, described by its
    /// name.dat (part number, version, name). The part number tells the kind: 705 formula book,
    /// 706 fandeck, 703/803 colour-matching (paint) database, 903 paint line.
    /// </summary>
    public class InstalledDatabasesDao : IInstalledDatabasesDao
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(InstalledDatabasesDao));
        private readonly string _dataDirectory;

        /// <summary>
        /// Uses the data directory from the configuration; the other constructor accepts any
        /// directory.
        /// </summary>
        public InstalledDatabasesDao() : this(WombatConfig.GetWombatDataDirectory())
        {
        }

        public InstalledDatabasesDao(string dataDirectory)
        {
            _dataDirectory = dataDirectory;
        }

        public IList<IDatabase> GetFandeckDatabases()
        {
            return GetInstalledDatabases(EDatabaseType.Fandeck);
        }

        public IList<IDatabase> GetFormulaBookDatabases()
        {
            return GetInstalledDatabases(EDatabaseType.FormulaBook);
        }

        public IList<IDatabase> GetColorMatchingDatabases()
        {
            return GetInstalledDatabases(EDatabaseType.ColorMatchingDB);
        }

        /// <summary>
        /// No part type in the tree names a screen saver database, so none is found.
        /// </summary>
        public IList<IDatabase> GetScreenSaverDatabases()
        {
            return new List<IDatabase>();
        }

        /// <summary>
        /// No part type in the tree names a logo database, so none is found.
        /// </summary>
        public IList<IDatabase> GetLogoDatabases()
        {
            return new List<IDatabase>();
        }

        public IList<IDatabase> GetPaintLineDatabases()
        {
            return GetInstalledDatabases(EDatabaseType.PaintLine);
        }

        public IDatabase GetFandeckDatabaseForPartNumber(string partNumber)
        {
            return FindPart(GetFandeckDatabases(), partNumber);
        }

        public IDatabase GetFormulaBookDatabaseForPartNumber(string partNumber)
        {
            return FindPart(GetFormulaBookDatabases(), partNumber);
        }

        public IDatabase GetPaintDatabaseForPartNumber(string partNumber)
        {
            var database = FindPart(GetColorMatchingDatabases(), partNumber);
            // A folder named after the part number that yields no colour-matching database means
            // it is installed but unreadable, lacks name.dat, or has a part number of another
            // kind. That case throws instead of returning null; the other part lookups return null
            // in both cases.
            if (database == null && Directory.Exists(Path.Combine(_dataDirectory, partNumber)))
            {
                throw new FileLoadException("Database exists but is missing key files", partNumber);
            }
            return database;
        }

        public IDatabase GetPaintLineDatabasesForPartNumber(string partNumber)
        {
            return FindPart(GetPaintLineDatabases(), partNumber);
        }

        public bool HasPaintDatabaseForPartNumber(string partNumber)
        {
            // Unlike GetPaintDatabaseForPartNumber, this never throws for a broken folder; it just
            // returns false.
            return FindPart(GetColorMatchingDatabases(), partNumber) != null;
        }

        public IDatabase GetScreenSaverDatabaseForPartNumber(string partNumber)
        {
            // Always null, since the screen saver list is always empty.
            return FindPart(GetScreenSaverDatabases(), partNumber);
        }

        public IDatabase GetLogoDatabaseForPartNumber(string partNumber)
        {
            return FindPart(GetLogoDatabases(), partNumber);
        }

        public uint CboNumber
        {
            get
            {
                // A fresh MRConfig is created and disposed for every read of the number.
                using (var mrConfig = new MRConfig())
                {
                    return mrConfig.GetCBO();
                }
            }
        }

        private static IDatabase FindPart(IEnumerable<IDatabase> databases, string partNumber)
        {
            // Exact, case-sensitive string comparison; with duplicates, the first in folder order
            // is returned.
            return databases.FirstOrDefault(database => database.Part == partNumber);
        }

        private IList<IDatabase> GetInstalledDatabases(EDatabaseType type)
        {
            var databases = new List<IDatabase>();
            // A missing data directory gives an empty list rather than an exception.
            if (!Directory.Exists(_dataDirectory))
            {
                return databases;
            }
            // Sorting makes the result order, and so the duplicate winner in FindPart, independent
            // of the order the file system lists folders in.
            foreach (var directory in Directory.GetDirectories(_dataDirectory).OrderBy(d => d, StringComparer.OrdinalIgnoreCase))
            {
                // Both spellings are checked for case-sensitive file systems; any other mixed-case
                // spelling is not found there.
                if (!File.Exists(Path.Combine(directory, "name.dat")) && !File.Exists(Path.Combine(directory, "NAME.DAT")))
                {
                    continue;
                }
                NameDat nameDat;
                try
                {
                    nameDat = new NameDat(directory);
                }
                catch (Exception e)
                {
                    // A folder whose name.dat cannot be read is not an installed database.
                    Log.Warn("Skipping database folder " + directory + ": " + e.Message);
                    continue;
                }
                // An unknown part number maps to null, which never equals type, so such folders
                // are skipped.
                if (TypeOfPart(nameDat.PartNumber) == type)
                {
                    databases.Add(DatabaseFactory.CreateDatabase(nameDat.Name, directory, nameDat.PartNumber, nameDat.Version, type));
                }
            }
            return databases;
        }

        /// <summary>
        /// Matching uses Contains, not equality, and the first matching check wins; a part number
        /// containing more than one type code takes the kind tested first.
        /// </summary>
        private static EDatabaseType? TypeOfPart(string partNumber)
        {
            if (partNumber.Contains(Database.TypeFormulaBook)) return EDatabaseType.FormulaBook;
            if (partNumber.Contains(Database.TypeFandeck)) return EDatabaseType.Fandeck;
            if (partNumber.Contains(Database.TypePaintLine)) return EDatabaseType.PaintLine;
            // Two different codes both map to a colour-matching database.
            if (partNumber.Contains(Database.TypePaintDb) || partNumber.Contains(Database.Type803)) return EDatabaseType.ColorMatchingDB;
            return null;
        }
    }
}
