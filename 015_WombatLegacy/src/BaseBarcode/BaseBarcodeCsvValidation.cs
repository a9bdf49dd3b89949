/*
 * Checks parsed barcode CSV content and logs each problem through the conversion logger. Two
 * static checks work on raw records while the file is read: the header names and the field count
 * per line. Each one logs an error and then throws BaseBarcodeException. An instance built by
 * Create holds parsed rows and the required can sizes. Validate first drops duplicate rows from
 * that list in place, then, only when asked, throws if any base lacks a required can size.
 */
using System.Collections.Generic;
using System.Linq;
using SoldaTix.BaseBarcode;
using SoldaTix.Utility;
using WombatLegacy.Crf;

namespace WombatLegacy.BaseBarcode
{
    public class BaseBarcodeCsvValidation
    {
        private readonly List<BaseBarcodeCsvData> _barcodeData;
        /// <summary>
        /// Read only when Validate is called with validateCMD true.
        /// </summary>
        private readonly IEnumerable<string> _canSizes;
        private readonly IConversionLogger _conversionLogger;

        private BaseBarcodeCsvValidation(List<BaseBarcodeCsvData> barcodeData, IEnumerable<string> canSizes, IConversionLogger conversionLogger)
        {
            _barcodeData = barcodeData;
            _canSizes = canSizes;
            _conversionLogger = conversionLogger;
        }

        public static BaseBarcodeCsvValidation Create(List<BaseBarcodeCsvData> barcodeData, IEnumerable<string> canSizes, IConversionLogger conversionLogger)
        {
            return new BaseBarcodeCsvValidation(barcodeData, canSizes, conversionLogger);
        }

        /// <summary>
        /// Removing a duplicate never changes which can sizes a base has, because one copy of each
        /// matching row stays. The caller's list object is shortened in place.
        /// </summary>
        public void Validate(bool validateCMD)
        {
            CheckForDuplicateBarcodeRows(_barcodeData);
            if (validateCMD)
            {
                CheckForMissingCanSize(_barcodeData, _canSizes);
            }
        }

        public static void CheckForMissingHeaderRow(BaseBarcodeCsvData barcodeDataHeader, IConversionLogger logger)
        {
            // Only the first five header columns are checked, after Trim, StringUtils.RemoveSpaces
            // and upper-casing, so a difference in case such as 'product' is accepted. Columns
            // from Base ID onward are not inspected.
            if (StringUtils.RemoveSpaces(barcodeDataHeader.Product.Trim()).ToUpper() != "PRODUCT"
                || StringUtils.RemoveSpaces(barcodeDataHeader.Menu1.Trim()).ToUpper() != "MENU1"
                || StringUtils.RemoveSpaces(barcodeDataHeader.Menu2.Trim()).ToUpper() != "MENU2"
                || StringUtils.RemoveSpaces(barcodeDataHeader.Menu3.Trim()).ToUpper() != "MENU3"
                || StringUtils.RemoveSpaces(barcodeDataHeader.Menu4.Trim()).ToUpper() != "MENU4")
            {
                logger.LogError(
                    "Invalid Barcodes.csv - Header row must be in format: Product,Menu1,Menu2,Menu3,Menu4,Base ID,Base Name,Can Size Name,UPC Set Name1,UPC Set Name2, UPC Set Name n...");
                throw new BaseBarcodeException(
                    "Invalid Barcodes.csv - Header row must be in format: Product,Menu1,Menu2,Menu3,Menu4,Base ID,Base Name,Can Size Name,UPC Set Name1,UPC Set Name2, UPC Set Name n...");
            }
        }

        public static void CheckForCorrectNumberOfValuesPerLine(List<FileHelpers.RecordIndexer> csvFileRecords, IConversionLogger conversionLogger)
        {
            FileHelpers.RecordIndexer headerRow = csvFileRecords.First();
            int headerFieldCount = headerRow.Count();
            for (int row = 0; row < csvFileRecords.Count; row++)
            {
                if (csvFileRecords[row].Count() < headerFieldCount)
                {
                    string errorMessage = "Invalid Barcodes.csv - Line " + (row + 1) + " has too few values.";
                    conversionLogger.LogError(errorMessage, row + 1, "");
                    throw new BaseBarcodeException(errorMessage);
                }
                if (csvFileRecords[row].Count() > headerFieldCount)
                {
                    string errorMessage = "Invalid Barcodes.csv - Line " + (row + 1) + " has too many values.";
                    conversionLogger.LogError(errorMessage, row + 1, "");
                    throw new BaseBarcodeException(errorMessage);
                }
            }
        }

        private void CheckForMissingCanSize(IEnumerable<BaseBarcodeCsvData> barcodeData, IEnumerable<string> canSizes)
        {
            // Rows are grouped by BaseID, and every required can size must appear as some row's
            // CanSizeName. Example: base B1 with rows for can sizes 1 and 2, checked against
            // required sizes 1, 2 and 3, throws for '3'. The first missing pair stops the check.
            var groupByBaseID = barcodeData.GroupBy(data => data.BaseID);
            foreach (var pntLineBase in groupByBaseID)
            {
                var pntBaseCanSizes = pntLineBase.Select(pntBase => pntBase.CanSizeName);
                foreach (var canSize in canSizes)
                {
                    if (!pntBaseCanSizes.Contains(canSize))
                    {
                        string errorMessage = string.Format("Barcodes.csv does not contain an entry for base '{0}' for can size '{1}'.", pntLineBase.First().BaseID, canSize);
                        _conversionLogger.LogError(errorMessage);
                        throw new BaseBarcodeException(errorMessage);
                    }
                }
            }
        }

        private void CheckForDuplicateBarcodeRows(List<BaseBarcodeCsvData> barcodeData)
        {
            var duplicateRowsToRemove = new List<BaseBarcodeCsvData>();
            for (var outerRow = 0; outerRow < barcodeData.Count; outerRow++)
            {
                for (var innerRow = outerRow + 1; innerRow < barcodeData.Count; innerRow++)
                {
                    // Rows match on all eight descriptive columns. Barcode values are not
                    // compared, so two rows with different barcodes for the same base and can size
                    // still count as duplicates.
                    if ((barcodeData[outerRow].BaseID == barcodeData[innerRow].BaseID) &&
                        (barcodeData[outerRow].BaseDisplayName == barcodeData[innerRow].BaseDisplayName) &&
                        (barcodeData[outerRow].CanSizeName == barcodeData[innerRow].CanSizeName) &&
                        (barcodeData[outerRow].Menu1 == barcodeData[innerRow].Menu1) &&
                        (barcodeData[outerRow].Menu2 == barcodeData[innerRow].Menu2) &&
                        (barcodeData[outerRow].Menu3 == barcodeData[innerRow].Menu3) &&
                        (barcodeData[outerRow].Menu4 == barcodeData[innerRow].Menu4) &&
                        (barcodeData[outerRow].Product == barcodeData[innerRow].Product))
                    {
                        // Rows are collected rather than removed here, so indices stay stable
                        // while both loops scan the list. Each matching pair logs its own warning,
                        // so three identical rows give three warnings.
                        duplicateRowsToRemove.Add(barcodeData[innerRow]);
                        string message = string.Format("Duplicate rows found in Barcodes.csv at lines {0} and {1}. Duplicate row will be ignored.", outerRow + 2, innerRow + 2);
                        _conversionLogger.LogWarning(message, innerRow + 2, "");
                    }
                }
            }

            foreach (BaseBarcodeCsvData duplicateRow in duplicateRowsToRemove)
            {
                barcodeData.Remove(duplicateRow);
            }
        }
    }
}
