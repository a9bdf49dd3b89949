/*
 * Reads IFS text, made of key=value lines split into sections by bracketed header lines such as
 * [Colorant], and turns it into parsed files, base records and colorant lookups. ParseIFSFiles
 * takes in-memory text keyed by file name, while the other public methods read the file from disk
 * with File.ReadAllLines. Both paths reach ParseLines, which combines the static helpers into one
 * IFSFile. Values from files whose resin unit is liters are converted to fluid ounces. The
 * colorant lookups share a per-instance cache keyed by file name, so each file is parsed only once
 * per parser.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using log4net;
using WombatLegacy.Properties;
using SoldaTix;
using SoldaTix.CanSizes;
using SoldaTix.Paint;
using SoldaTix.Utility;

namespace WombatLegacy.iMatch
{
    public class IFSParser : IIFSParser
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(IFSParser));

        /// <summary>
        /// This is one fluid ounce expressed in liters, so dividing a liter amount by it gives
        /// fluid ounces: 1.0 becomes about 33.81.
        /// </summary>
        private const double LitersInOunce = 0.0295735;
        /// <summary>
        /// Created on first use by GetColorantsForIfsFile and keyed by the exact file name string;
        /// entries are only ever added, so later edits to a file already read are not seen by this
        /// instance.
        /// </summary>
        private Dictionary<string, IList<IFSColorant>> _colorantsForIfsFile;

        /// <summary>
        /// Each key is used as the file name of its parsed file, and the result follows the
        /// dictionary's enumeration order; an empty dictionary is logged and rejected with an
        /// exception carrying Strings.NoIFSData.
        /// </summary>
        public List<IIFSFile> ParseIFSFiles(Dictionary<string, string> ifsFiles)
        {
            var files = new List<IIFSFile>();
            foreach (var ifsf in ifsFiles)
            {
                // Splitting on '\n' alone leaves a trailing '\r' on CRLF text; the Trim below
                // removes it along with other surrounding whitespace, so exact tests such as ==
                // "[Colorant]" can match.
                var ifsFileSeparatedByLines = ifsf.Value.Split('\n'); //split the string on new lines, allowing us to pass an array into the parsing
                for (int i = 0; i < ifsFileSeparatedByLines.Length; i++)
                {
                    ifsFileSeparatedByLines[i] = ifsFileSeparatedByLines[i].Trim();
                }

                IIFSFile parsedIfsFile = ParseLines(ifsFileSeparatedByLines, ifsf.Key);
                files.Add(parsedIfsFile);
            }

            // Only an empty input reaches this check, because any malformed file has already
            // thrown inside ParseLines.
            if (files.Count == 0)
            {
                Log.Error(string.Format("No IFS data preset."));
                throw new Exception(Strings.NoIFSData);
            }

            return files;
        }

        /// <summary>
        /// The -1 values are returned as they are if the base's block or its can size line is never
        /// reached. FindLabelForCanSize throws InvalidDataException when no nickname line names the
        /// can size.
        /// </summary>
        public Base903 ParseBaseInfo(string colorantFileName, IBase selectedBase, ICanSize canSize)
        {
            int idForDevice = -1;
            double baseSG = -1;
            double baseFormCost = -1;
            double baseRetail = -1;

            string[] fileContents = File.ReadAllLines(colorantFileName);
            var resinUnit = ParseResinUnit(fileContents, colorantFileName);

            bool fullCombinatorial = ParseFullCombinatorial(fileContents, colorantFileName);

            string canSizeLabel = FindLabelForCanSize(fileContents, canSize.Name);

            // A line without '=' is treated as a section header, and isAColorant records whether
            // the latest such header was exactly [Colorant].
            bool isAColorant = false;
            bool hasFoundLineForSelectedBase = false;
            for (int i = 0; i < fileContents.Length; i++)
            {
                if (StringUtils.IsEmpty(fileContents[i]))
                {
                    continue;
                }

                if (!fileContents[i].Contains('='))
                {
                    isAColorant = (fileContents[i] == "[Colorant]");
                    continue;
                }

                // Lines are examined only inside a [Colorant] section, or once an IDNumber has
                // been read; hasFoundLineForSelectedBase is never cleared, so after the ID match
                // keys are read until the can size line ends the loop.
                if ((idForDevice >= 0) || isAColorant)
                {
                    string[] lineData = fileContents[i].Trim().Split('=');

                    // The ID value is compared after trimming, with case-sensitive equality
                    // against selectedBase.Name.
                    if ((lineData[0] == "ID") && isAColorant)
                    {
                        if (lineData[1].Trim().Equals(selectedBase.Name))
                        {
                            hasFoundLineForSelectedBase = true;    
                        }
                    }

                    if (!hasFoundLineForSelectedBase)
                    {
                        continue;
                    }

                    if (lineData[0] == "IDNumber")
                    {
                        idForDevice = Convert.ToInt32(lineData[1].Trim());
                    }

                    // The value is a comma list: field 0 becomes baseSG, field 1 the formula cost
                    // and field 3 the retail value, while field 2 is not read. For example
                    // "CAN1=1.2,3.4,5,6.7" gives 1.2, 3.4 and 6.7.
                    if (lineData[0] == canSizeLabel)
                    {
                        string[] canSizeData = lineData[1].Split(',');

                        baseSG = StringUtils.ToDouble(canSizeData[0].Trim());
                        baseRetail = StringUtils.ToDouble(canSizeData[3].Trim());
                        baseFormCost = StringUtils.ToDouble(canSizeData[1].Trim());

                        // In a liter file all three values are divided by LitersInOunce, so a read
                        // value of 1.0 becomes about 33.81.
                        if (resinUnit == EResinUnit.Liter)
                        {
                            baseSG /= LitersInOunce;
                            baseRetail /= LitersInOunce;
                            baseFormCost /= LitersInOunce;
                        }
                        break;
                    }
                }
            }
            var ret = new Base903(selectedBase.Name, selectedBase.DisplayName, selectedBase.BaseNumber, idForDevice, baseSG, baseFormCost, baseRetail, resinUnit, fullCombinatorial);
            return ret;
        }

        /// <summary>
        /// Names are matched ignoring case, and the first match wins; -1 means no colorant of that
        /// name exists in the file.
        /// </summary>
        public int GetColorantIdForColorantName(string colorantFileName, string colorantName)
        {
            IFSColorant matchingColorant = GetColorantsForIfsFile(colorantFileName).Where(c => c.Name.EqualsIgnoreCase(colorantName)).FirstOrDefault();
            return matchingColorant == null ? -1 : matchingColorant.IdNumber;
        }


        /// <summary>
        /// The first call for a file name reads the file and runs the full ParseLines, so the file
        /// must hold every setting ParseLines requires; later calls return the cached list without
        /// touching the disk.
        /// </summary>
        private IEnumerable<IFSColorant> GetColorantsForIfsFile(string colorantFileName)
        {
            if (_colorantsForIfsFile == null)
            {
                _colorantsForIfsFile = new Dictionary<string, IList<IFSColorant>>();
            }

            if (!_colorantsForIfsFile.ContainsKey(colorantFileName))
            {
                string[] fileContents = File.ReadAllLines(colorantFileName);
                var ifsFile = ParseLines(fileContents, colorantFileName);
                _colorantsForIfsFile.Add(colorantFileName, ifsFile.GetColorants());
            }

            return _colorantsForIfsFile[colorantFileName];
        }

        /// <summary>
        /// Returns an empty string rather than throwing when no colorant has the id.
        /// </summary>
        public string GetNameForColorantId(string colorantFileName, int idNumber)
        {
            IFSColorant matchingColorant = GetColorantsForIfsFile(colorantFileName).Where(c => c.IdNumber == idNumber).FirstOrDefault();
            return matchingColorant == null ? "" : matchingColorant.Name;
        }

        /// <summary>
        /// Works in three passes: find the IDNumber line holding the id, walk up to the nearest
        /// header and require it to be [Colorant], then walk down through that block to its ID
        /// value. Each failure logs and throws InvalidDataException.
        /// </summary>
        private static string GetNameForColorantId(string colorantFileName, int id, string[] fileContents, bool isBase)
        {
            int lineNumber;
            // The counter lives outside the loop so its final value shows whether a break
            // occurred; it equals fileContents.Length only when no line matched.
            for (lineNumber = 0; lineNumber < fileContents.Length; lineNumber++)
            {
                if (fileContents[lineNumber].Contains('='))
                {
                    // The key is not trimmed, so only a line that starts exactly with "IDNumber="
                    // counts.
                    string[] lineData = fileContents[lineNumber].Split('=');
                    if (lineData[0] != "IDNumber") continue;
                    int currentId = Convert.ToInt32(lineData[1].Trim());

                    if (currentId != id) continue;
                    // When a base is wanted, a matching number whose block fails
                    // CurrentIdIsForBase is skipped, and the search goes on to later lines with
                    // the same number.
                    if (isBase)
                    {
                        if (!CurrentIdIsForBase(fileContents, lineNumber))
                        {
                            continue;
                        }
                    }
                    break;
                }
            }

            if (lineNumber == fileContents.Length)
            {
                Log.Error(string.Format("Colorant id [{0}] was not found in the ifs file [{1}]", id, Path.GetFileName(colorantFileName)));
                throw new InvalidDataException(string.Format("Colorant id [{0}] was not found in the ifs file [{1}]", id, Path.GetFileName(colorantFileName)));
            }

            // The upward walk starts one line above the IDNumber line and skips empty lines and
            // key lines.
            lineNumber--;
            while (lineNumber >= 0)
            {
                if (!StringUtils.IsEmpty(fileContents[lineNumber]) && (!fileContents[lineNumber].Contains('=')))
                {
                    // The first header above must be [Colorant]; any other header means the
                    // IDNumber belongs to a different kind of section.
                    if (fileContents[lineNumber] == "[Colorant]")
                        //find the last [Colorant] before the end of the file or the 'IDNumber'
                    {
                        break;
                    }

                    string e = string.Format("IDNumber was not under a colorant section for id [{0}] in colorant file [{1}]", id, Path.GetFileName(colorantFileName));
                    Log.Error(e);
                    throw new InvalidDataException(e);
                }
                lineNumber--;
            }

            // A value below zero means the walk reached the top of the file without meeting any
            // header.
            if (lineNumber < 0 )
            {
                string e = string.Format("Colorant file [{0}] is invalid.", Path.GetFileName(colorantFileName));
                Log.Error(e);
                throw new InvalidDataException(e);
            }


            // Scanning resumes just below the header, so an ID line is found whether it sits above
            // or below IDNumber; empty lines are skipped and the next header ends the block.
            lineNumber++;
            while (lineNumber < fileContents.Length)
                //Should always find and 'ID' below the colorant section
            {
                if (!StringUtils.IsEmpty(fileContents[lineNumber]))
                {
                    if (!fileContents[lineNumber].Contains('='))
                    {
                        break;
                    }

                    string[] lineData = fileContents[lineNumber].Split('=');
                    if (lineData[0] == "ID")
                    {
                        return lineData[1].Trim();
                    }
                }
                lineNumber++;
            }

            // Reached when the block ends, at a header or at the end of the file, without an ID
            // key.
            string f = string.Format("Colorant file [{0}] is invalid.", Path.GetFileName(colorantFileName));
            Log.Error(f);
            throw new InvalidDataException(f);
        }

        /// <summary>
        /// Scans down from the IDNumber line. The first following line without '=', whether empty
        /// or a header, sets foundId and is not examined itself. From then on, empty lines are
        /// skipped, a header other than [NWSettings] returns false, and the first key starting with
        /// "CAN" returns true. For example IDNumber=5, a blank line, [NWSettings], then CAN1=Quart
        /// gives true.
        /// </summary>
        static bool CurrentIdIsForBase(string[] fileContents, int lineNumber)
        {
            bool foundId = false;
            int nextLine = lineNumber + 1;
            while (nextLine < fileContents.Length)
            {
                if (foundId || !fileContents[nextLine].Contains('='))
                {
                    if (!foundId)
                    {
                        foundId = true;
                    }
                    else if (!StringUtils.IsEmpty(fileContents[nextLine]))
                    {
                        if (!StringUtils.EqualsIgnoreCase(fileContents[nextLine], "[NWSettings]"))
                        {
                            if (!fileContents[nextLine].Contains('='))
                            {
                                break;
                            }
                        }

                        string[] lineData = fileContents[nextLine].Split('=');
                        if (lineData[0].StartsWith("CAN"))
                            // can size Nickname / represents the beginning of a new colorant block
                        {
                            return true; //found a can size nickname before an id for another base, therefore this is a base
                        }
                    }
                }
                nextLine++;
            }
            return false;
        }

        /// <summary>
        /// SortedResinIDs is a comma list whose non-integer entries are skipped, and file order is
        /// kept. Each id is resolved through the base-only lookup, which throws when an id has no
        /// base block.
        /// </summary>
        public List<string> GetSortedBaseNames(string colorantFileName)
        {
            string[] fileContents = File.ReadAllLines(colorantFileName);
            string[] sortedResinIds = GetValueForIFSLine(fileContents, "SortedResinIDs").Split(',');

            var baseNames = new List<string>();
            foreach (string resinId in sortedResinIds)
            {
                int idNumber;
                if (int.TryParse(resinId, out idNumber))
                {
                    baseNames.Add(GetNameForColorantId(colorantFileName, idNumber, fileContents, true));
                }
            }

            return baseNames;
        }

        /// <summary>
        /// The order matters: resin unit is needed by the major-value conversion and the prefills,
        /// and the prefills need the parsed colorants and the enabled can sizes, so both must be
        /// parsed first.
        /// </summary>
        private static IIFSFile ParseLines(string[] fileContents, string filename)
        {
            var productName = ParseProductName(fileContents);
            var canSizes = ParseCanSizes(fileContents);
            var displayAsInDecimal = ParseDisplayFormat(fileContents);

            var resinUnit = ParseResinUnit(fileContents, filename);
            var delimiters = ParseDelimeters(fileContents, displayAsInDecimal);
            Log.InfoFormat("MajorValue={0}, MinorValue={1}, SubMinorValue={2}", delimiters.MajorValue, delimiters.MinorValue,
                delimiters.SubMinorValue);
            // This changes delimiters in place, after the log line above has recorded the raw
            // values.
            ConvertMajorValueToFlOz(resinUnit, delimiters);

            var colorants = ParseColorants(fileContents);
            var sortedBaseColorants = ParseSortedResinIDs(fileContents);

            var fullCombinatorial = ParseFullCombinatorial(fileContents, filename);

            var prefillAmountsForCanSizesPerBase = ParsePrefillAmountsForCanSizesPerBase(fileContents, colorants, canSizes.EnabledCanSizes, resinUnit);

            return new IFSFile(productName, canSizes, delimiters, colorants, displayAsInDecimal, filename,
                sortedBaseColorants, resinUnit, prefillAmountsForCanSizesPerBase, fullCombinatorial);
        }

        /// <summary>
        /// Only liter files change: MajorValue is multiplied by WombatConstants.LitersInOunce,
        /// which is a separate constant from this class's field, and written back with
        /// double.ToString(). For fluid ounces the original string is left untouched.
        /// </summary>
        private static void ConvertMajorValueToFlOz(EResinUnit resinUnit, FormulaDisplaySettings delimiters)
        {
            double majorValue = StringUtils.ToDouble(delimiters.MajorValue);
            if (resinUnit == EResinUnit.Liter)
            {
                majorValue *= WombatConstants.LitersInOunce;
                delimiters.MajorValue = majorValue.ToString();
            }
        }

        /// <summary>
        /// Uses the first line that contains "bFullCombinatorial" anywhere; only a trimmed value of
        /// "1" gives true. A file without such a line makes First throw InvalidOperationException.
        /// </summary>
        static bool ParseFullCombinatorial(IEnumerable<string> fileContents, string calSetName)
        {
            string[] combinatorialLineData = fileContents.First(line => line.Contains("bFullCombinatorial")).Trim().Split('=');
            bool fullCombinatorial = combinatorialLineData[1].Trim() == "1";
            Log.Info(Path.GetFileName(calSetName) + ": bFullCombinatorial=" + fullCombinatorial);
            return fullCombinatorial;
        }

        /// <summary>
        /// The result is true for every value except 1, including text that does not parse, which
        /// TryParse turns into 0. ParseLines passes it both as the decimal-display flag and as
        /// isStandardFormat to ParseDelimeters.
        /// </summary>
        private static bool ParseDisplayFormat(IEnumerable<string> fileContents)
        {
            Log.Info("Getting string Display Format.");
            string shotDivider = fileContents.First(line => line.Contains("nShotDisplayType")).Trim().Split('=')[1].Trim();

            int i;
            int.TryParse(shotDivider, out i);
            return i != 1;
        }

        private static string ParseProductName(IEnumerable<string> fileContents)
        {
            Log.Info("Getting IFS product name.");
            string[] pnLineData = fileContents.First(line => line.Contains("szProductName")).Trim().Split('=');
            return pnLineData[1].Trim();
        }

        /// <summary>
        /// A line with no '=' and a value that is not an integer (including an empty one, as in
        /// "ResinUnits=") both fall back to fluid ounces, but an integer naming any unit other than
        /// fluid ounces or liters throws. A missing line makes First throw.
        /// </summary>
        private static EResinUnit ParseResinUnit(IEnumerable<string> fileContents, string calSetName)
        {
            Log.Info("Getting Resin Unit.");
            const EResinUnit defaultResinUnit = EResinUnit.FlOz;
            string[] resinUnitLineData = fileContents.First(line => line.Contains("ResinUnits")).Trim().Split('=');
            if (resinUnitLineData.Length < 2)
            {
                Log.Warn(string.Format("IFS file [{0}] does not contain ResinUnit value.  Defaulting to Fluid Ounces", calSetName));
                return defaultResinUnit;
            }

            int unit;
            if (!int.TryParse(resinUnitLineData[1], out unit))
            {
                Log.Warn(string.Format("Failed to parse ResinUnit value within IFS file [{0}].  Defaulting to Fluid Ounces", calSetName));
                return defaultResinUnit;
            }

            var resinUnit = (EResinUnit)unit;
            if (resinUnit != EResinUnit.FlOz && resinUnit != EResinUnit.Liter)
            {
                string msg = string.Format("The resin unit of {0} in file [{1}] is not supported.  iMatch resin data must be in units of Fluid Ounces or Liters", resinUnit, calSetName);
                Log.Error(msg);
                throw new Exception(msg);
            }
            return resinUnit;
        }

        /// <summary>
        /// Can lines are those starting with "CAN". Lines holding "Enabled" or a comma are removed,
        /// as are lines whose fourth character is 'S', which leaves nickname lines such as
        /// "CAN1=Quart". The trimmed key of the first nickname whose value equals canSizeName
        /// exactly is returned, here "CAN1".
        /// </summary>
        static string FindLabelForCanSize(string[] fileContents, string canSizeName)
        {
            var enabled = fileContents.Where(line => line.StartsWith("CAN") && line.Contains("Enabled")).ToList();
            var sizes = fileContents.Where(line => line.StartsWith("CAN") && line.Contains(","));
            var nicknames = fileContents.Where(line => line.StartsWith("CAN") && line[3] != 'S');
            var nicknamesWithOutGallons = nicknames.Except(enabled).Except(sizes);

            foreach (var name in nicknamesWithOutGallons)
            {
                var nameData = name.Split('=');
                if (nameData[1].Trim().Equals(canSizeName))
                {
                    var labelEnding = nameData[0].Trim();
                    return labelEnding;
                }
            }
            throw new InvalidDataException("Can Size was not found in the IFS file");
        }

        /// <summary>
        /// Each nickname is paired with an Enabled line through the digits in its key. It is
        /// disabled only when that line's value is "0"; without a matching Enabled line it counts
        /// as enabled. For example CAN2=Gallon with CAN2Enabled=0 puts "Gallon" in the disabled
        /// list. Except returns distinct lines, so identical nickname lines are kept only once.
        /// </summary>
        static EnabledDisabledCanSizes ParseCanSizes(string[] fileContents)
        {
            Log.Info("Getting IFS can sizes.");
            var enabledCanSizes = new List<string>();
            var disabledCanSizes = new List<string>();

            var enabled = fileContents.Where(line => line.StartsWith("CAN") && line.Contains("Enabled")).ToList();
            var sizes = fileContents.Where(line => line.StartsWith("CAN") && line.Contains(","));

            var nicknames = fileContents.Where(line => line.StartsWith("CAN") && line[3] != 'S');
            var nicknamesWithOutGallons = nicknames.Except(enabled).Except(sizes);

            foreach (var name in nicknamesWithOutGallons)
            {
                string canNum = ExtractNumber(name);
                // Any() and First() both need an exact digit match, so "1" does not pair with
                // CAN12Enabled.
                if (enabled.Any(line => canNum == ExtractNumber(line)))
                {
                    string isEnabled = enabled.First(line => canNum == ExtractNumber(line)).Split('=')[1].Trim();
                    if (isEnabled == "0")
                    {
                        string cansize = name.Split('=')[1].Trim();
                        disabledCanSizes.Add(cansize);
                        continue;
                    }
                }

                string cansize2 = name.Split('=')[1].Trim();
                enabledCanSizes.Add(cansize2);
            }
            // Only enabled names are checked; a blank or repeated disabled name passes.
            ValidateCanSizeData(enabledCanSizes);

            return new EnabledDisabledCanSizes(enabledCanSizes, disabledCanSizes);
        }

        /// <summary>
        /// A nickname line with no value, such as "CAN3=", gives a blank name and throws, as do two
        /// different keys that carry the same name.
        /// </summary>
        private static void ValidateCanSizeData(List<string> enabledCanSizes)
        {
            if (enabledCanSizes.Contains(""))
            {
                throw new ApplicationException("Can size names in input file can not be blank.");
            }

            if (enabledCanSizes.ContainsDuplicates())
            {
                throw new ApplicationException("Can size names in input file can not contain duplicates.");
            }

        }

        /// <summary>
        /// Collects only the digits of the key part, so "CAN12Enabled=1" gives "12" and digits in
        /// the value are ignored; a key with no digits gives an empty string.
        /// </summary>
        static string ExtractNumber(string canSizeLine)
        {
            string canNum = "";
            canSizeLine.Split('=')[0].ToList().ForEach(ch => { if (char.IsDigit(ch)) { canNum += ch; } });
            return canNum;
        }

        /// <summary>
        /// Entries that do not parse as integers are dropped, while the others keep their file
        /// order; a file without a SortedResinIDs line makes First throw.
        /// </summary>
        public static IList<int> ParseSortedResinIDs(string[] fileContents)
        {
            string[] sortedBaseNumStr = GetValueForIFSLine(fileContents, "SortedResinIDs").Split(',');
            var sortedBaseNumbers = new List<int>();

            foreach (string s in sortedBaseNumStr)
            {
                int number;
                if (int.TryParse(s, out number))
                {
                    sortedBaseNumbers.Add(number);
                }
            }
            return sortedBaseNumbers;
        }

        /// <summary>
        /// The standard format uses "/" for both separators; otherwise the major suffix is "Y " and
        /// the sub-minor prefix is "-". The values come from the OUNCE, SHOT and FRACTION lines and
        /// the titles from the matching Name lines.
        /// </summary>
        private static FormulaDisplaySettings ParseDelimeters(string[] fileContents, bool isStandardFormat)
        {
            Log.Info("Getting IFS delimiters.");
            string majorSuffix = isStandardFormat ? "/" : "Y ";
            string subMinorSuffix = isStandardFormat ? "/" : "-";
            return new FormulaDisplaySettings()
            {
                MajorTitle = GetValueForIFSLine(fileContents, "OunceName"),
                MajorValue = GetValueForIFSLine(fileContents, "OUNCE"),
                MinorTitle = GetValueForIFSLine(fileContents, "ShotName"),
                MinorValue = GetValueForIFSLine(fileContents, "SHOT"),
                MajorSuffix = majorSuffix,
                SubMinorPrefix = subMinorSuffix,
                SubMinorTitle = GetValueForIFSLine(fileContents, "FractionName"),
                SubMinorValue = GetValueForIFSLine(fileContents, "FRACTION")
            };
        }

        /// <summary>
        /// Matches the first line that contains the setting anywhere, using case-sensitive ordinal
        /// comparison, so line order matters. The value is the text between the first and second
        /// '=', trimmed. A missing line makes First throw InvalidOperationException.
        /// </summary>
        private static string GetValueForIFSLine(IEnumerable<string> fileContents, string setting)
        {
            string lineData = fileContents.First(line => line.Contains(setting)).Split('=')[1].Trim();
            return lineData;
        }

        /// <summary>
        /// Builds a table only for base colorants, keyed by IdNumber and then by enabled can size
        /// name, with liter amounts converted to fluid ounces. Two bases with the same IdNumber
        /// make Dictionary.Add throw ArgumentException.
        /// </summary>
        private static Dictionary<int, Dictionary<string, double>> ParsePrefillAmountsForCanSizesPerBase(string[] fileContents, IEnumerable<IFSColorant> knownColorants,
            IEnumerable<string> knownCanSizes, EResinUnit resinUnit)
        {
            Log.Info("Getting Prefill amounts.");
            var prefillsForCanSizesPerBase = new Dictionary<int, Dictionary<string, double>>();
            foreach (IFSColorant colorant in knownColorants)
            {
                if (colorant.IsBase)
                {
                    Log.Info(string.Format("Getting Prefill amounts for Colorant {0}", colorant.DisplayName));
                    var prefillsForCanSizes = new Dictionary<string, double>();
                    foreach (string canSize in knownCanSizes)
                    {
                        double prefillAmount = GetPrefillAmountFor(fileContents, colorant, canSize);
                        if (resinUnit == EResinUnit.Liter)
                        {
                            prefillAmount /= LitersInOunce;
                        }
                        prefillsForCanSizes.Add(canSize, prefillAmount);
                    }
                    prefillsForCanSizesPerBase.Add(colorant.IdNumber, prefillsForCanSizes);
                }
            }
            return prefillsForCanSizesPerBase;
        }

        /// <summary>
        /// Once the first [Colorant] header is seen, isAColorant stays true for the rest of the
        /// file. An ID that does not match clears the IDNumber flag, and an IDNumber that does not
        /// match clears the ID flag, so both must match within one block before a can size line
        /// counts. The second comma field is returned: ID=White, IDNumber=3, then CAN1=1.1,0.5
        /// gives 0.5.
        /// </summary>
        static double GetPrefillAmountFor(string[] fileContents, IFSColorant colorant, string canSize)
        {
            string canSizeLabel = FindLabelForCanSize(fileContents, canSize);

            bool isAColorant = false;
            bool hasFoundId = false;
            bool hasFoundIdNumber = false;

            foreach (string line in fileContents)
            {
                if (!isAColorant && !line.Contains('='))
                {
                    isAColorant = (line == "[Colorant]");
                    continue;
                }

                if (!isAColorant)
                {
                    continue;
                }
                string[] lineData = line.Trim().Split('=');

                if (!hasFoundId && (lineData[0] == "ID"))
                {
                    if (lineData[1].Trim() == colorant.Name)
                    {
                        hasFoundId = true;
                    }
                    else
                    {
                        hasFoundIdNumber = false;
                    }
                }

                if (!hasFoundIdNumber && (lineData[0] == "IDNumber"))
                {
                    int idNumber = Convert.ToInt32(lineData[1].Trim());
                    if (idNumber == colorant.IdNumber)
                    {
                        hasFoundIdNumber = true;
                    }
                    else
                    {
                        hasFoundId = false;
                    }
                }

                if ((hasFoundId && hasFoundIdNumber) && (lineData[0] == canSizeLabel))
                {
                    string[] canSizeData = lineData[1].Split(',');
                    return StringUtils.ToDouble(canSizeData[1].Trim());
                }
            }
            // Reaching the end of the file means no block matched both the name and the number
            // together with the can size label.
            string e = string.Format("Could not find Prefill amount for Colorant ID[{0}] IDNumber[{1}] and CanSize[{2}]", colorant.Name, colorant.IdNumber, canSize);
            Log.Error(e);
            throw new ApplicationException(e);
        }

        /// <summary>
        /// Walks the lines as a state machine. A colorant is emitted at each [Colorant] header, for
        /// the block before it, and once more at the last line, but only when a UniqueID has been
        /// seen. After an emit only isBase is reset, so the other values carry over until they are
        /// overwritten.
        /// </summary>
        private static IList<IFSColorant> ParseColorants(string[] fileContents)
        {
            Log.Info("Getting IFS colorants.");
            var colorants = new List<IFSColorant>();

            string uniqueId = string.Empty;
            string id = string.Empty;
            string info = string.Empty;
            bool isAColorant = false;
            bool lastEntryWasColorant = false;
            bool isBase = false;
            int idNumber = -1;

            for (int i = 0; i < fileContents.Length; i++)
            {
                if (fileContents[i] == "[Colorant]" || (i == fileContents.Length - 1))
                {
                    if (uniqueId != string.Empty)
                    {
                        colorants.Add(new IFSColorant(info, id, uniqueId, isBase, idNumber));
                        isBase = false;
                    }
                }

                if (!fileContents[i].Contains('=') && !StringUtils.IsEmpty(fileContents[i]))
                {
                    if (fileContents[i] == "[Colorant]")
                    {
                        isAColorant = true;
                    }
                    else
                    {
                        // lastEntryWasColorant records whether the section that just ended was a
                        // colorant block, so CAN keys in the section that follows mark that
                        // colorant as a base.
                        lastEntryWasColorant = isAColorant;
                        isAColorant = false;
                    }
                }

                string[] lineData = fileContents[i].Trim().Split('=');
                if (lineData[0] == "ID")
                {
                    if (isAColorant)
                    {
                        id = lineData[1].Trim();
                        info = lineData[1].Trim();
                    }
                }

                if (lineData[0] == "IDNumber")
                {
                    if (isAColorant)
                    {
                        string idNumberString = lineData[1].Trim();
                        int tempId;
                        if (int.TryParse(idNumberString, out tempId))
                        {
                            idNumber = tempId;
                        }
                    }
                }

                if (lineData[0] == "Info")
                {
                    if (isAColorant)
                    {
                        // A non-empty Info value replaces the ID text that was stored in info; an
                        // empty one leaves it as it was.
                        if (lineData[1].Trim() != string.Empty) info = lineData[1].Trim();
                    }
                }

                if (lineData[0] == "UniqueID")
                {
                    // UniqueID is read in any section, not only colorant blocks, and is stored in
                    // upper case.
                    uniqueId = lineData[1].Trim().ToUpper();
                }

                // Because the emit happens at the next [Colorant] header, a base flag set here
                // still applies to the colorant whose block came before this section.
                if (lineData[0].StartsWith("CAN"))
                {
                    if (lastEntryWasColorant)
                    {
                        isBase = true;
                    }
                }
            }
            return colorants;
        }
    }
}
