/*
 * Reads a name.dat file from a given directory into unit properties for up to four measurement
 * levels, each with a title, a unit count, a prefix and a suffix. The public constructor checks
 * the directory. LoadFromDatFile then reads the first three lines as part number, version and
 * name, and the fourth line decides whether the short or the long parser handles the rest. Unit
 * values pass through GetUnit except the long format's major unit. DatabaseType and the
 * Is...Defined flags are recomputed from the loaded values on each read, and equality and hashing
 * cover the directory plus every loaded value.
 */
using System.IO;
using System.Linq;
using System.Text;
using SoldaTix;
using SoldaTix.Utility;

namespace WombatLegacy.Dao {
    public class NameDat : IDelimiters {
        private string _directoryToLoadFrom;

        /// <summary>
        /// A null path throws ArgumentNullException and a path that is not an existing directory
        /// throws ArgumentException, both before anything is stored, so construction either loads
        /// the file or throws.
        /// </summary>
        public NameDat(string directoryToLoadFrom) {
            if (directoryToLoadFrom == null)
                throw new System.ArgumentNullException("directoryToLoadFrom");

            if (!Directory.Exists(directoryToLoadFrom))
                throw new System.ArgumentException(string.Format(Properties.Strings.NameDatLoadingError,
                    directoryToLoadFrom));

            _directoryToLoadFrom = directoryToLoadFrom;

            LoadFromDatFile();
        }

        /// <summary>
        /// Leaves every property at its default, null strings and zero units, and reads no file.
        /// </summary>
        protected NameDat() {
        }

        public SoldaTix.EDatabaseType DatabaseType {
            // The substrings are tested in a fixed order and the first hit wins, so a part number
            // containing both 705 and 703 yields UniversalWaterBased; no match gives NA.
            get {
                if (PartNumber.Contains("705"))
                    return SoldaTix.EDatabaseType.UniversalWaterBased;
                if (PartNumber.Contains("706"))
                    return SoldaTix.EDatabaseType.UniversalOilBased;
                else if (PartNumber.Contains("703"))
                    return SoldaTix.EDatabaseType.ColorantDesigner;
                else
                    return SoldaTix.EDatabaseType.NA;
            }
        }

        public string PartNumber { get; private set; }
        public string Version { get; private set; }
        public string Name { get; private set; }
        public string MajorTitle { get; private set; }
        public float MajorUnit { get; private set; }
        public string MajorPrefix { get; private set; }
        public string MajorSuffix { get; private set; }
        public string MinorTitle { get; private set; }
        public float MinorUnit { get; private set; }
        public string MinorPrefix { get; private set; }
        public string MinorSuffix { get; private set; }
        public string SubMinorTitle { get; private set; }
        public float SubMinorUnit { get; private set; }
        public string SubMinorPrefix { get; private set; }
        public string SubMinorSuffix { get; private set; }
        public string SubSubMinorTitle { get; private set; }
        public float SubSubMinorUnit { get; private set; }
        public string SubSubMinorPrefix { get; private set; }
        public string SubSubMinorSuffix { get; private set; }
        public string TerminationString { get; private set; }

        /// <summary>
        /// The setter only replaces the stored path and does not reload the file; since Equals and
        /// GetHashCode include this path, changing it on an instance held in a hashed collection
        /// changes its hash.
        /// </summary>
        public string NameDatDirectory {
            get { return _directoryToLoadFrom; }
            set { _directoryToLoadFrom = value; }
        }

        /// <summary>
        /// A level counts as defined only when its unit is nonzero, and GetUnit returns 0 for none,
        /// empty or unparsable text, so all of those read as undefined.
        /// </summary>
        public bool IsMajorDefined {
            get { return MajorUnit != 0; }
        }

        public bool IsMinorDefined {
            get { return MinorUnit != 0; }
        }

        public bool IsSubMinorDefined {
            get { return SubMinorUnit != 0; }
        }

        public bool IsSubSubMinorDefined {
            get { return SubSubMinorUnit != 0; }
        }

        private void LoadFromDatFile() {
            // NameDatBuilder and the 703 loader name the file NAME.DAT; the two spellings are one
            // file on Windows only.
            var filePath = Path.Combine(_directoryToLoadFrom, "NAME.DAT");
            if (!File.Exists(filePath))
                filePath = Path.Combine(_directoryToLoadFrom, "name.dat");

            if (!File.Exists(filePath))
                throw new FileNotFoundException(Properties.Strings.NameDat_NameDat__does_not_exist);

            // A file with fewer than three lines throws IndexOutOfRangeException on the fixed
            // reads below.
            var lines = File.ReadAllLines(filePath, Encoding.Default);

            PartNumber = lines[0];
            Version = lines[1];
            Name = lines[2];

            // With exactly three lines no parser runs, so every Is...Defined flag is false; a
            // fourth line beginning with the literal text shot size, case-sensitively, selects the
            // short format.
            if (lines.Length > 3) {
                if (lines[3].StartsWith("shot size")) {
                    LoadShortNameDatFormat(lines);
                } else {
                    LoadLongNameDatFormat(lines);
                }
            }
        }

        /// <summary>
        /// Uses fixed ounce and shot titles and takes two values from the file: the number after
        /// '=' on the fourth line becomes MinorUnit, e.g. shot size=32 gives 32, and exactly 1
        /// after '=' on the fifth line turns on a sub-minor level with unit 2. Both lines must
        /// exist and contain '=', or the index reads throw.
        /// </summary>
        private void LoadShortNameDatFormat(System.Collections.Generic.IList<string> lines) {
            MajorTitle = "Ounces";
            MajorUnit = 1;
            MajorPrefix = "";
            MajorSuffix = "Y";
            MinorTitle = "Shots";
            var minorSplit = lines[3].Split('=');
            MinorUnit = GetUnit(minorSplit[1]);
            MinorPrefix = "";
            MinorSuffix = "";
            var halfShotSplit = lines[4].Split('=');
            if (halfShotSplit[1].Equals("1")) {
                SubMinorTitle = "Half Shots";
                SubMinorUnit = 2;
                SubMinorPrefix = ".";
                SubMinorSuffix = @"<*5>";
            } else {
                // Any other value, including 0 or a 1 followed by spaces, clears the sub-minor
                // level.
                SubMinorTitle = "";
                SubMinorUnit = 0;
                SubMinorPrefix = "";
                SubMinorSuffix = "";
            }
            SubSubMinorTitle = "";
            SubSubMinorUnit = 0;
            SubSubMinorPrefix = "";
            SubSubMinorSuffix = @"";
            TerminationString = "";
        }

        /// <summary>
        /// Each recognised key overwrites its property, so a repeated key keeps the value from its
        /// last line; keys never seen leave their property at its default.
        /// </summary>
        private void LoadLongNameDatFormat(System.Collections.Generic.IList<string> lines) {
            //add all the lines passed in to the object, note that we start at line 3, since the base part number,
            //version and description can not be overridden
            for (var i = 3; i < lines.Count; i++) {
                var lineFromDatFile = lines[i];

                //A line from the name.dat file will look like this 'major title=ounces' where
                //'major title' is the key and 'ounces' is the value, so we split it
                var lineTokenized = lineFromDatFile.Split('=');

                //if we received a key and a value, we assign it to the matching property,
                //lines without exactly one '=' are skipped
                var key = lineTokenized[0].ToLower();
                // The key is not trimmed, so 'major title = Ounces' gives the key 'major title ',
                // which matches nothing and reaches the NotImplementedException; values also keep
                // their spaces.
                if (lineTokenized.Length == 2) {
                    if (key.EqualsIgnoreCase("major title")) {
                        MajorTitle = lineTokenized[1];
                    } else if (key.EqualsIgnoreCase("major unit")) {
                        // Major unit is the one value parsed as a float, so major unit=0.5 keeps
                        // 0.5, whereas minor unit=0.5 goes through GetUnit and becomes 0.
                        MajorUnit = lineTokenized[1].ToFloatEnglish();
                    } else if (key.EqualsIgnoreCase("major prefix")) {
                        MajorPrefix = lineTokenized[1];
                    } else if (key.EqualsIgnoreCase("major suffix")) {
                        MajorSuffix = lineTokenized[1];
                    } else if (key.EqualsIgnoreCase("minor title")) {
                        MinorTitle = lineTokenized[1];
                    } else if (key.EqualsIgnoreCase("minor unit")) {
                        MinorUnit = GetUnit(lineTokenized[1]);
                    } else if (key.EqualsIgnoreCase("minor prefix")) {
                        MinorPrefix = lineTokenized[1];
                    } else if (key.EqualsIgnoreCase("minor suffix")) {
                        MinorSuffix = lineTokenized[1];
                    } else if (key.EqualsIgnoreCase("sub-minor title")) {
                        SubMinorTitle = lineTokenized[1];
                    } else if (key.EqualsIgnoreCase("sub-minor unit")) {
                        SubMinorUnit = GetUnit(lineTokenized[1]);
                    } else if (key.EqualsIgnoreCase("sub-minor prefix")) {
                        SubMinorPrefix = lineTokenized[1];
                    } else if (key.EqualsIgnoreCase("sub-minor suffix")) {
                        SubMinorSuffix = lineTokenized[1];
                    } else if (key.EqualsIgnoreCase("sub-sub-minor title")) {
                        SubSubMinorTitle = lineTokenized[1];
                    } else if (key.EqualsIgnoreCase("sub-sub-minor unit")) {
                        SubSubMinorUnit = GetUnit(lineTokenized[1]);
                    } else if (key.EqualsIgnoreCase("sub-sub-minor prefix")) {
                        SubSubMinorPrefix = lineTokenized[1];
                    } else if (key.EqualsIgnoreCase("sub-sub-minor suffix")) {
                        SubSubMinorSuffix = lineTokenized[1];
                    } else if (key.EqualsIgnoreCase("termination string")) {
                        TerminationString = lineTokenized[1];
                    } else {
                        // One unknown two-part key stops the whole load and propagates out of the
                        // constructor, so no instance is created.
                        throw new System.NotImplementedException(string.Format("Don't know how to handle {0} from this name.dat file", lineTokenized[0]));
                    }
                }
            }
        }

        /// <summary>
        /// Returns 0 for null, empty or none in any letter case; otherwise int.TryParse decides,
        /// and a failed parse writes 0, so 2.5 or abc become 0 while 12 stays 12.
        /// </summary>
        private static int GetUnit(string unit) {
            if (string.IsNullOrEmpty(unit) || unit.ToLower().Equals("none"))
                return 0;

            int result;
            int.TryParse(unit, out result);
            return result;
        }

        /// <summary>
        /// Compares the directory and every loaded value field by field, the float units through
        /// float.Equals; the object overload and both operators end up here.
        /// </summary>
        public bool Equals(NameDat other) {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return Equals(other._directoryToLoadFrom, _directoryToLoadFrom) && Equals(other.PartNumber, PartNumber) && Equals(other.Version, Version) && Equals(other.Name, Name) && Equals(other.MajorTitle, MajorTitle) && other.MajorUnit.Equals(MajorUnit) && Equals(other.MajorPrefix, MajorPrefix) && Equals(other.MajorSuffix, MajorSuffix) && Equals(other.MinorTitle, MinorTitle) && other.MinorUnit.Equals(MinorUnit) && Equals(other.MinorPrefix, MinorPrefix) && Equals(other.MinorSuffix, MinorSuffix) && Equals(other.SubMinorTitle, SubMinorTitle) && other.SubMinorUnit.Equals(SubMinorUnit) && Equals(other.SubMinorPrefix, SubMinorPrefix) && Equals(other.SubMinorSuffix, SubMinorSuffix) && Equals(other.SubSubMinorTitle, SubSubMinorTitle) && other.SubSubMinorUnit.Equals(SubSubMinorUnit) && Equals(other.SubSubMinorPrefix, SubSubMinorPrefix) && Equals(other.SubSubMinorSuffix, SubSubMinorSuffix) && Equals(other.TerminationString, TerminationString);
        }

        public override bool Equals(object obj) {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // An exact type check, so a derived-type instance never equals a NameDat.
            if (obj.GetType() != typeof (NameDat)) return false;
            return Equals((NameDat) obj);
        }

        /// <summary>
        /// Delegates to static object.Equals, which settles null on either side before calling the
        /// virtual Equals, so two nulls compare equal without throwing.
        /// </summary>
        public static bool operator ==(NameDat left, NameDat right) {
            return Equals(left, right);
        }

        public static bool operator !=(NameDat left, NameDat right) {
            return !Equals(left, right);
        }

        /// <summary>
        /// Folds the same fields Equals compares, multiplying by 397 and XOR-ing each field's hash
        /// with null as 0; unchecked lets the products wrap on overflow.
        /// </summary>
        public override int GetHashCode() {
            unchecked {
                int result = _directoryToLoadFrom != null ? _directoryToLoadFrom.GetHashCode() : 0;
                result = (result*397) ^ (PartNumber != null ? PartNumber.GetHashCode() : 0);
                result = (result*397) ^ (Version != null ? Version.GetHashCode() : 0);
                result = (result*397) ^ (Name != null ? Name.GetHashCode() : 0);
                result = (result*397) ^ (MajorTitle != null ? MajorTitle.GetHashCode() : 0);
                result = (result*397) ^ MajorUnit.GetHashCode();
                result = (result*397) ^ (MajorPrefix != null ? MajorPrefix.GetHashCode() : 0);
                result = (result*397) ^ (MajorSuffix != null ? MajorSuffix.GetHashCode() : 0);
                result = (result*397) ^ (MinorTitle != null ? MinorTitle.GetHashCode() : 0);
                result = (result*397) ^ MinorUnit.GetHashCode();
                result = (result*397) ^ (MinorPrefix != null ? MinorPrefix.GetHashCode() : 0);
                result = (result*397) ^ (MinorSuffix != null ? MinorSuffix.GetHashCode() : 0);
                result = (result*397) ^ (SubMinorTitle != null ? SubMinorTitle.GetHashCode() : 0);
                result = (result*397) ^ SubMinorUnit.GetHashCode();
                result = (result*397) ^ (SubMinorPrefix != null ? SubMinorPrefix.GetHashCode() : 0);
                result = (result*397) ^ (SubMinorSuffix != null ? SubMinorSuffix.GetHashCode() : 0);
                result = (result*397) ^ (SubSubMinorTitle != null ? SubSubMinorTitle.GetHashCode() : 0);
                result = (result*397) ^ SubSubMinorUnit.GetHashCode();
                result = (result*397) ^ (SubSubMinorPrefix != null ? SubSubMinorPrefix.GetHashCode() : 0);
                result = (result*397) ^ (SubSubMinorSuffix != null ? SubSubMinorSuffix.GetHashCode() : 0);
                result = (result*397) ^ (TerminationString != null ? TerminationString.GetHashCode() : 0);
                return result;
            }
        }

        public override string ToString() {
            return string.Format("PartNumber: {0}, Version: {1}, Name: {2}, MajorTitle: {3}, MajorUnit: {4}, MajorPrefix: {5}, MajorSuffix: {6}, MinorTitle: {7}, MinorUnit: {8}, MinorPrefix: {9}, MinorSuffix: {10}, SubMinorTitle: {11}, SubMinorUnit: {12}, SubMinorPrefix: {13}, SubMinorSuffix: {14}, SubSubMinorTitle: {15}, SubSubMinorUnit: {16}, SubSubMinorPrefix: {17}, SubSubMinorSuffix: {18}, TerminationString: {19}, DirectoryToLoadFrom: {20}", PartNumber, Version, Name, MajorTitle, MajorUnit, MajorPrefix, MajorSuffix, MinorTitle, MinorUnit, MinorPrefix, MinorSuffix, SubMinorTitle, SubMinorUnit, SubMinorPrefix, SubMinorSuffix, SubSubMinorTitle, SubSubMinorUnit, SubSubMinorPrefix, SubSubMinorSuffix, TerminationString, _directoryToLoadFrom);
        }
    }
}
