/*
 * Implements the barcode reader contract with no data source. Lookups return empty strings or
 * empty lists, the set-name list holds only the Strings.Default resource, and reloading the
 * selection does nothing.
 */
using System.Collections.Generic;
using SoldaTix;
using SoldaTix.BaseBarcode;
using WombatLegacy.Properties;

namespace WombatLegacy.BaseBarcode
{
    public class NullBaseBarcodeReader : IBaseBarcodeReader
    {
        public string GetBarcodeFor(IList<string> productSelections, string baseType, int canSizeIndex)
        {
            return "";
        }

        public IEnumerable<BaseBarcodeSQLItem> GetBarcodes()
        {
            return new List<BaseBarcodeSQLItem>();
        }

        public IEnumerable<string> GetBarcodeSetNamesForPaintLine(IDatabase database)
        {
            return new[]
            {
                Strings.Default
            };
        }

        public void ReloadReaderForSelectedBarcode(string value)
        {

        }

        /// <summary>
        /// Returns an empty string, not the Strings.Default value that the set-name list offers.
        /// </summary>
        public string GetDefaultBarcodeSetName(IDatabase paintLineDb)
        {
            return "";
        }
    }
}
