/*
 * Checks the ColorLib conversions from reflectance curves through XYZ to CIELAB, LCh and sRGB, and
 * its colour-difference formulas, against flat curves and published reference values. Each test
 * calls the _colorLib field directly and depends on no other test. Flat builds constant curves, 31
 * values long by default, and AssertLab compares the three Lab components within one shared
 * tolerance.
 */
using System;
using System.Linq;
using ColorLibWrapper;
using ColorLibWrapper.ColorSpace;
using Xunit;

namespace Tests.ColorLibWrapper
{
    public class ColorLibTests
    {
        private readonly ColorLib _colorLib = new ColorLib();

        /// <summary>
        /// Every entry gets the same percentage; count defaults to 31, so Flat(50, 30) gives a
        /// curve one value short of the 31-value form.
        /// </summary>
        private static double[] Flat(double percent, int count = 31)
        {
            return Enumerable.Repeat(percent, count).ToArray();
        }

        /// <summary>
        /// Each component must lie in the closed range expected ± tolerance, because Assert.InRange
        /// includes both ends; a tolerance of 0 would demand an exact match.
        /// </summary>
        private static void AssertLab(double l, double a, double b, Lab lab, double tolerance)
        {
            Assert.InRange(lab.L, l - tolerance, l + tolerance);
            Assert.InRange(lab.A, a - tolerance, a + tolerance);
            Assert.InRange(lab.B, b - tolerance, b + tolerance);
        }

        [Fact]
        public void PerfectWhiteIsNeutralUnderEveryIlluminantObserver()
        {
            // Distinct drops enum members that share a value, so an alias is tested once; every
            // remaining pair must map a 100 % reflector to Y near 100 and to L* 100, a* 0, b* 0.
            foreach (EIllumObs illumObs in Enum.GetValues(typeof(EIllumObs)).Cast<EIllumObs>().Distinct())
            {
                var xyz = _colorLib.ReflToXYZ(Flat(100), illumObs);
                Assert.InRange(xyz.Y, 99.9, 100.1);
                // The 1e-9 tolerance means the Lab of white must be exact up to rounding, while Y
                // only has to land in the looser 0.1 band above.
                AssertLab(100, 0, 0, _colorLib.ReflToCIELab(Flat(100), illumObs), 1e-9);
            }
        }

        [Fact]
        public void ColouredSampleGivesThePublishedLab()
        {
            // ASTM E308 worked sample (16 values, 400-700 nm every 20 nm), D65 and the 2 degree
            // observer: published XYZ 10.8402, 9.6842, 6.2159, which is L*a*b* 37.270, 12.866,
            // 14.834 against the D65/2 white 95.047, 100, 108.883.
            var refls16 = new[]
            {
                6.41, 6.45, 5.62, 5.37, 5.59, 6.51, 7.05, 7.72, 8.70, 11.28, 13.60, 15.11, 16.88, 19.96, 23.97, 28.52
            };
            var lab = _colorLib.ReflToCIELab(refls16, EIllumObs.D65_2);
            // The delta E to the published Lab must stay under 0.15; if it does not, the message
            // carries the computed Lab.
            Assert.True(_colorLib.LabToDELab(lab, new Lab(37.270, 12.866, 14.834)) < 0.15, lab.ToString());

            // The 31-point form of the same curve gives the same colour.
            var refls31 = ReflectanceConversion.Interpolate16To32(refls16);
            // The interpolated curve must have 31 entries, the length of the 10 nm form.
            Assert.Equal(31, refls31.Length);
            // Exact equality rather than a tolerance: the 16-value and 31-value paths must give
            // the same Lab.
            Assert.Equal(lab, _colorLib.ReflToCIELab(refls31, EIllumObs.D65_2));
        }

        [Fact]
        public void XYZtoCIELabAndLChUseTheWhiteOfThePair()
        {
            // Calibration plaque of the virtual instrument: XYZ 81.9, 86.94, 92.15 is
            // L*a*b* 94.71, -1.02, 0.78 under D65/10.
            var xyz = new XYZ(81.9, 86.94, 92.15);
            // The 0.02 tolerance matches the two decimals of the expected values.
            AssertLab(94.71, -1.02, 0.78, _colorLib.XYZtoCIELab(xyz, EIllumObs.D65_10), 0.02);

            // From that Lab, C = sqrt(1.02² + 0.78²) = sqrt(1.6488) ≈ 1.284 and H = atan2(0.78,
            // -1.02) ≈ 142.6°, both inside the ranges below.
            var lch = _colorLib.XYZtoCIELCh(xyz, EIllumObs.D65_10);
            Assert.InRange(lch.C, 1.26, 1.30);
            Assert.InRange(lch.H, 141.0, 144.0);

            // The same XYZ is yellower under A, whose white has far less blue.
            Assert.True(_colorLib.XYZtoCIELab(xyz, EIllumObs.A_10).B < -30);
        }

        [Fact]
        public void XYZtoRGBGivesSRGB()
        {
            // The D65 white XYZ must map to 255, 255, 255, so inputs are on the 0-100 scale with
            // D65 as the white.
            Assert.Equal(Color(255, 255, 255), _colorLib.XYZtoRGB(new XYZ(95.047, 100, 108.883)));
            Assert.Equal(Color(255, 0, 0), _colorLib.XYZtoRGB(new XYZ(41.24, 21.26, 1.93)));
            Assert.Equal(Color(0, 0, 0), _colorLib.XYZtoRGB(new XYZ(0, 0, 0)));
            // Out of gamut: clipped, not wrapped.
            Assert.Equal(Color(0, 255, 0), _colorLib.XYZtoRGB(new XYZ(0, 100, 0)));
        }

        /// <summary>
        /// FromArgb(r, g, b) sets alpha to 255, so the comparisons also require every result to be
        /// opaque.
        /// </summary>
        private static System.Drawing.Color Color(int r, int g, int b)
        {
            return System.Drawing.Color.FromArgb(r, g, b);
        }

        [Fact]
        public void LabToDE2000MatchesPublishedPairs()
        {
            // Sharma, Wu and Dalal (2005) test data, kL = kC = kH = 1.
            Assert.Equal(2.0425, _colorLib.LabToDE2000(new Lab(50, 0, -82.7485), new Lab(50, 2.6772, -79.7751), 1, 1), 4);
            // The precision argument rounds both values to four decimals before comparing.
            Assert.Equal(2.3669, _colorLib.LabToDE2000(new Lab(50, -1, 2), new Lab(50, 0, 0), 1, 1), 4);
            Assert.Equal(27.1492, _colorLib.LabToDE2000(new Lab(73, 25, -18), new Lab(50, 2.5, 0), 1, 1), 4);
            Assert.Equal(1.2644, _colorLib.LabToDE2000(new Lab(60.4626, -34.1751, 39.4387), new Lab(60.2574, -34.0099, 36.2677), 1, 1), 4);

            // l weighs lightness and c chroma.
            var lightness = _colorLib.LabToDE2000(new Lab(60, 0, 0), new Lab(50, 0, 0), 1, 1);
            // With a = b = 0 in both colours only the lightness term is non-zero, so a kL of 2
            // must halve the difference, to nine decimals.
            Assert.Equal(lightness / 2, _colorLib.LabToDE2000(new Lab(60, 0, 0), new Lab(50, 0, 0), 2, 1), 9);
            var chroma = _colorLib.LabToDE2000(new Lab(50, 30, 0), new Lab(50, 20, 0), 1, 1);
            // Both colours lie on the a axis with hue 0, so only the chroma term remains, and the
            // fourth argument kC = 2 must halve it.
            Assert.Equal(chroma / 2, _colorLib.LabToDE2000(new Lab(50, 30, 0), new Lab(50, 20, 0), 1, 2), 9);
        }

        [Fact]
        public void CalculateDEIsTheCIELabDifferenceOfTheTwoReflectances()
        {
            // Flat 50 % against flat 100 %: only L* differs, 116 * 0.5^(1/3) - 16 = 76.069.
            Assert.Equal(100 - 76.0692, _colorLib.CalculateDE(Flat(100), Flat(50), EIllumObs.D65_2), 3);
            // Identical curves must give exactly zero under any pair, here F2/2.
            Assert.Equal(0, _colorLib.CalculateDE(Flat(30), Flat(30), EIllumObs.F2_2));
        }

        [Fact]
        public void ReflectancesOfAnotherLengthAreRejected()
        {
            // Thirty values are neither the 16-value nor the 31-value form and must throw; so must
            // an enum value cast from a number the conversion does not accept.
            Assert.Throws<ColorLibCalculationException>(() => _colorLib.ReflToXYZ(Flat(50, 30), EIllumObs.D50_2));
            Assert.Throws<ColorLibCalculationException>(() => _colorLib.ReflToXYZ(Flat(50), (EIllumObs) 99));
        }
    }
}
