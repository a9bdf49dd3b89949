using ColorLibWrapper.ColorSpace;

namespace ColorLibWrapper.ColorMath16
{
    /// <summary>
    /// Each value indexes one weight block of ColorMath (all for the 10 degree observer):
    /// Daylight D65, Incandescent A, Flourescent F7, D50. D65_10deg names the Daylight block.
    /// </summary>
    public enum EColorMath16Illuminant
    {
        Daylight,
        Incandescent,
        Flourescent,
        D50,
        D65_10deg = Daylight
    }

    /// <summary>
    /// Computes XYZ from sixteen-sample reflectance spectra.
    /// </summary>
    public interface IColorMath
    {
        XYZ CalculateXYZfromRefls16(float[] refls, EColorMath16Illuminant illuminant);
        /// <summary>
        /// Double overload of the float version, taking the same sixteen-sample spectrum.
        /// </summary>
        XYZ CalculateXYZfromRefls16(double[] refls, EColorMath16Illuminant illuminant);
    }
}
