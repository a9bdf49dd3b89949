/*
 * Carries the results of a file conversion to the code that writes the database: unit sizes, can
 * names and sizes, converted formulas, colorants, barcode rows, messages and the IFSFiles map. The
 * class puts an empty collection in every list property in its constructor, so a reader can
 * enumerate them before anything is added. DelimiterSettings is left null and the numeric values
 * stay 0 until they are set.
 */
namespace SoldaTix
{
    using System;
    using System.Collections.Generic;
    using SoldaTix.BaseBarcode;
    using SoldaTix.CanSizes;

    /// <summary>
    /// Everything a paint-line or formula file converter hands to the database writer.
    /// </summary>
    public interface IMatchriteDatabaseConverterData
    {
        float MinorUnit { get; }
        float SubMinorUnit { get; }
        float SubSubMinorUnit { get; }
        IList<CanNameVolume> CanNameVolumeList { get; }
        IList<MatchriteDatabaseConverterDataItem> MatchriteDatabaseColors { get; }
        List<string> ColorantList { get; }
        IEnumerable<BaseBarcodeCsvData> BaseBarcodeCsvData { get; }
        IList<string> CustomMessages { get; }
        FormulaDisplaySettings DelimiterSettings { get; }
        List<ICanSize> CanSizesList { get; }
        int DefaultCanSize { get; }
        IEnumerable<ColorantValue> ColorantValueList { get; }
        Dictionary<string, string> IFSFiles { get; }
    }

    public class MatchriteDatabaseConverterData : IMatchriteDatabaseConverterData
    {
        public MatchriteDatabaseConverterData()
        {
            CanNameVolumeList = new List<CanNameVolume>();
            MatchriteDatabaseColors = new List<MatchriteDatabaseConverterDataItem>();
            ColorantList = new List<string>();
            BaseBarcodeCsvData = new List<BaseBarcodeCsvData>();
            CustomMessages = new List<string>();
            CanSizesList = new List<ICanSize>();
            CanSizeList = new List<string>();
            ColorantValueList = new List<ColorantValue>();
            IFSFiles = new Dictionary<string, string>();
        }

        public float MinorUnit { get; set; }
        public float SubMinorUnit { get; set; }
        public float SubSubMinorUnit { get; set; }
        public IList<CanNameVolume> CanNameVolumeList { get; set; }
        public IList<MatchriteDatabaseConverterDataItem> MatchriteDatabaseColors { get; set; }
        public List<string> ColorantList { get; set; }
        public IEnumerable<BaseBarcodeCsvData> BaseBarcodeCsvData { get; set; }
        public IList<string> CustomMessages { get; set; }
        public FormulaDisplaySettings DelimiterSettings { get; set; }
        public List<ICanSize> CanSizesList { get; set; }
        /// <summary>
        /// CanSizeList, FractionalDenominator and IsDelimitersSet belong only to the class, so code
        /// holding the interface cannot see them.
        /// </summary>
        public List<string> CanSizeList { get; set; }
        public int DefaultCanSize { get; set; }
        public IEnumerable<ColorantValue> ColorantValueList { get; set; }
        public Dictionary<string, string> IFSFiles { get; set; }
        /// <summary>
        /// Both stay 0 and false unless a converter sets them.
        /// </summary>
        public int FractionalDenominator { get; set; }
        public bool IsDelimitersSet { get; set; }
    }

    /// <summary>
    /// One formula of a converted file; bit n of CanSizeBitMask is set when the formula is valid
    /// for can n of the can list.
    /// </summary>
    public class MatchriteDatabaseConverterDataItem
    {
        public IFormulaColorItem FormulaColorItem { get; set; }
        /// <summary>
        /// Example: a mask of 5 (binary 101) marks the formula valid for cans 0 and 2 of the list.
        /// </summary>
        public int CanSizeBitMask { get; set; }
        public DateTime DateStored { get; set; }
    }

    /// <summary>
    /// A can name with its volume; lists of them sort by volume.
    /// </summary>
    public class CanNameVolume : IComparable<CanNameVolume>, IComparable
    {
        public CanNameVolume()
        {
        }

        /// <summary>
        /// Sets both values; the parameterless constructor leaves Name null and Volume 0.
        /// </summary>
        public CanNameVolume(string name, double volume)
        {
            Name = name;
            Volume = volume;
        }

        public string Name { get; set; }
        public double Volume { get; set; }

        public int CompareTo(CanNameVolume other)
        {
            // Orders by Volume alone, so two cans of equal volume compare as 0 whatever their
            // names; any instance ranks above null.
            return other == null ? 1 : Volume.CompareTo(other.Volume);
        }

        public int CompareTo(object obj)
        {
            // An object that is not a CanNameVolume becomes null through 'as', so it compares as
            // smaller (result 1) instead of throwing.
            return CompareTo(obj as CanNameVolume);
        }

        public override string ToString()
        {
            return String.Format("Name: {0}, Volume: {1}", Name, Volume);
        }
    }

    public class ColorantValue
    {
        public string ColorantId { get; set; }
        public string ARGB { get; set; }
    }
}
