/*
 * Interface for turning an ACW colour value into CIE LCh.
 */
using ColorLibWrapper.ColorSpace;

namespace ColorLibWrapper.ColorConverters
{
    public interface IACWToLChConverter
    {
        LCh Convert(ACW acw);
    }
}
