/*
 * Declares the one harmonization entry point, implemented by ColorHarmony.
 */
using ColorLibWrapper.ColorConverters;
using ColorLibWrapper.ColorSpace;

namespace ColorLibWrapper.ColorHarmonyMath
{
    public partial interface IColorHarmony
    {
        IHarmonyResultSet Harmonize(LCh lch);
    }
}
