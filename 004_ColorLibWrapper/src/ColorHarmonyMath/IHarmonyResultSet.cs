using ColorLibWrapper.ColorSpace;
using System.Collections.Generic;

namespace ColorLibWrapper.ColorHarmonyMath
{
    /// <summary>
    /// Each getter returns one harmony family built around the colour passed to Harmonize.
    /// </summary>
    public interface IHarmonyResultSet
    {
        IEnumerable<LCh> GetComplementary();

        IEnumerable<LCh> GetAchromatic();

        IEnumerable<LCh> GetMonochromatic();

        /// <summary>
        /// Plus and minus pairs give the two directions of the same hue offset.
        /// </summary>
        IEnumerable<LCh> GetNearNeighborPlus30();

        IEnumerable<LCh> GetNearNeighborMinus30();

        IEnumerable<LCh> GetFarNeighborPlus150();

        IEnumerable<LCh> GetFarNeighborMinus150();

        IEnumerable<LCh> GetHueMonochromatic();

        IEnumerable<LCh> GetTriadicPlus();

        IEnumerable<LCh> GetTriadicMinus();
    }

    /// <summary>
    /// Produces every harmony family for a single LCh input colour. Harmonize is declared in
    /// IColorHarmony.cs, the other part of this interface.
    /// </summary>
    public partial interface IColorHarmony
    {
    }
}
