/*
 * Loads one barcode set from a barcode*.dat file in a paint database folder and answers barcode
 * lookups by colorant file, base name and can-size index. The constructor picks the file whose
 * [UPCSet] entry names the chosen set, falling back to barcode.dat, then parses it into a map from
 * colorant file and base to an ordered list of barcodes. GetBarcodeFor turns product selections
 * into a colorant file through the paint database and indexes into that list.
 * ReloadReaderForSelectedBarcode clears and refills the map, so lookups reflect only the set
 * loaded last.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using log4net;
using SoldaTix;
using SoldaTix.BaseBarcode;
using SoldaTix.Paint;
using WombatLegacy.Properties;

namespace WombatLegacy.BaseBarcode
{
    public class BaseBarcodeDatReader : IBaseBarcodeReader
    {
        private const string BarcodeFileName = "barcode.dat";
        private static readonly ILog Log = LogManager.GetLogger(typeof(BaseBarcodeDatReader));
        private readonly IPaintDatabase _paintDatabase;
         private readonly IDatabase _database;
        /// <summary>
        /// The key pairs the colorant file name from a [...XC] header with a base name; the value
        /// holds one barcode per can-size position, with "" where the file says n/a.
        /// </summary>
        private readonly Dictionary<ColorantBase, IList<string>> _colorantBaseToBarCodeList;
        /// <summary>
        /// Used only in the not-found log message; lookups go through the map alone.
        /// </summary>
        private string _selectedBarCodeSet;

        public BaseBarcodeDatReader(IPaintDatabase paintDatabase, IDatabase database, string selectedBarCodeSet)
        {
            _paintDatabase = paintDatabase;
            _database = database;
            _colorantBaseToBarCodeList = new Dictionary<ColorantBase, IList<string>>();
            _selectedBarCodeSet = selectedBarCodeSet;
            // Runs after _database is assigned because the reload looks for the .dat file under
            // _database.Path; the file is read during construction, so open or parse errors
            // surface from the constructor.
            ReloadReaderForSelectedBarcode(selectedBarCodeSet);
        }
        
        public string GetBarcodeFor(IList<string> productSelections, string baseType, int canSizeIndex)
        {
            // Null or empty selections and a negative index return "" before the paint database is
            // asked; the log below reads productSelections[0], which this guard keeps from failing
            // on an empty list.
            if(productSelections == null || productSelections.Count < 1 || canSizeIndex < 0)
            {
                return "";
            }

            string colorantFile = _paintDatabase.GetColorantFileForCategorySelections(productSelections);
            var colorantBase = new ColorantBase(colorantFile, baseType);
            // The Count test keeps the index in range: with the list ["0123", "", "0456"], index 2
            // returns "0456" while index 3 falls through to the log and "". An n/a entry is
            // returned as "" through this branch.
            if(_colorantBaseToBarCodeList.ContainsKey(colorantBase) && _colorantBaseToBarCodeList[colorantBase].Count > canSizeIndex)
            {
                Log.Info("Found barcode: " + _colorantBaseToBarCodeList[colorantBase][canSizeIndex]);
                return _colorantBaseToBarCodeList[colorantBase][canSizeIndex];
            }
            
            Log.Info(string.Format("No Bar Code in '{0}' set '{1}', base '{2}', can '{3}', options '{4} {5} {6}'", _database.Name, _selectedBarCodeSet, baseType, canSizeIndex, productSelections[0] ?? "", (productSelections.Count > 1 ? productSelections[1] : null) ?? "", (productSelections.Count > 2 ? productSelections[2] : null) ?? "" ));
            return "";
        }
        
        public IEnumerable<BaseBarcodeSQLItem> GetBarcodes()
        {
            throw new System.NotImplementedException();
        }


        /// <summary>
        /// Expects a header line such as [FILE.XC], one following line that is read and discarded,
        /// then consecutive BASE= lines; lines outside such a block are skipped.
        /// </summary>
        private void ParseBarCodeDatFile(string filePath)
        {
            using (StreamReader sr = File.OpenText(filePath))
            {
                var nextLine = sr.ReadLine();
                while (!sr.EndOfStream)
                {
                    if(IsXCFileLine(nextLine))
                    {
                        var xcFile = ParseXCFileLine(nextLine);
                        sr.ReadLine();//must be delimiter entry
                        nextLine = sr.ReadLine();

                        // As a do-while, the first line after the discarded one is always parsed,
                        // so ParseBase throws if it is not a BASE= line; the block ends at the
                        // first non-BASE line, which stays in nextLine for the outer loop to
                        // examine.
                        do
                        {
                            ParseBase(nextLine, xcFile);
                            nextLine = sr.ReadLine();
                            if(nextLine == null)
                            {
                                break;
                            }
                        }while(IsBaseLine(nextLine));
                        
                    }
                    else
                    {
                        nextLine = sr.ReadLine();
                    }
                }
            }
        }

        /// <summary>
        /// Adds one map entry per BASE= line; Dictionary.Add throws if an equal key is already
        /// present.
        /// </summary>
        private void ParseBase(string baseLine, string xcFile)
        {
            if(!IsBaseLine(baseLine))
            {
                throw new ApplicationException(string.Format("Failed to parse barcode.dat file.  Expected Base entry matching 'Base=...', but got '{0}'", baseLine));
            }
            // The text after BASE= is split on commas: "BASE=Deep,0123,N/A" gives base "Deep" and
            // barcodes ["0123", ""], one per can-size position.
            var tokens = baseLine.Substring("BASE=".Length, baseLine.Length - "BASE=".Length).Split(',');
            if(tokens.Length < 1)
            {
                throw new ApplicationException(string.Format("Failed to parse barcode.dat file.  Expected Base entry matching 'Base=<BaseName>,<BarCodeForCan1>,<BarCodeForCan2>,etc', but got '{0}'", baseLine));
            }

            var baseName = tokens[0];
            var barCodes = new List<string>();
            for (int i = 1; i < tokens.Length; i++)
            {
                barCodes.Add(GetBarCode(tokens[i]));
            }

            _colorantBaseToBarCodeList.Add(new ColorantBase(xcFile, baseName), barCodes);
        }

        
        private static bool IsBaseLine(string baseLine)
        {
            return baseLine.StartsWith("BASE=");
        }

        private static string GetBarCode(string barCodeEntry)
        {
            // Compared case-insensitively, so n/a, N/A and N/a all become "", which GetBarcodeFor
            // returns the same way as a missing barcode.
            return barCodeEntry.ToLower().Equals("n/a") ? "" : barCodeEntry;
        }

        private static string ParseXCFileLine(string xcFileLine)
        {
            if (IsXCFileLine(xcFileLine))
            {
                // Drops the first and last characters, so "[ABC.XC]" yields "ABC.XC" with the
                // extension kept as part of the colorant file name.
                return xcFileLine.Substring(1, xcFileLine.Length - 2);
            }
            throw new ApplicationException(string.Format("Failed to parse barcode.dat file.  Expected Colorant File entry matching '[COLORANTFILE.XC]', but got '{0}'", xcFileLine));
        }

        /// <summary>
        /// Finds a line that is exactly [UPCSet] and returns the text after the first '=' on the
        /// next line, up to any second '='; "Name=Set A" gives "Set A". Returns null when there is
        /// no [UPCSet] line.
        /// </summary>
        public static string ParseUPCSetName(string filePath)
        {
            var fileLines = File.ReadAllLines(filePath);
            var upcSetIndex = System.Array.IndexOf(fileLines, "[UPCSet]");
            return upcSetIndex == -1 ? null : fileLines[upcSetIndex + 1].Split('=')[1];
        }

        private static bool IsXCFileLine(string xcFileLine)
        {
            return xcFileLine.StartsWith("[") && xcFileLine.EndsWith(".XC]");
        }

        #region IBaseBarcodeReader Menber(s)

        public bool HasBarCodes(IDatabase database)
        {
            var datFiles = GetBarcodeFiles(database.Path);
            return datFiles.Any();
        }

        public string GetBarcodeDatForUPCSet(IDatabase database, string selectedSetName)
        {
            var datFiles = GetBarcodeFiles(database.Path);
            // ParseUPCSetName reads each candidate file in full; the first file in enumeration
            // order whose set name equals selectedSetName exactly is used.
            var barcodeFile = datFiles.FirstOrDefault(file => selectedSetName == ParseUPCSetName(file));
            if (barcodeFile == null)
            {
                Log.Info(string.Format("Barcode.dat with set name [{0}] not found, using default [{1}]", selectedSetName, Path.Combine(database.Path, BarcodeFileName)));
                return Path.Combine(database.Path, BarcodeFileName);
            }
            Log.Info(barcodeFile + " contains UPC set name " + selectedSetName);
            return barcodeFile;
        }

        public IEnumerable<string> GetBarcodeSetNamesForPaintLine(IDatabase database)
        {
            var setNames = new List<string>();
            if (Directory.Exists(database.Path))
            {
                var datFiles = GetBarcodeFiles(database.Path).ToList();
                var upcSetNames = datFiles.Select(ParseUPCSetName);
                // Keeps each non-empty set name once, in file order, comparing case-sensitively;
                // files without a [UPCSet] line add nothing.
                foreach (var setName in upcSetNames.Where(setName => !string.IsNullOrEmpty(setName)).Where(setName => !setNames.Contains(setName)))
                {
                    setNames.Add(setName);
                }
            }
            // An empty result becomes the single localized Default entry, so callers always get at
            // least one name.
            if (setNames.Count == 0)
            {
                setNames.Add(Strings.Default);
            }
            return setNames;
        }

        public void ReloadReaderForSelectedBarcode(string selectedBarCodeSet)
        {
            _selectedBarCodeSet = selectedBarCodeSet;
            var barcodeDatFile = GetBarcodeDatForUPCSet(_database, selectedBarCodeSet);
            // The map is cleared only after the file has been chosen; if parsing throws partway,
            // the map keeps the bases read before the failure.
            _colorantBaseToBarCodeList.Clear();
            ParseBarCodeDatFile(barcodeDatFile);
        }

        public string GetDefaultBarcodeSetName(IDatabase paintLineDb)
        {
            var barcodePath = Path.Combine(paintLineDb.Path, BarcodeFileName);
            // Only barcode.dat is consulted: its set name when it has a [UPCSet] line, otherwise
            // Default, and Default as well when the file is absent.
            return File.Exists(barcodePath) ? ParseUPCSetName(barcodePath) ?? Strings.Default : Strings.Default;
        }

        #endregion

        private static IEnumerable<string> GetBarcodeFiles(string filePath)
        {
            // Matches every file in the folder whose path, upper-cased, contains BARCODE, so
            // "Barcode2.dat" and "barcode.dat" both qualify; a missing folder yields an empty
            // sequence.
            return Directory.Exists(filePath) ? Directory.EnumerateFiles(filePath).ToList().Where(datFile => datFile.ToUpper().Contains("BARCODE")) : new List<string>();
        }
    }
}
