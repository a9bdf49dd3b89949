using ColorLibWrapper.ColorSpace;

namespace ColorLibWrapper.ColorMath16
{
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
