using System;
using System.Collections.Generic;
using System.Linq;
using PriviDor.Dao;
using SoldaTix;

namespace WombatDao.CustomerFiles
{
    /// <summary>
    /// The installed databases a saved formula can come from (paint databases and paint lines),
    /// sorted by name; the sorted list keeps only the part numbers IPaintLines enables, when it
    /// names any.
    /// </summary>
    public class InstalledPaintLineFactory : IPaintLineFactory
    {
        private readonly IInstalledDatabasesDao _installedDatabasesDao;
        private readonly IPaintLines _paintLines;

        public InstalledPaintLineFactory(IInstalledDatabasesDao installedDatabasesDao, IPaintLines paintLines = null)
        {
            _installedDatabasesDao = installedDatabasesDao;
            _paintLines = paintLines;
        }

        public List<IDatabase> GetAllPaintLinesUnfilteredUnSorted()
        {
            return _installedDatabasesDao.GetColorMatchingDatabases().Concat(_installedDatabasesDao.GetPaintLineDatabases())
                                         .GroupBy(db => db.Part, StringComparer.OrdinalIgnoreCase).Select(g => g.First()).ToList();
        }

        public List<IDatabase> GetSortedPaintLines()
        {
            IEnumerable<IDatabase> databases = GetAllPaintLinesUnfilteredUnSorted();
            if (_paintLines != null && _paintLines.EnabledPaintLines != null && _paintLines.EnabledPaintLines.Count > 0)
            {
                databases = databases.Where(db => _paintLines.EnabledPaintLines.Contains(db.Part));
            }
            return SortPaintLines(databases.ToList());
        }

        public List<IDatabase> SortPaintLines(List<IDatabase> unsortedList)
        {
            return unsortedList.OrderBy(db => db.Name, StringComparer.CurrentCultureIgnoreCase).ToList();
        }

        /// <summary>
        /// The database with this part number, or null when none is installed.
        /// </summary>
        public IDatabase FindDatabaseForID(string id)
        {
            return GetAllPaintLinesUnfilteredUnSorted().FirstOrDefault(db => string.Equals(db.Part, id, StringComparison.OrdinalIgnoreCase));
        }
    }

    /// <summary>
    /// Creates the customer files DAO (the class itself is internal to this assembly).
    /// </summary>
    public static class CustomerFilesDaoFactory
    {
        public static ICustomerFilesDao CreateCustomerFilesDao(IWombatDao wombatDao, IPaintLineFactory paintLineFactory, string connectedServer)
        {
            return new CustomerFilesDao(wombatDao, paintLineFactory, connectedServer);
        }
    }
}
