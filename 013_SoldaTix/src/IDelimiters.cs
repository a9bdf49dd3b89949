namespace SoldaTix
{
    /// <summary>
    /// How colorant amounts are split and written for one database. MajorUnit is the volume of one
    /// major unit in fluid ounces; each lower Unit is how many of that level make one unit of the
    /// level above, and a lower level is only in use when its Unit is above 1.
    /// </summary>
    public interface IDelimiters
    {
        string MajorTitle { get; }
        float MajorUnit { get; }
        string MajorPrefix { get; }
        string MajorSuffix { get; }

        string MinorTitle { get; }
        float MinorUnit { get; }
        string MinorPrefix { get; }
        string MinorSuffix { get; }

        string SubMinorTitle { get; }
        float SubMinorUnit { get; }
        string SubMinorPrefix { get; }
        string SubMinorSuffix { get; }

        string SubSubMinorTitle { get; }
        float SubSubMinorUnit { get; }
        string SubSubMinorPrefix { get; }
        string SubSubMinorSuffix { get; }

        string TerminationString { get; }
        string NameDatDirectory { get; }
        string PartNumber { get; }
        string Version { get; }
    }
}
