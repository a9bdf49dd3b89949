/*
 * Holds a lightness, chroma and hue-angle triple fixed at construction and read back through three
 * getters. The fields are readonly, so an instance never changes.
 */
namespace ColorLibWrapper.ColorSpace
{
    public class ACW
    {
        private readonly double _chroma;
        private readonly double _hueAngleDegrees;
        private readonly double _lightness;

        /// <summary>
        /// Argument order is lightness, chroma, hue, the order in which LchToACWConverter passes L,
        /// C and the computed hue.
        /// </summary>
        public ACW(double lightness, double chroma, double hueAngleDegrees)
        {
            _lightness = lightness;
            _chroma = chroma;
            _hueAngleDegrees = hueAngleDegrees;
        }

        public double GetLightness()
        {
            return _lightness;
        }

        public double GetChroma()
        {
            return _chroma;
        }

        public double GetHueAngleDegrees()
        {
            return _hueAngleDegrees;
        }
    }
}
