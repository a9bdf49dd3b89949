/*
 * Declares a factory that returns the same reader interface for three sources: an XML file, a dat
 * file read with two databases, or a named SQL barcode set.
 */
using SoldaTix.BaseBarcode;
using SoldaTix;
using SoldaTix.Paint;

namespace WombatLegacy.BaseBarcode
{
    public interface IBaseBarcodeReaderFactory
    {
        IBaseBarcodeReader CreateXMLBaseBarCodeReader(string barcodeFilePath);
        IBaseBarcodeReader CreateDatBaseBarCodeReader(IPaintDatabase paintDatabase, IDatabase database, string filePath);
        IBaseBarcodeReader CreateSQLBaseBarCodeReader(IDatabase db, string connectionString, string selectedBarCodeSet);
    }
}
