/*
 * Describes one parsed IFS file tied to a colorant file: its file name, formula delimiters,
 * enabled and disabled can sizes, product name, colorants looked up by ID, resin IDs and unit, and
 * fluid-ounce prefill amounts per resin and can size.
 */
namespace WombatLegacy.iMatch
{
    using System.Collections.Generic;
    using SoldaTix;
    using SoldaTix.Paint;

    /// <summary>
    /// Represents an IFS File on disk, for a specific colorant file
    /// </summary>
    public interface IIFSFile
    {
        string IfsFilename { get; }
        FormulaDisplaySettings GetDelimiters();
        IList<string> GetEnabledCanSizes();
        IList<string> GetDisabledCanSizes();
        string GetProductName();
        bool HasColorantForID(string id);
        IList<IFSColorant> GetColorants();
        IFSColorant GetColorantForID(string id);
        bool UseStandardDisplayFormat();
        IList<int> GetSortedResinIDs();
        EResinUnit ResinUnit { get; }
        bool FullCombinatorial { get; }
        double GetPrefillAmountFlOz(int resinID, string canSizeName);
    }
}
