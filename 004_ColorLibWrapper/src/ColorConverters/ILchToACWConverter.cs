/*
 * Interface for turning a CIE LCh colour back into ACW.
 */
using ColorLibWrapper.ColorSpace;

namespace ColorLibWrapper.ColorConverters
{
    public interface ILchToACWConverter
    {
        ACW Convert(LCh lch);
    }
}
