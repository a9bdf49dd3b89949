/*
 * Creates IBaseBarcodeReader instances from three sources: a SQL reader over a database, a
 * connection string and the selected barcode set; a reader built from a file's full text; and a
 * .DAT reader over the paint and general databases.
 */
using System.IO;
using SoldaTix;
using SoldaTix.BaseBarcode;
using SoldaTix.Paint;

namespace WombatLegacy.BaseBarcode
{
    public class BaseBarcodeReaderFactory : IBaseBarcodeReaderFactory
    {
        public IBaseBarcodeReader CreateSQLBaseBarCodeReader(IDatabase db, string connectionString, string selectedBarCodeSet)
        {
            return new BaseBarcodeSQLReader(db, connectionString, selectedBarCodeSet);
        }

        public IBaseBarcodeReader CreateXMLBaseBarCodeReader(string barcodeFilePath)
        {
            // The whole file is read here, when the reader is created, so a missing or unreadable
            // path throws at creation rather than on first use.
            return new BaseBarcodeReader(File.ReadAllText(barcodeFilePath));
        }

        public IBaseBarcodeReader CreateDatBaseBarCodeReader(IPaintDatabase paintDatabase, IDatabase database, string selectedBarCodeSet)
        {
            return new BaseBarcodeDatReader(paintDatabase, database, selectedBarCodeSet);
        }
    }
}
