/*
 * Turns the rows of Barcodes.csv into barcode .dat files: one per UPC set, plus a default
 * barcode.dat. For each set, rows are grouped into sections by the colorant file that their four
 * menu selections resolve to in the paint database. Each base of that colorant file is then
 * matched to its CSV rows, and that set's UPCs are laid out by can index. Sections are rebuilt
 * from the rows for every file, then written as a [UPCSet] header followed by one block per
 * colorant file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SoldaTix.BaseBarcode;
using SoldaTix.Paint;

namespace WombatLegacy.BaseBarcode
{
    public class BaseBarcodeDatWriter
    {
        /// <summary>
        /// barcodeData must hold at least one row, and that first row's UPC map needs at least one
        /// entry, because the set names and their order come from it. With sets Set1 and Set2 this
        /// writes barcode1.dat, then barcode2.dat, then barcode.dat again from Set1.
        /// </summary>
        public static void CreateBarcodeDats(List<BaseBarcodeCsvData> barcodeData, IPaintDatabase paintDB, string outputFolder)
        {
            ValidateBarcodeData(barcodeData);
            var setNames = barcodeData[0].UPC.Select((upc) => upc.Key).ToList();

            for (var i = 1; i <= setNames.Count; i++)
            {
                var setName = setNames[i - 1];
                CreateBarcodeDatFile(barcodeData, paintDB, outputFolder, setName, i);
            }

            //Create the basic barcode.dat out of UPC set1
            var defaultSetName = setNames[0];
            CreateBarcodeDatFile(barcodeData, paintDB, outputFolder, defaultSetName, 0);
        }

        private static void ValidateBarcodeData(List<BaseBarcodeCsvData> barcodeData)
        {
            // Only an exactly empty Base ID is rejected; a null Base ID passes this check.
            if (barcodeData.Any((data) => data.BaseID == string.Empty))
            {
                throw new ApplicationException("Barcodes.csv invalid: Contains blank Base ID.");
            }
        }

        private static void CreateBarcodeDatFile(List<BaseBarcodeCsvData> barcodeData, IPaintDatabase paintDB, string outputFolder, string setName, int setIdx)
        {
            // A fresh dictionary per call keeps the BASE= lines of one set from piling into the
            // next file's sections.
            Dictionary<string, BaseBarcodeDatColorantFileSection> colorantFileSections = BuildColorantFileSections(barcodeData, paintDB);
            MatchBaseToBarcode(barcodeData, paintDB, setName, colorantFileSections);

            WriteBarcodeDatFile(outputFolder, setName, setIdx, colorantFileSections);
        }

        private static Dictionary<string, BaseBarcodeDatColorantFileSection> BuildColorantFileSections(IEnumerable<BaseBarcodeCsvData> barcodeData, IPaintDatabase paintDB)
        {
            var dict = new Dictionary<string, BaseBarcodeDatColorantFileSection>();

            foreach (var col in barcodeData)
            {
                var selections = new List<string>() { col.Menu1, col.Menu2, col.Menu3, col.Menu4 };
                var colorantFile = paintDB.GetColorantFileForCategorySelections(selections);

                if (colorantFile != null)
                {
                    // When several rows resolve to the same colorant file, the first row's
                    // selections name the section and later rows add nothing. Rows whose
                    // selections resolve to no colorant file are left out.
                    if (!dict.ContainsKey(colorantFile))
                    {
                        dict.Add(colorantFile, new BaseBarcodeDatColorantFileSection(colorantFile, selections));
                    }             
                }
            }
            return dict;
        }

        private static void MatchBaseToBarcode(List<BaseBarcodeCsvData> barcodeData, IPaintDatabase paintDB, string setName, Dictionary<string, BaseBarcodeDatColorantFileSection> colorantFileSections)
        {
            foreach (var colorantFile in colorantFileSections.Keys)
            {
                var baseColorants = paintDB.GetBasesForColorantFile(colorantFile);

                foreach (var baseColorant in baseColorants)
                {
                    // Every base that the paint database lists for a colorant file must have at
                    // least one CSV row, with any menus, or the whole run stops.
                    if (!barcodeData.Any((datum) => datum.BaseID == baseColorant.Name))
                    {
                        string msg = string.Format("Information for Base ID '{0}' not found in Barcodes.csv", baseColorant.Name);
                        throw new BaseBarcodeException(msg);
                    }
                    var categoryStr = "BASE=" + baseColorant.Name;
                    var selections = colorantFileSections[colorantFile].Selections;
                    // A row counts only if its four menus equal the section's stored selections,
                    // so rows for this base under other selections are not used here.
                    var barcodes = barcodeData.Where((barcode) => barcode.BaseID == baseColorant.Name && barcode.Menu1 == selections[0] && barcode.Menu2 == selections[1] && barcode.Menu3 == selections[2] && barcode.Menu4 == selections[3]).ToList();

                    // The reader takes position i as can index i, so each UPC goes at its can's
                    // number and a can without a row gets n/a: UPCs 111 (quart, 0) and 333 (5 gallon,
                    // 2) give "BASE=A,111,n/a,333".
                    var cans = paintDB.GetAllCanSizes();
                    var upcsByCanIndex = new SortedDictionary<int, string>();
                    foreach (var barcode in barcodes)
                    {
                        var can = cans.FirstOrDefault(canSize => canSize.Name == barcode.CanSizeName);
                        // Rows whose can name is not among the database's can sizes are dropped;
                        // when two rows name the same can, the later UPC is kept.
                        if (can != null)
                        {
                            // Throws KeyNotFoundException if a row lacks this set name in its UPC map.
                            upcsByCanIndex[can.Number] = barcode.UPC[setName];
                        }
                    }
                    // Count is checked first because Last throws on an empty key set; with no
                    // matched rows the line stays 'BASE=A'. The loop stops at the highest can
                    // number, so no trailing n/a is written.
                    for (var canIndex = 0; upcsByCanIndex.Count > 0 && canIndex <= upcsByCanIndex.Keys.Last(); canIndex++)
                    {
                        categoryStr += "," + (upcsByCanIndex.ContainsKey(canIndex) ? upcsByCanIndex[canIndex] : "n/a");
                    }

                    colorantFileSections[colorantFile].BaseAndBarcodes.Add(categoryStr);

                    //Should be the same for both set1, set2, etc...
                    colorantFileSections[colorantFile].ProductLine = barcodeData.First(datum => datum.BaseID == baseColorant.Name).Product;
                }
            }
        }

        private static void WriteBarcodeDatFile(string outputFolder, string setName, int setIdx, Dictionary<string, BaseBarcodeDatColorantFileSection> colorantFileSections)
        {
            var barcodeFile = string.Empty;

            // Index 0 is the default file barcode.dat, and set i goes to barcode{i}.dat;
            // File.CreateText replaces any file already there.
            if (setIdx == 0)
            {
                barcodeFile = Path.Combine(outputFolder, "barcode.dat");

            }
            else
            {
                barcodeFile = Path.Combine(outputFolder, String.Format("barcode{0}.dat", setIdx));
            }

            using (var sw = File.CreateText(barcodeFile))
            {
                WriteBarcodeSetSection(sw, setName);

                foreach (var colorantFileSection in colorantFileSections)
                {
                    WriteColorantFileSection(sw, colorantFileSection, outputFolder);
                }
            }
        }

        private static void WriteColorantFileSection(StreamWriter sw, KeyValuePair<string, BaseBarcodeDatColorantFileSection> colorantFileSection, string outputFolder)
        {
            // A block is the colorant file name in brackets, a PL= line, then one BASE= line per
            // base, in the order GetBasesForColorantFile returned them.
            sw.WriteLine("[" + colorantFileSection.Key + "]");
            sw.WriteLine("PL=" + colorantFileSection.Value.ProductLine);

            foreach (var baseBarcode in colorantFileSection.Value.BaseAndBarcodes)
            {
                sw.WriteLine(baseBarcode);
            }
        }

        private static void WriteBarcodeSetSection(StreamWriter sw, string setName)
        {
            sw.WriteLine("[UPCSet]");
            sw.WriteLine("Name=" + setName);
        }
    }
}
