/*
 * Builds one BaseBarcodeItem per distinct option/base key from the converter data's colors and
 * hands the list to the injected writer. For each color, AddBaseBarcodeItem finds or adds the item
 * for its key. Then either the color's can-size bitmask or, when that is zero, every entry of
 * CanNameVolumeList picks the can-size indices that get a CansizeBarcode. Each barcode comes from
 * the first BaseBarcodeCsvData row whose condensed menu options, can size name and base match;
 * with no match the barcode is an empty string.
 */
using System.Collections.Generic;
using System.Linq;
using SoldaTix;
using SoldaTix.BaseBarcode;
using WombatDao.MatchRite;
using log4net;

namespace WombatLegacy.BaseBarcode
{
    public class BaseBarcodeXMLBuilder
    {
        private readonly IBaseBarcodeWriter _baseBarcodeWriter;
        private static readonly ILog Log = LogManager.GetLogger(typeof(BaseBarcodeXMLBuilder));

        public BaseBarcodeXMLBuilder(IBaseBarcodeWriter baseBarcodeWriter)
        {
            _baseBarcodeWriter = baseBarcodeWriter;
        }

        public void CreateBaseBarcodeXML(IMatchriteDatabaseConverterData mrdcData, string formulaBookOutputFolder)
        {
            // With no csv data the method returns before the writer is called, so no file is
            // written at all.
            if (mrdcData.BaseBarcodeCsvData == null)
            {
                Log.Info("No basebarcode csv data. Skipping creation of BaseBarcodes.xml");
                return;
            }

            List<BaseBarcodeItem> baseBarcodeItems = new List<BaseBarcodeItem>();

            foreach (var matchriteDatabaseColor in mrdcData.MatchriteDatabaseColors)
            {
                var barcodeItemInList = AddBaseBarcodeItem(matchriteDatabaseColor, baseBarcodeItems);
                // Uses the item stored in the list rather than a fresh instance, so colors sharing
                // a key add their barcodes to one item.
                var barcodeItemExisting = baseBarcodeItems[barcodeItemInList];

                // A zero mask means every can size in CanNameVolumeList.
                if (matchriteDatabaseColor.CanSizeBitMask != 0)
                {
                    AddEmptyBarcodesForCanSizeBitmask(matchriteDatabaseColor.CanSizeBitMask, barcodeItemExisting, mrdcData);
                }
                else
                {
                    AddEmptyBarcodesForAllCanSizes(barcodeItemExisting, mrdcData.CanNameVolumeList.Count, mrdcData);
                }
            }

            _baseBarcodeWriter.WriteFile(baseBarcodeItems, formulaBookOutputFolder);
        }

        private static void AddEmptyBarcodesForAllCanSizes(BaseBarcodeItem barcodeItemInList, int numCanSizes, IMatchriteDatabaseConverterData mrdcData)
        {
            for (int canIndex = 0; canIndex < numCanSizes; canIndex++)
            {
                var upcForCanSize = FindBarcodeForOptions(barcodeItemInList, mrdcData, canIndex);
                var cansizeBarcode = new CansizeBarcode(canIndex, upcForCanSize);
                // Repeated can sizes from several colors with the same key are skipped, as judged
                // by CansizeBarcode equality.
                if (!barcodeItemInList.CanSizeBarcodes.Contains(cansizeBarcode))
                {
                    barcodeItemInList.CanSizeBarcodes.Add(cansizeBarcode);
                }
            }
        }

        private static string FindBarcodeForOptions(BaseBarcodeItem barcodeItem, IMatchriteDatabaseConverterData mrdcData, int canSizeIndex)
        {
            // canSizeIndex must be below CanNameVolumeList.Count, since it indexes that list
            // directly.
            var canSize = mrdcData.CanNameVolumeList[canSizeIndex].Name;
            var matchingBarcode = GetMatchingBarcode(barcodeItem, mrdcData, canSize);

            // Only the Value of the first UPC entry is used.
            return matchingBarcode == null ? "" : matchingBarcode.UPC.First().Value;
        }

        private static BaseBarcodeCsvData GetMatchingBarcode(BaseBarcodeItem barcodeItem, IMatchriteDatabaseConverterData mrdcData, string canSize)
        {
            foreach (var barcodeData in mrdcData.BaseBarcodeCsvData)
            {
                // In the Crf form, slot 0 is options 1 and 2 joined, slot 1 is option 3 (or option
                // 4 when 3 is empty), and slot 2 is option 4. These slots are compared with
                // UseType, Sheen and Product.
                var opts = MenuOptionUtils.GetCondensedOptionListCrf(barcodeData.Menu1, barcodeData.Menu2, barcodeData.Menu3, barcodeData.Menu4);
                if (opts[0] == barcodeItem.UseType &&
                    opts[1] == barcodeItem.Sheen &&
                    opts[2] == barcodeItem.Product &&
                    barcodeData.CanSizeName == canSize &&
                    barcodeData.BaseDisplayName == barcodeItem.Base)
                {
                    return barcodeData;
                }
            }

            return null;
        }

        private static void AddEmptyBarcodesForCanSizeBitmask(int canSizeBitMask, BaseBarcodeItem barcodeItemInList, IMatchriteDatabaseConverterData mrdcData)
        {
            int maskValue = canSizeBitMask;
            int canSizeIndex = 0;

            // Bit i maps to can-size index i, starting from the lowest bit; mask 5 (binary 101)
            // adds indices 0 and 2. A negative mask never enters the loop.
            while (maskValue > 0)
            {
                var isBitSet = (maskValue & 0x01) != 0;
                if (isBitSet)
                {
                    var upc = FindBarcodeForOptions(barcodeItemInList, mrdcData, canSizeIndex);
                    var cansizeBarcode = new CansizeBarcode(canSizeIndex, upc);
                    if (!barcodeItemInList.CanSizeBarcodes.Contains(cansizeBarcode))
                    {
                        barcodeItemInList.CanSizeBarcodes.Add(cansizeBarcode);
                    }
                }

                maskValue >>= 1;
                canSizeIndex++;
            }
        }

        private static int AddBaseBarcodeItem(MatchriteDatabaseConverterDataItem matchriteDatabaseColor, IList<BaseBarcodeItem> baseBarcodeItems)
        {
            var formulaItem = matchriteDatabaseColor.FormulaColorItem;
            // The key comes from the formula item's first three option values and its base display
            // name.
            var baseBarcodeItem = new BaseBarcodeItem(formulaItem.Option1Value, formulaItem.Option2Value, formulaItem.Option3Value, formulaItem.BaseDisplayName);
            if (!baseBarcodeItems.Contains(baseBarcodeItem))
            {
                baseBarcodeItems.Add(baseBarcodeItem);                
            }
            // When an equal item was already present, IndexOf returns that earlier item's
            // position.
            return baseBarcodeItems.IndexOf(baseBarcodeItem);
        }
    }
}
