/*
 * Loads a comma-separated barcode file into a list of BaseBarcodeCsvData rows, and all the work
 * happens inside the constructor, so BarcodeData is filled once construction returns. The first
 * record is the header. It is checked for the expected leading column names, and every line is
 * checked for the header's field count before any data row is read. Each later row becomes one
 * entry, with its barcodes keyed by the header names from column 8 onward.
 */
using System.Collections.Generic;
using System.Linq;
using FileHelpers;
using SoldaTix.BaseBarcode;
using WombatLegacy.Crf;

namespace WombatLegacy.BaseBarcode
{
    public class BaseBarcodeCsvReader
    {
        /// <summary>
        /// Fixed column positions. Columns from FirstBarcodeCol to the end hold one barcode per
        /// header-named set.
        /// </summary>
        private const int ProductCol = 0;
        private const int Menu1Col = 1;
        private const int Menu2Col = 2;
        private const int Menu3Col = 3;
        private const int Menu4Col = 4;
        private const int BaseIDCol = 5;
        private const int BaseDisplayNameCol = 6;
        private const int CanSizeCol = 7;
        private const int FirstBarcodeCol = 8;

        public BaseBarcodeCsvReader(string path, IConversionLogger logger)
        {
            ParseBaseBarcodeCSV(path, logger);
        }

        public List<BaseBarcodeCsvData> BarcodeData
        {
            get;
            private set;
        }

        private void ParseBaseBarcodeCSV(string path, IConversionLogger conversionLogger)
        {
            BarcodeData = new List<BaseBarcodeCsvData>();

            // No header lines are skipped here, so index 0 is the header row. An empty file makes
            // First throw before any check runs.
            List<RecordIndexer> barcodeFileRecords = CommonEngine.ReadCsv(path, ',', 0).ToList();
            RecordIndexer headerRow = barcodeFileRecords.First();

            BaseBarcodeCsvValidation.CheckForMissingHeaderRow(new BaseBarcodeCsvData(headerRow[ProductCol], headerRow[Menu1Col], headerRow[Menu2Col], headerRow[Menu3Col], headerRow[Menu4Col], null, null, null, null, null), conversionLogger);
            BaseBarcodeCsvValidation.CheckForCorrectNumberOfValuesPerLine(barcodeFileRecords, conversionLogger);

            string barcodeColumnHeader = headerRow[FirstBarcodeCol];
            foreach (RecordIndexer barcodeRow in barcodeFileRecords.Skip(1))
            {
                var barcodeByCanSize = new Dictionary<string, string>();
                for (int i = FirstBarcodeCol; i < barcodeRow.FieldCount; i++)
                {
                    // headerRow[i] stays in range because every row already has the header's field
                    // count, and a repeated header name makes Add throw. Example: headers Set A
                    // and Set B with values 123 and 456 give {Set A: 123, Set B: 456}.
                    barcodeByCanSize.Add(headerRow[i], barcodeRow[i]);
                }

                BarcodeData.Add(new BaseBarcodeCsvData(
                    barcodeRow[ProductCol],
                    barcodeRow[Menu1Col],
                    barcodeRow[Menu2Col],
                    barcodeRow[Menu3Col],
                    barcodeRow[Menu4Col],
                    barcodeRow[BaseIDCol],
                    barcodeRow[BaseDisplayNameCol],
                    barcodeRow[CanSizeCol],
                    barcodeByCanSize,
                    barcodeColumnHeader));
            }
        }
    }
}
