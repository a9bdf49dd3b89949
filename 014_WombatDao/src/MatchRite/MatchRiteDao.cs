/*
 * Reads and writes colorant costs, colorant-set settings, price bands and color-harmony switches
 * in a SQL Server database, and also deletes colors, product lines and formula books. Every
 * database call opens its own connection with a connection string that is fetched once and then
 * cached for all instances. Writes follow an upsert pattern: a private count query decides whether
 * a new row is staged in the shared in-memory dataset and pushed through a table adapter, or an
 * existing row is changed with one of the adapter's update queries. Most methods catch and log
 * exceptions and then return null, false, defaults or true. The delete and formula-book methods
 * let exceptions reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using SoldaTix;

namespace WombatDao.MatchRite
{
    /// <summary>
    /// Holds one colorant set's can-volume unit and currency code, as read by
    /// GetColorantSetSettings and written by UpdateColorantSetSetting.
    /// </summary>
    public class ColorantSetSettings
    {
        public string ColorantSetName { get; set; }

        public string CanVolumeUnit { get; set; }

        public string CurrencyCode { get; set; }

        /// <summary>
        /// No method here reads or sets Volume, so an object from GetColorantSetSettings keeps its
        /// default of 0.
        /// </summary>
        public double Volume { get; set; }
    }

    public class MatchRiteDao : IMatchRiteDao
    {
        /// <summary>
        /// Per-instance staging dataset for new COLORANTCOSTS, PRICEBANDS and COLORHARMONYSETTINGS
        /// rows. Rows are added here and sent with the adapter's Update. On failure, a row still in
        /// the Added state is taken out so that a later Update on the same dataset does not send it
        /// again.
        /// </summary>
        private readonly MatchRiteDB _matchRiteDB = new MatchRiteDB();
        /// <summary>
        /// Used as SqlCommand.CommandTimeout, which counts seconds, so the bulk deletes may run for
        /// up to 10000 seconds before timing out.
        /// </summary>
        private const int DefaultTimeout = 10000;
        private static readonly ILog Log = LogManager.GetLogger(typeof(MatchRiteDao));

        private static string _connectionString;
        /// <summary>
        /// Static, so the string from SqlConnectionProvider is looked up on first use and then
        /// shared by every instance; all adapters and connections in this class take it.
        /// </summary>
        private static string ConnectionString
        {
            get { return _connectionString ?? (_connectionString = SqlConnectionProvider.GetConnectionStringForMatchriteDatabase()); }
        }

        /// <summary>
        /// Inserts, or updates, the cost and availability flag of one colorant. With a non-empty
        /// set name, a row with the same ColorantID and ColorantSetName counts as existing;
        /// otherwise a row with the same ID, part number and version does. Errors are only logged,
        /// so the caller cannot tell whether the write happened.
        /// </summary>
        public void UpdateColorant(string colorantId, string colorantSetName, string databasePartNumber, string databaseVersion, double cost, string isAvailableForFormulation)
        {
            // The row is built before the try block so that the catch block can inspect its
            // RowState.
            var colorantCost = _matchRiteDB.COLORANTCOSTS.NewCOLORANTCOSTSRow();
            colorantCost.ColorantID = colorantId;
            colorantCost.ColorantSetName = colorantSetName;
            colorantCost.DatabasePartNumber = databasePartNumber;
            colorantCost.DatabaseVersionNumber = databaseVersion; 
            colorantCost.ColorantCost = cost;
            colorantCost.IsAvailableForFormulation = isAvailableForFormulation;
            try
            {
                using (var table = new MatchRiteDBTableAdapters.COLORANTCOSTSTableAdapter())
                {
                    table.Connection.ConnectionString = ConnectionString;
                    // If the count query itself fails it reports false, so a failed check leads
                    // into the insert branch.
                    if (!DoesCostExistForColorant(colorantId, colorantSetName, databasePartNumber, databaseVersion))
                    {
                        _matchRiteDB.COLORANTCOSTS.AddCOLORANTCOSTSRow(colorantCost);
                        // Update sends the Added rows of the whole shared dataset as INSERT
                        // statements.
                        table.Update(_matchRiteDB);
                    }
                    else
                    {
                        table.UpdateQuery(cost, isAvailableForFormulation, colorantId, colorantSetName, databasePartNumber);
                    }
                }
            }
            catch (Exception excp)
            {
                // Undoes the staging so that a failed insert does not stay pending in
                // _matchRiteDB.
                if (colorantCost.RowState == System.Data.DataRowState.Added)
                {
                    _matchRiteDB.COLORANTCOSTS.Rows.Remove(colorantCost);
                }
                Log.Warn("Unable to update colorant cost table.", excp);
            }
        }

        /// <summary>
        /// Moves a colorant into colorantSetName. If a row for this pigment already exists under
        /// that set name, or under its part and version when the name is empty, it calls
        /// DeleteQuery with the pigment name, an empty set name, the part and the version, and
        /// returns false. Otherwise it renames through UpdateColorantSetNameQuery and returns true.
        /// Exceptions are logged and also return true.
        /// </summary>
        public bool UpdateColorantSetName(DisplayPigment displayPigment, string colorantSetName)
        {
            try
            {
                if (DoesCostExistForColorant(displayPigment.PigmentName, colorantSetName, displayPigment.DatabasePart, displayPigment.DatabaseVersion))
                {
                    using (var table = new MatchRiteDBTableAdapters.COLORANTCOSTSTableAdapter())
                    {
                        table.Connection.ConnectionString = ConnectionString;
                        table.DeleteQuery(displayPigment.PigmentName, "",displayPigment.DatabasePart, displayPigment.DatabaseVersion);
                    }
                    return false;
                }
                else
                {
                    using (var table = new MatchRiteDBTableAdapters.COLORANTCOSTSTableAdapter())
                    {
                        table.Connection.ConnectionString = ConnectionString;
                        table.UpdateColorantSetNameQuery(colorantSetName, displayPigment.PigmentName, displayPigment.DatabasePart, displayPigment.DatabaseVersion);
                    }
                }
            }
            catch (Exception excp)
            {
                Log.Warn("UpdateColorantSetName", excp);
            }
            return true;
        }

        /// <summary>
        /// Counts matching COLORANTCOSTS rows on a fresh connection. A non-empty set name matches
        /// on ID and set name only; a null or empty one matches on ID, part number and version. For
        /// example, ("Red", "", "P1", null) looks for ID Red, part P1 and version "". Any failure
        /// is logged and reported as false, meaning "no row".
        /// </summary>
        private static bool DoesCostExistForColorant(string colorantId, string colorantSetName, string databasePartNumber, string databaseVersion)
        {
            // A null version is compared as an empty string rather than passed as a null parameter
            // value.
            if (databaseVersion == null)
            {
                databaseVersion = "";
            }
            using(var connection = new System.Data.SqlClient.SqlConnection(ConnectionString))
            {
                try
                {
                    connection.Open();
                    System.Data.SqlClient.SqlCommand sqlComm;
                    if (!String.IsNullOrEmpty(colorantSetName))
                    {
                        sqlComm = new System.Data.SqlClient.SqlCommand("Select count(*) from COLORANTCOSTS where ColorantID = @ColorantID and ColorantSetName = @ColorantSetName", connection);
                        sqlComm.Parameters.AddWithValue("ColorantID", colorantId);
                        sqlComm.Parameters.AddWithValue("ColorantSetName", colorantSetName);
                    }
                    else
                    {
                        sqlComm = new System.Data.SqlClient.SqlCommand("Select count(*) from COLORANTCOSTS where ColorantID = @ColorantID and DatabasePartNumber = @DatabasePartNumber and DatabaseVersionNumber = @DatabaseVersionNumber", connection);
                        sqlComm.Parameters.AddWithValue("ColorantID", colorantId);
                        sqlComm.Parameters.AddWithValue("DatabasePartNumber", databasePartNumber);
                        sqlComm.Parameters.AddWithValue("DatabaseVersionNumber", databaseVersion);
                    }
                    // SQL Server returns COUNT(*) as an int, so the unboxing cast matches the
                    // scalar's type.
                    return ((int)sqlComm.ExecuteScalar()) > 0;
                }
                catch (Exception excp)
                {
                    Log.Warn(String.Format("DoesCostExistForColorant. [{0}]", excp.Message));
                    return false;
                }
            }
        }

        /// <summary>
        /// Fills PigmentCost and IsAvailableForFormulation of each item in place. All items are
        /// looked up with the set name, part and version of the first item, so the list is expected
        /// to share them. Items with no exact, case-sensitive PigmentName match keep their values;
        /// when names are duplicated in the result, the first one wins. An empty list returns true
        /// without a query; false comes only when GetColorants fails and returns null.
        /// </summary>
        public bool GetColorantCosts(List<DisplayPigment> colorantList)
        {
            if (colorantList.Count > 0)
            {
                var colorantSetSettingsList = GetColorants(colorantList[0].ColorantSetName, colorantList[0].DatabasePart, colorantList[0].DatabaseVersion);
                if (colorantSetSettingsList == null)
                {
                    return false;
                }

                foreach (var colorant in colorantList)
                {
                    var colorant1 = colorant;
                    var query = colorantSetSettingsList.Where(colorantSet => colorantSet.PigmentName.Equals(colorant1.PigmentName));
                    if (query.Count() > 0)
                    {
                        colorant.PigmentCost = query.First().PigmentCost;
                        colorant.IsAvailableForFormulation = query.First().IsAvailableForFormulation;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Returns every COLORANTCOSTS row as a DisplayPigment with all six fields filled, or null
        /// if reading fails; an empty table gives an empty list.
        /// </summary>
        public List<DisplayPigment> GetColorantCosts()
        {
            var displayPigments = new List<DisplayPigment>();
            try
            {
                using (var table = new MatchRiteDBTableAdapters.COLORANTCOSTSTableAdapter())
                {
                    table.Connection.ConnectionString = ConnectionString;
                    MatchRiteDB.COLORANTCOSTSDataTable colorantDataTable = table.GetData();
                    // A stored "Y" or an empty string counts as available; any other value,
                    // including "y" or "N", gives false.
                    displayPigments.AddRange(from MatchRiteDB.COLORANTCOSTSRow colorantRow in colorantDataTable
                                                 select new DisplayPigment { PigmentName = colorantRow.ColorantID, PigmentCost = colorantRow.ColorantCost, IsAvailableForFormulation = (colorantRow.IsAvailableForFormulation.Equals("Y") || String.IsNullOrEmpty(colorantRow.IsAvailableForFormulation)), 
                                                     ColorantSetName = colorantRow.ColorantSetName, DatabasePart = colorantRow.DatabasePartNumber, DatabaseVersion = colorantRow.DatabaseVersionNumber });
                }
            }
            catch (Exception excp)
            {
                Log.Warn(String.Format("GetColorantCosts. [{0}]", excp.Message));
                return null;
            }

            return displayPigments;
        }

        /// <summary>
        /// Uses the same mapping as GetColorantCosts, but only for the rows the adapter's set-name
        /// query returns for an empty set name; returns null on failure.
        /// </summary>
        public List<DisplayPigment> GetColorantCostsWithoutColorantSetName()
        {
            var displayPigments = new List<DisplayPigment>();
            try
            {
                using (var table = new MatchRiteDBTableAdapters.COLORANTCOSTSTableAdapter())
                {
                    table.Connection.ConnectionString = ConnectionString;
                    MatchRiteDB.COLORANTCOSTSDataTable colorantDataTable = table.GetDataByColorantSetName("");
                    displayPigments.AddRange(from MatchRiteDB.COLORANTCOSTSRow colorantRow in colorantDataTable
                                             select new DisplayPigment
                                             {
                                                 PigmentName = colorantRow.ColorantID,
                                                 PigmentCost = colorantRow.ColorantCost,
                                                 ColorantSetName = colorantRow.ColorantSetName,
                                                 DatabasePart = colorantRow.DatabasePartNumber,
                                                 DatabaseVersion = colorantRow.DatabaseVersionNumber,
                                                 IsAvailableForFormulation = colorantRow.IsAvailableForFormulation.Equals("Y") || String.IsNullOrEmpty(colorantRow.IsAvailableForFormulation)
                                             });
                }
            }
            catch (Exception excp)
            {
                Log.Warn(String.Format("GetColorantCostsWithoutColorantSetName. [{0}]", excp.Message));
                return null;
            }

            return displayPigments;
        }

        /// <summary>
        /// Loads the colorants of one set: by set name when it is non-empty, otherwise by part
        /// number and version, with a null version sent as "". Only name, cost and availability are
        /// filled in. Returns null on any failure, so callers such as GetColorantCosts can tell a
        /// failure from an empty set.
        /// </summary>
        public List<DisplayPigment> GetColorants(string colorantSetName, string databasePartNumber, string databaseVersion)
        {
            if(databaseVersion == null)
            {
                databaseVersion = "";
            }
            var displayPigments = new List<DisplayPigment>();
            try
            {
                using (var table = new MatchRiteDBTableAdapters.COLORANTCOSTSTableAdapter())
                {
                    table.Connection.ConnectionString = ConnectionString;
                    MatchRiteDB.COLORANTCOSTSDataTable colorantDataTable;
                    if (!String.IsNullOrEmpty(colorantSetName))
                    {
                        colorantDataTable = table.GetDataByColorantSetName(colorantSetName);
                    }
                    else
                    {
                        colorantDataTable = table.GetDataByPartNumber(databasePartNumber, databaseVersion);
                    }
                    displayPigments.AddRange(from MatchRiteDB.COLORANTCOSTSRow colorantRow in colorantDataTable
                                             select new DisplayPigment
                                             {
                                                 PigmentName = colorantRow.ColorantID,
                                                 PigmentCost = colorantRow.ColorantCost,
                                                 IsAvailableForFormulation = (colorantRow.IsAvailableForFormulation.Equals("Y") || String.IsNullOrEmpty(colorantRow.IsAvailableForFormulation))
                                             });
                }
            }
            catch (Exception excp)
            {
                Log.Warn(String.Format("Unable to retrieve colorants. [{0}]", excp.Message));
                return null;
            }

            return displayPigments;
        }

        /// <summary>
        /// Starts from a settings object with an empty unit and currency. That object is returned
        /// unchanged when the set has no row or the read fails; otherwise the unit and currency of
        /// the first matching row are copied in.
        /// </summary>
        public ColorantSetSettings GetColorantSetSettings(string colorantSetName)
        {
            var colorantSetSettings = new ColorantSetSettings{ColorantSetName = colorantSetName, CanVolumeUnit = "", CurrencyCode = ""};
            try
            {
                using (var table = new MatchRiteDBTableAdapters.COLORANTSETSETTINGSTableAdapter())
                {
                    table.Connection.ConnectionString = ConnectionString;
                    MatchRiteDB.COLORANTSETSETTINGSDataTable colorantDataTable = table.GetDataByColorantSetName(colorantSetName);
                    var colorantRow = colorantDataTable.Count > 0 ? colorantDataTable.First() : null;
                    if (colorantRow == null)
                    {
                        return colorantSetSettings;
                    }
                    colorantSetSettings.CanVolumeUnit = colorantRow.CanVolumeUnit;
                    colorantSetSettings.CurrencyCode = colorantRow.CurrencyCode;
                }
            }
            catch (Exception excp)
            {
                Log.Warn("Unable to retrieve colorant settings.", excp);
            }

            return colorantSetSettings;
        }

        /// <summary>
        /// Upserts by set name: the update runs first, and an insert follows only when the update
        /// affects 0 rows. The result is true even when the database throws; the error is only
        /// logged.
        /// </summary>
        public bool UpdateColorantSetSetting(ColorantSetSettings colorantSetSettings)
        {
            try
            {
                using (var table = new MatchRiteDBTableAdapters.COLORANTSETSETTINGSTableAdapter())
                {
                    table.Connection.ConnectionString = ConnectionString;
                    if (table.UpdateQuery(colorantSetSettings.CanVolumeUnit, colorantSetSettings.CurrencyCode, colorantSetSettings.ColorantSetName) == 0)
                    {
                        table.InsertQuery(colorantSetSettings.ColorantSetName, colorantSetSettings.CanVolumeUnit,
                                          colorantSetSettings.CurrencyCode);
                    }
                    
                }
            }
            catch (Exception)
            {
                Log.Warn("Can't find matchrite database.");
            }
            return true;
        }

        /// <summary>
        /// Returns all price bands, each built from BandNum, BandId and MaximumPrice, or null when
        /// reading fails.
        /// </summary>
        public List<PriceBand> GetPriceBands()
        {
            var priceBands = new List<PriceBand>();
            try
            {
                using (var table = new MatchRiteDBTableAdapters.PRICEBANDSTableAdapter())
                {
                    table.Connection.ConnectionString = ConnectionString;
                    MatchRiteDB.PRICEBANDSDataTable priceBandDataTable = table.GetData();
                    priceBands.AddRange(from MatchRiteDB.PRICEBANDSRow priceBandRow in priceBandDataTable
                                        select new PriceBand(priceBandRow.BandNum, priceBandRow.BandId, priceBandRow.MaximumPrice));
                }
            }
            catch (Exception excp)
            {
                Log.Warn(String.Format("Unable to retrieve price bands from matchrite database. [{0}]", excp.Message));
                return null;
            }

            return priceBands;
        }

        /// <summary>
        /// Reports whether a PRICEBANDS row with this BandNum exists. A failed query is logged and
        /// counts as false, which sends UpdatePriceBand down its insert path.
        /// </summary>
        private static bool DoesPriceBandExist(int bandNum)
        {
            using (var connection = new System.Data.SqlClient.SqlConnection(ConnectionString))
            {
                try
                {
                    connection.Open();
                    var sqlComm = new System.Data.SqlClient.SqlCommand("Select count(*) from PRICEBANDS where BandNum = @BandNum", connection);
                    sqlComm.Parameters.AddWithValue("BandNum", bandNum);
                    return ((int)sqlComm.ExecuteScalar()) > 0;
                }
                catch (Exception excp)
                {
                    Log.Warn(String.Format("DoesPriceBandExist. [{0}]", excp.Message));
                    return false;
                }
            }
        }

        /// <summary>
        /// Upserts a band keyed by BandNum: a missing band is staged in the shared dataset and
        /// inserted, and an existing one gets a new BandId and MaximumPrice. Null input returns
        /// false; every other call returns true, including one whose failure was logged.
        /// </summary>
        public bool UpdatePriceBand(PriceBand priceBand)
        {
            if (priceBand == null)
            {
                return false;
            }

            var priceBandRow = _matchRiteDB.PRICEBANDS.NewPRICEBANDSRow();
            priceBandRow.BandNum = priceBand.BandNum;
            priceBandRow.BandId = priceBand.BandId;
            priceBandRow.MaximumPrice = priceBand.MaximumPrice;
            try
            {
                using (var table = new MatchRiteDBTableAdapters.PRICEBANDSTableAdapter())
                {
                    table.Connection.ConnectionString = ConnectionString;
                    if (!DoesPriceBandExist(priceBand.BandNum))
                    {
                        _matchRiteDB.PRICEBANDS.AddPRICEBANDSRow(priceBandRow);
                        table.Update(_matchRiteDB);
                    }
                    else
                    {
                        table.UpdateQuery(priceBand.BandId, priceBand.MaximumPrice, priceBand.BandNum);
                    }
                }
            }
            catch (Exception excp)
            {
                // Removing the staged row on error keeps _matchRiteDB from sending it again with
                // the next Update.
                if (priceBandRow.RowState == System.Data.DataRowState.Added)
                {
                    _matchRiteDB.PRICEBANDS.Rows.Remove(priceBandRow);
                }
                Log.Warn("Unable to update PRICEBANDS table.", excp);
            }
            return true;
        }

        /// <summary>
        /// Counts FormulaBook rows with this part and version. There is no catch, so connection or
        /// query errors reach the caller, but the finally block still closes the connection.
        /// </summary>
        public bool DoesFormulaBookExistWithPartAndVersion(string part, string version)
        {
            var conn = new System.Data.SqlClient.SqlConnection(ConnectionString);
            var comm = new System.Data.SqlClient.SqlCommand("Select count(*) from dbo.FormulaBook where FormulaBookPart = @part and FormulaBookVersion = @version", conn);
            try
            {
                conn.Open();
                comm.Parameters.AddWithValue("part", part);
                comm.Parameters.AddWithValue("version", version);
                return (int)comm.ExecuteScalar() > 0;
            }
            finally
            {
                conn.Close();
            }
        }

        /// <summary>
        /// Deletes every COLORS row that no FORMULAS row references by ColorId, then logs how many
        /// rows went. The connection opens before the try block, so a failed Open needs no Close;
        /// any later error propagates after the connection is closed.
        /// </summary>
        public void DeleteColorsThatDontBelongToAFormula()
        {
            var conn = new System.Data.SqlClient.SqlConnection(ConnectionString);
            conn.Open();
            try
            {
                const string deleteCommand = "DELETE FROM COLORS " +
                                          "WHERE        (NOT EXISTS (SELECT        1 AS Expr1 " +
                                          "                                FROM            FORMULAS " +
                                          "                                WHERE        (ColorId = COLORS.ColorId)));";
                // The long DefaultTimeout is used, as for the product-line delete.
                var numberCommand = new System.Data.SqlClient.SqlCommand(deleteCommand, conn) { CommandTimeout = DefaultTimeout };

                var numberRowsDeleted = numberCommand.ExecuteNonQuery();

                Log.InfoFormat("Deleted {0} colors that don't have formulas", numberRowsDeleted);
            }
            finally
            {
                conn.Close();
            }
        }

        /// <summary>
        /// Applies the same cleanup to ProductLines: deletes rows whose ProductLineId no FORMULAS
        /// row uses, with the long timeout, and logs the number of rows removed.
        /// </summary>
        public void DeleteProductLinesThatDontBelongToAFormula()
        {
            var conn = new System.Data.SqlClient.SqlConnection(ConnectionString);
            conn.Open();
            try
            {
                const string deleteCommand = "DELETE FROM ProductLines " +
                                          "WHERE        (NOT EXISTS (SELECT        1 AS Expr1 " +
                                          "                                FROM            FORMULAS " +
                                          "                                WHERE        (ProductLineId = ProductLines.ProductLineId)));";
                var numberCommand = new System.Data.SqlClient.SqlCommand(deleteCommand, conn) { CommandTimeout = DefaultTimeout };

                var numberRowsDeleted = numberCommand.ExecuteNonQuery();

                Log.InfoFormat("Deleted {0} colors that don't have formulas", numberRowsDeleted);
            }
            finally
            {
                conn.Close();
            }
        }

        /// <summary>
        /// Loads the whole formula-book table. The returned DataTable holds its rows in memory, so
        /// it stays usable after the adapter is disposed; errors propagate.
        /// </summary>
        public FormulaBookDataSet.FORMULABOOKDataTable FormulaBookRows()
        {
            using (var table = new FormulaBookDataSetTableAdapters.FORMULABOOKTableAdapter())
            {
                table.Connection.ConnectionString = ConnectionString;
                return table.GetData();
            }
        }

        /// <summary>
        /// Deletes formula books one id at a time over a single open connection, each with the long
        /// timeout, and logs the affected count (0 for an unknown id). No transaction is used, so
        /// if one delete throws, earlier deletes stay done and later ids are skipped. An empty
        /// sequence only opens and closes the connection.
        /// </summary>
        public void DeleteFormulaBooksWithIds(IEnumerable<Guid> formulaBookIds)
        {
            using(var conn = new System.Data.SqlClient.SqlConnection(ConnectionString))
            {
                conn.Open();
                foreach (var id in formulaBookIds)
                {
                    using (var comm = new System.Data.SqlClient.SqlCommand("Delete from FormulaBook where FormulaBookId = @fbid", conn))
                    {
                        comm.CommandTimeout = DefaultTimeout;
                        comm.Parameters.AddWithValue("@fbid", id);
                        var numberDeleted = comm.ExecuteNonQuery();
                        Log.Info("Deleted " + numberDeleted + " formula books " );
                    }
                }
            }
        }
        
        /// <summary>
        /// Returns the names from the adapter's disabled-harmony query, or null when reading fails.
        /// </summary>
        public List<string> GetDisabledHarmonyList()
        {
            var colorHarmonies = new List<string>();
            try
            {
                using (var table = new MatchRiteDBTableAdapters.COLORHARMONYSETTINGSTableAdapter())
                {
                    table.Connection.ConnectionString = ConnectionString;
                    MatchRiteDB.COLORHARMONYSETTINGSDataTable colorHarmonyDataTable = table.GetDisabledHarmonies();
                    colorHarmonies.AddRange(from MatchRiteDB.COLORHARMONYSETTINGSRow harmonyName in colorHarmonyDataTable
                                          select harmonyName.ColorHarmonyName);
                }
            }
            catch (Exception excp)
            {
                Log.Warn(String.Format("Unable to retrieve color harmony settings from matchrite database. [{0}]", excp.Message));
                return null;
            }

            return colorHarmonies;
        }

        /// <summary>
        /// Checks for a COLORHARMONYSETTINGS row by name. Errors are logged and return false, which
        /// makes UpdateHarmonyEnableState attempt an insert.
        /// </summary>
        private static bool DoesHarmonyExist(string harmonyName)
        {
            using (var connection = new System.Data.SqlClient.SqlConnection(ConnectionString))
            {
                try
                {
                    connection.Open();
                    var sqlComm = new System.Data.SqlClient.SqlCommand("Select count(*) from COLORHARMONYSETTINGS where ColorHarmonyName = @HarmonyName", connection);
                    sqlComm.Parameters.AddWithValue("HarmonyName", harmonyName);
                    return ((int)sqlComm.ExecuteScalar()) > 0;
                }
                catch (Exception excp)
                {
                    Log.Warn(String.Format("DoesHarmonyExist. [{0}]", excp.Message));
                    return false;
                }
            }
        }

        /// <summary>
        /// Stores a harmony's switch as "Y" or "N": inserts a staged row when the name is new, and
        /// otherwise updates the stored flag. A null name returns false without touching the
        /// database; every other call returns true, even after a logged failure.
        /// </summary>
        public bool UpdateHarmonyEnableState(string harmonyName, bool enable)
        {
            if (harmonyName == null)
            {
                return false;
            }

            var colorHarmonyRow = _matchRiteDB.COLORHARMONYSETTINGS.NewCOLORHARMONYSETTINGSRow();
            colorHarmonyRow.ColorHarmonyName = harmonyName;
            colorHarmonyRow.IsEnabled = enable ? "Y" : "N";
            try
            {
                using (var table = new MatchRiteDBTableAdapters.COLORHARMONYSETTINGSTableAdapter())
                {
                    table.Connection.ConnectionString = ConnectionString;
                    if (!DoesHarmonyExist(harmonyName))
                    {
                        _matchRiteDB.COLORHARMONYSETTINGS.AddCOLORHARMONYSETTINGSRow(colorHarmonyRow);
                        table.Update(_matchRiteDB);
                    }
                    else
                    {
                        table.UpdateQuery(enable ? "Y" : "N", harmonyName);
                    }
                }
            }
            catch (Exception excp)
            {
                if (colorHarmonyRow.RowState == System.Data.DataRowState.Added)
                {
                    _matchRiteDB.COLORHARMONYSETTINGS.Rows.Remove(colorHarmonyRow);
                }
                Log.Warn("Unable to update PRICEBANDS table.", excp);
            }
            return true;
        }

    }
}
