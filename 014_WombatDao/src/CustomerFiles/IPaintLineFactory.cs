/*
 * Supplies paint line databases as IDatabase lists, either sorted or raw. It also finds a single
 * database by string id and sorts any list handed to it.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using SoldaTix;
using WombatDao.MatchRite;
using WombatLegacy;
using log4net;
using PriviDor.Dao;

namespace WombatDao.CustomerFiles
{
    public interface IPaintLineFactory
    {
        List<IDatabase> GetSortedPaintLines();
        IDatabase FindDatabaseForID(string id);
        List<IDatabase> GetAllPaintLinesUnfilteredUnSorted();
        /// <summary>
        /// Sorts a caller-supplied list, such as the one from GetAllPaintLinesUnfilteredUnSorted,
        /// and returns the result as a list.
        /// </summary>
        List<IDatabase> SortPaintLines( List<IDatabase> unsortedList );
    }
}
