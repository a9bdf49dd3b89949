/*
 * Declares the lookup contract for base-can barcodes and two immutable records it works with.
 * BaseBarcodeSQLItem holds one stored barcode, keyed by use type, sheen, product, base and can
 * size. BaseBarcodeCsvData holds one parsed CSV row, with its menu path, base, can size and a UPC
 * dictionary from column header to value. Each property of both records is set only in its
 * constructor.
 */
using System.Collections.Generic;

namespace SoldaTix.BaseBarcode
{
    /// <summary>
    /// Looks up the barcode of a base can for a product selection.
    /// </summary>
    public interface IBaseBarcodeReader
    {
        /// <summary>
        /// The can size arrives here as an int index, while BaseBarcodeSQLItem stores CanSizeIndex
        /// as a string, so an implementation has to convert one side when matching.
        /// </summary>
        string GetBarcodeFor(IList<string> productSelections, string baseType, int canSizeIndex);
        IEnumerable<BaseBarcodeSQLItem> GetBarcodes();
        IEnumerable<string> GetBarcodeSetNamesForPaintLine(IDatabase database);
        void ReloadReaderForSelectedBarcode(string value);
        string GetDefaultBarcodeSetName(IDatabase paintLineDb);
    }

    /// <summary>
    /// One barcode of a base in one can size, as stored for a database.
    /// </summary>
    public class BaseBarcodeSQLItem
    {
        /// <summary>
        /// Every value, the can-size index included, is kept exactly as given, as a string; null is
        /// accepted for any of them.
        /// </summary>
        public BaseBarcodeSQLItem(string useType, string sheen, string product, string baseName, string canSizeIndex, string barcode)
        {
            UseType = useType;
            Sheen = sheen;
            Product = product;
            BaseName = baseName;
            CanSizeIndex = canSizeIndex;
            Barcode = barcode;
        }

        public string UseType { get; private set; }
        public string Sheen { get; private set; }
        public string Product { get; private set; }
        public string BaseName { get; private set; }
        public string CanSizeIndex { get; private set; }
        public string Barcode { get; private set; }

        /// <summary>
        /// Lists all six fields in one line.
        /// </summary>
        public override string ToString()
        {
            return string.Format("UseType: {0}, Sheen: {1}, Product: {2}, BaseName: {3}, CanSizeIndex: {4}, Barcode: {5}", UseType, Sheen, Product, BaseName, CanSizeIndex, Barcode);
        }
    }

    /// <summary>
    /// One row of a base barcode CSV file; UPC maps each barcode column header to its value.
    /// </summary>
    public class BaseBarcodeCsvData
    {
        public BaseBarcodeCsvData(string product, string menu1, string menu2, string menu3, string menu4, string baseID, string baseDisplayName,
                                  string canSizeName, Dictionary<string, string> upc, string barcodeColumnHeader)
        {
            Product = product;
            Menu1 = menu1;
            Menu2 = menu2;
            Menu3 = menu3;
            Menu4 = menu4;
            BaseID = baseID;
            BaseDisplayName = baseDisplayName;
            CanSizeName = canSizeName;
            // The dictionary is stored by reference, not copied, so later changes the caller makes
            // to it show through UPC.
            UPC = upc;
            BarcodeColumnHeader = barcodeColumnHeader;
        }

        public string Product { get; private set; }
        public string Menu1 { get; private set; }
        public string Menu2 { get; private set; }
        public string Menu3 { get; private set; }
        public string Menu4 { get; private set; }
        public string BaseID { get; private set; }
        public string BaseDisplayName { get; private set; }
        public string CanSizeName { get; private set; }
        public Dictionary<string, string> UPC { get; private set; }
        public string BarcodeColumnHeader { get; private set; }

        public override string ToString()
        {
            // Leaves out BaseDisplayName, the UPC values and BarcodeColumnHeader.
            return string.Format("Product: {0}, Menus: {1}/{2}/{3}/{4}, BaseID: {5}, CanSize: {6}", Product, Menu1, Menu2, Menu3, Menu4, BaseID, CanSizeName);
        }
    }
}
