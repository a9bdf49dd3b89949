/*
 * Holds up to four levels of unit configuration, from major down to sub-sub-minor, each with a
 * title, unit size, prefix and suffix. It also holds a termination string, part number, version
 * and NameDatDirectory. The constructor copies every value from DelimiterUnit objects, and a null
 * level leaves its strings null and its unit 0. The Is...Defined flags tell callers which levels
 * are in use, and the major level is tested differently from the three lower ones.
 */
using SoldaTix;

namespace WombatLegacy.Formulation
{
    public class Delimiters : IDelimiters
    {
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

        /// <summary>
        /// This is the only property with a public setter, so it can be changed after construction.
        /// </summary>
        public string NameDatDirectory { get; set; }

        public string PartNumber { get; private set; }
        public string Version { get; private set; }
        public string TerminationString { get; private set; }

        /// <summary>
        /// The major level counts as defined for any nonzero unit, including 0.5 or a negative
        /// value, while each lower level needs a unit above 1.
        /// </summary>
        public bool IsMajorDefined => !(MajorUnit == 0);
        /// <summary>
        /// For example, a MinorUnit of 1 gives false and 2 gives true. A minor level that was never
        /// supplied keeps 0 and also gives false.
        /// </summary>
        public bool IsMinorDefined => MinorUnit > 1;
        public bool IsSubMinorDefined => SubMinorUnit > 1;
        public bool IsSubSubMinorDefined => SubSubMinorUnit > 1;

        /// <summary>
        /// Each level's four fields are set only when its DelimiterUnit is non-null, so levels can
        /// be left out independently. For example, major and sub-minor can be set while minor stays
        /// empty.
        /// </summary>
        public Delimiters(DelimiterUnit majorUnit, DelimiterUnit minorUnit, DelimiterUnit subMinorUnit, DelimiterUnit subSubMinorUnit,
            string nameDatDirectory, string terminationString, string partNumber, string version)
        {
            TerminationString = terminationString;
            PartNumber = partNumber;
            Version = version;

            if(majorUnit != null)
            {
                MajorTitle = majorUnit.Title;
                MajorUnit = majorUnit.Unit;
                MajorPrefix = majorUnit.Prefix;
                MajorSuffix = majorUnit.Suffix;
            }

            if (minorUnit != null)
            {
                MinorTitle = minorUnit.Title;
                MinorUnit = minorUnit.Unit;
                MinorPrefix = minorUnit.Prefix;
                MinorSuffix = minorUnit.Suffix;
            }

            if (subMinorUnit != null)
            {
                SubMinorTitle = subMinorUnit.Title;
                SubMinorUnit = subMinorUnit.Unit;
                SubMinorPrefix = subMinorUnit.Prefix;
                SubMinorSuffix = subMinorUnit.Suffix;
            }

            if (subSubMinorUnit != null)
            {
                SubSubMinorTitle = subSubMinorUnit.Title;
                SubSubMinorUnit = subSubMinorUnit.Unit;
                SubSubMinorPrefix = subSubMinorUnit.Prefix;
                SubSubMinorSuffix = subSubMinorUnit.Suffix;
            }

            NameDatDirectory = nameDatDirectory;
        }

        /// <summary>
        /// The text covers all four levels and NameDatDirectory; TerminationString, PartNumber and
        /// Version do not appear in it.
        /// </summary>
        public override string ToString()
        {
            return string.Format("MajorTitle: {0}, MajorUnit: {1}, MajorPrefix: {2}, MajorSuffix: {3}, " +
                                 "MinorTitle: {4}, MinorUnit: {5}, MinorPrefix: {6}, MinorSuffix: {7}, " +
                                 "SubMinorTitle: {8}, SubMinorUnit: {9}, SubMinorPrefix: {10}, SubMinorSuffix: {11}, " +
                                 "SubSubMinorTitle: {12}, SubSubMinorUnit: {13}, SubSubMinorPrefix: {14}, SubSubMinorSuffix: {15}, " +
                                 "NameDatDirectory: {16}",
                MajorTitle, MajorUnit, MajorPrefix, MajorSuffix,
                MinorTitle, MinorUnit, MinorPrefix, MinorSuffix,
                SubMinorTitle, SubMinorUnit, SubMinorPrefix, SubMinorSuffix,
                SubSubMinorTitle, SubSubMinorUnit, SubSubMinorPrefix, SubSubMinorSuffix,
                NameDatDirectory);
        }
    }
}
