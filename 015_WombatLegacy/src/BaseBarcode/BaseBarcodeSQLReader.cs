/*
 * Looks up paint barcodes (UPC codes) in a SQL Server database chosen per paint line. Each public
 * query builds its connection string by replacing the text "Catalog=Master" with a database name
 * derived from a part number. It opens its own connection and closes it before returning. The
 * barcode set in use is mutable state that ReloadReaderForSelectedBarcode replaces. GetBarcodeFor
 * checks that this set exists in UPCSET and otherwise falls back to the row flagged as default, or
 * to the Strings.Default resource when no row is flagged.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using log4net;
using SoldaTix;
using SoldaTix.BaseBarcode;
using SoldaTix.DatabaseUtils;
using WombatLegacy.Properties;

namespace WombatLegacy.BaseBarcode
{
    public class BaseBarcodeSQLReader : IBaseBarcodeReader
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof (BaseBarcodeDatReader));
        private readonly IDatabase _database;
        private readonly string _connectionString;
        /// <summary>
        /// Name of the set to query. It is not readonly because ReloadReaderForSelectedBarcode
        /// overwrites it, and it may name a set missing from the database, which
        /// GetInstalledSetName tolerates.
        /// </summary>
        private string _selectedBarCodeSet;

        public BaseBarcodeSQLReader(IDatabase database, string connectionString, string selectedBarCodeSet)
        {
            _database = database;
            _connectionString = connectionString;
            _selectedBarCodeSet = selectedBarCodeSet;
        }

        public IEnumerable<string> GetBarcodeSetNamesForPaintLine(IDatabase database)
        {
            var names = new List<string>();

            // This uses the part of the database passed in, not the one given to the constructor.
            // The swap is a plain text replace, so a connection string without the exact text
            // "Catalog=Master" is used unchanged.
            var connectionString = _connectionString.Replace("Catalog=Master", "Catalog=" + DatabaseUtility.GetDatabaseNameFromPartNumber(database.Part));
            using (var sqlConnection = new SqlConnection(connectionString))
            {
                sqlConnection.Open();

                using (var sqlCommand = new SqlCommand("SELECT SetName FROM UPCSET", sqlConnection))
                {
                    using (var reader = sqlCommand.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Every UPCSET row is returned in reader order with duplicates kept;
                            // an empty table gives an empty list.
                            names.Add(reader.GetString(reader.GetOrdinal("SetName")));
                        }
                    }
                }

                sqlConnection.Close();
            }
            return names;
        }

        public void ReloadReaderForSelectedBarcode(string value)
        {
            // Only stores the name; it is resolved against the database on the next GetBarcodeFor
            // call.
            _selectedBarCodeSet = value;
        }

        private string GetDefaultBarcodeSetName(SqlConnection sqlConnection)
        {
            using (var sqlCommand = new SqlCommand("SELECT SetName FROM UPCSET where IsDefault = 'Y'", sqlConnection))
            {
                using (var reader = sqlCommand.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        return reader.GetString(reader.GetOrdinal("SetName"));
                    }
                }
            }

            // Reached when no UPCSET row is flagged 'Y'; if several are flagged, the first row
            // read wins, so a name is always returned.
            return Strings.Default;
        }

        public string GetDefaultBarcodeSetName(IDatabase paintLineDb)
        {
            var connectionString = _connectionString.Replace("Catalog=Master", "Catalog=" + DatabaseUtility.GetDatabaseNameFromPartNumber(paintLineDb.Part));
            using (var sqlConnection = new SqlConnection(connectionString))
            {
                sqlConnection.Open();

                // The finally closes the connection even when the query throws, before the using
                // block disposes it.
                try
                {
                    return GetDefaultBarcodeSetName(sqlConnection);
                }
                finally
                {
                    sqlConnection.Close();
                }
            }
        }

        public string GetBarcodeFor(IList<string> selections, string baseType, int canSizeIndex)
        {
            // Null or empty selections, or an empty base type, return an empty string without
            // touching the database; an empty string is also the result when no row matches.
            if (selections == null || selections.Count == 0 || string.IsNullOrEmpty(baseType))
                return "";

            var connectionString = _connectionString.Replace("Catalog=Master", "Catalog=" + DatabaseUtility.GetDatabaseNameFromPartNumber(_database.Part));
            var barcode = "";

            using (var sqlConnection = new SqlConnection(connectionString))
            {
                sqlConnection.Open();

                var setName = GetInstalledSetName(sqlConnection);

                var cmdString = "SELECT UPCCode FROM UPCVALUES INNER JOIN UPCSET on UPCVALUES.SetId = UPCSET.SetId INNER JOIN PRODUCTLINES ON UPCVALUES.ProductId = PRODUCTLINES.ProductLineId INNER JOIN BASES ON PRODUCTLINES.BaseId = BASES.BaseId where (SetName = @SetName) AND (BaseName = @BaseName) AND (CanSize = @CanSize)";
                // Each of the first three selections adds a filter only when present and
                // non-empty, and the matching parameter is bound under the same condition. For
                // example, ["A", "", "C"] adds the Option1 and Option3 conditions with @option1 =
                // "A" and @option3 = "C". Option2 is left unfiltered, and a fourth entry is
                // ignored.
                var option1Selected = selections.Count > 0 && !string.IsNullOrEmpty(selections[0]);
                var option2Selected = selections.Count > 1 && !string.IsNullOrEmpty(selections[1]);
                var option3Selected = selections.Count > 2 && !string.IsNullOrEmpty(selections[2]);
                if (option1Selected) { cmdString += " AND (PRODUCTLINES.Option1 = @option1)"; }
                if (option2Selected) { cmdString += " AND (PRODUCTLINES.Option2 = @option2) "; }
                if (option3Selected) { cmdString += " AND (PRODUCTLINES.Option3 = @option3) "; }

                using (var sqlCommand = new SqlCommand(cmdString, sqlConnection))
                {
                    sqlCommand.Parameters.AddWithValue("@SetName", setName);
                    sqlCommand.Parameters.AddWithValue("@BaseName", baseType);
                    sqlCommand.Parameters.AddWithValue("@CanSize", canSizeIndex);
                    if (option1Selected) sqlCommand.Parameters.AddWithValue("@option1", selections[0]);
                    if (option2Selected) sqlCommand.Parameters.AddWithValue("@option2", selections[1]);
                    if (option3Selected) sqlCommand.Parameters.AddWithValue("@option3", selections[2]);

                    using (var reader = sqlCommand.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            barcode = reader.GetString(reader.GetOrdinal("UPCCode"));
                        }
                        else
                        {
                            // selections[0] is safe because the guard at the top ensures at least
                            // one entry; the message shows _selectedBarCodeSet even when the query
                            // used the default set.
                            Log.Info(string.Format("No Bar Code in '{0}' set '{1}', base '{2}', can '{3}', options '{4} {5} {6}'",
                                _database.Name, _selectedBarCodeSet, baseType, canSizeIndex, selections[0] ?? "",
                                (selections.Count > 1 ? selections[1] : null) ?? "",
                                (selections.Count > 2 ? selections[2] : null) ?? ""));
                        }
                    }
                }
                sqlConnection.Close();
            }

            return barcode;
        }

        /// <summary>
        /// Returns the selected name when a UPCSET row has it, otherwise the default name. The
        /// reader is disposed before the fallback runs a second command on the same connection,
        /// because a SqlConnection without multiple active result sets allows only one open reader.
        /// </summary>
        private string GetInstalledSetName(SqlConnection sqlConnection)
        {
            using (var idCmd = new SqlCommand("SELECT SetId FROM UPCSET where SetName = @SetName", sqlConnection))
            {
                idCmd.Parameters.AddWithValue("@SetName", _selectedBarCodeSet);
                using (var reader = idCmd.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        return _selectedBarCodeSet;
                    }
                }
            }

            return GetDefaultBarcodeSetName(sqlConnection);
        }

        /// <summary>
        /// Always an empty list; no database access happens here.
        /// </summary>
        public IEnumerable<BaseBarcodeSQLItem> GetBarcodes()
        {
            return new List<BaseBarcodeSQLItem>();
        }
    }
}
