/*
 * Checks the 16-value ColorMath weighting against ColorLib, the converters between CIE LCh and the
 * ACW hue circle, the colour harmony built on that circle, the fandeck colour factory and the
 * foreground colour rule. The harmony test uses LchToACWConverter to find the ACW hue of each
 * result, then checks that ColorHarmony rotated the input by the expected angle. Wherever
 * ColorMath output is judged, ColorLib's Lab and delta E serve as the reference.
 */
using System;
using System.Linq;
using ColorLibWrapper;
using ColorLibWrapper.ColorConverters;
using ColorLibWrapper.ColorHarmonyMath;
using ColorLibWrapper.ColorMath16;
using ColorLibWrapper.ColorSpace;
using SoldaTix.Fandeck;
using Xunit;

namespace Tests.ColorLibWrapper
{
    public class ColorMathTests
    {
        [Fact]
        public void CalculateXYZfromRefls16WeighsWithTheIlluminantBlock()
        {
            var colorMath = new ColorMath();
            // Sixteen float reflectances of 100 %; the D50 call below passes the same values as
            // doubles, so both array types are exercised.
            var white = Enumerable.Repeat(100f, 16).ToArray();

            // D65/10 white for daylight (and its alias), D50/10 for D50, A/10 for incandescent.
            var daylight = colorMath.CalculateXYZfromRefls16(white, EColorMath16Illuminant.D65_10deg);
            // Daylight must give exactly the same XYZ as D65_10deg.
            Assert.Equal(colorMath.CalculateXYZfromRefls16(white, EColorMath16Illuminant.Daylight), daylight);
            // Each range is ±0.3 around the expected white component.
            Assert.InRange(daylight.X, 94.5, 95.1);
            Assert.InRange(daylight.Z, 107.0, 107.6);
            var d50 = colorMath.CalculateXYZfromRefls16(white.Select(r => (double) r).ToArray(), EColorMath16Illuminant.D50);
            Assert.InRange(d50.X, 96.4, 97.0);
            Assert.InRange(d50.Y, 99.7, 100.3);
            Assert.InRange(d50.Z, 81.1, 81.7);
            // Only Z is checked for incandescent, the component that sets its white furthest from
            // daylight.
            Assert.InRange(colorMath.CalculateXYZfromRefls16(white, EColorMath16Illuminant.Incandescent).Z, 34.9, 35.5);

            // A 31-value array is refused with ApplicationException.
            Assert.Throws<ApplicationException>(() => colorMath.CalculateXYZfromRefls16(new float[31], EColorMath16Illuminant.D50));
        }

        [Fact]
        public void D50BlockAgreesWithTheColorLibResultFor31Values()
        {
            // A smooth yellow (reflectance dipping around 450 nm): every 10 nm for ColorLib, every
            // 20 nm for the D50/10 block.
            var refls31 = Enumerable.Range(0, 31).Select(i => 90 - 80 * Math.Exp(-0.5 * Math.Pow((10 * i - 50) / 45.0, 2))).ToArray();
            // Even indices keep 400, 420, … 700 nm: 16 values.
            var refls16 = refls31.Where((r, i) => i % 2 == 0).ToArray();
            var colorLib = new ColorLib();
            // ColorMath's D50 XYZ is turned into Lab against the D50/10 white, so both sides share
            // the white point and only the wavelength sampling and weighting differ.
            var lab = colorLib.XYZtoCIELab(new ColorMath().CalculateXYZfromRefls16(refls16, EColorMath16Illuminant.D50), EIllumObs.D50_10);
            // A tolerance of 0.25 allows for the 20 nm sampling against the 10 nm sum.
            Assert.True(colorLib.LabToDELab(lab, colorLib.ReflToCIELab(refls31, EIllumObs.D50_10)) < 0.25, lab.ToString());
        }

        [Fact]
        public void FandeckWhiteIsNeutralUnderD50AndFluorescent()
        {
            var white = Enumerable.Repeat(100f, 16).ToArray();
            // Each illuminant gets its own factory, and a perfect white must come out at L 100 and
            // chroma near 0 under it.
            foreach (var illuminant in new[] { EColorMath16Illuminant.D50, EColorMath16Illuminant.Flourescent })
            {
                var factory = new FandeckColorFactory(new ColorLib(), new ColorMath(), illuminant);
                // Only the LCh of the created colour is checked; it comes from the 16 white
                // values.
                var lch = factory.CreateFandeckColor("White", "W-1", 0, EGeometry.Geometry450as0, white, null, null).LCh;
                Assert.InRange(lch.L, 99.95, 100.05);
                Assert.InRange(lch.C, 0, 0.05);
            }
        }

        [Fact]
        public void HueConvertersRoundTripAndRejectHuesOutsideTheCircle()
        {
            var toAcw = new LchToACWConverter();
            var toLch = new ACWToLChConverter();
            // The hues cover all four quadrants and both ends of the circle; lightness and chroma
            // must pass through unchanged, and the hue must survive the round trip within half a
            // degree.
            foreach (var hue in new[] { 0.0, 25.0, 60.0, 135.0, 200.0, 280.0, 359.0 })
            {
                var acw = toAcw.Convert(new LCh(50, 30, hue));
                Assert.Equal(50, acw.GetLightness());
                Assert.Equal(30, acw.GetChroma());
                Assert.InRange(toLch.Convert(acw).H, hue - 0.5, hue + 0.5);
            }
            // ACW hue 0 is CIE hue 25, both ways.
            Assert.Equal(0, toAcw.Convert(new LCh(50, 30, 25)).GetHueAngleDegrees(), 6);
            Assert.Equal(25, toLch.Convert(new ACW(50, 30, 0)).H, 6);
            // 361 and −1 lie just outside 0-360, and each converter must throw ArgumentException
            // for them.
            Assert.Throws<ArgumentException>(() => toAcw.Convert(new LCh(50, 30, 361)));
            Assert.Throws<ArgumentException>(() => toLch.Convert(new ACW(50, 30, -1)));
        }

        [Fact]
        public void HarmonizeRotatesTheHueInAcwSpace()
        {
            var toAcw = new LchToACWConverter();
            var input = new LCh(50, 30, 200);
            // The input's ACW hue is the reference for the rotations checked below.
            var acwHue = toAcw.Convert(input).GetHueAngleDegrees();
            var result = new ColorHarmony().Harmonize(input);

            var complement = result.GetComplementary().ToList();
            Assert.Equal(2, complement.Count);
            // The % 360 wraps a rotation that passes 360 back onto the circle; for example, an ACW
            // hue of 250 puts the complement at 70.
            Assert.InRange(toAcw.Convert(complement[0]).GetHueAngleDegrees(), (acwHue + 180) % 360 - 0.5, (acwHue + 180) % 360 + 0.5);
            // The complement of this blue is a brown (chroma 4-40, hue 40-90), so its variant has
            // chroma 45; the near neighbours are not brown and get chroma 25.
            Assert.InRange(complement[0].H, 40, 90);
            Assert.Equal(45, complement[1].C);
            Assert.Equal(25, result.GetNearNeighborPlus30().Last().C);
            // Triadic plus is a 120° rotation, wrapped in the same way.
            Assert.InRange(toAcw.Convert(result.GetTriadicPlus().First()).GetHueAngleDegrees(), (acwHue + 120) % 360 - 0.5, (acwHue + 120) % 360 + 0.5);
            // The achromatic entry keeps L and H and sets chroma to 2.
            Assert.Equal(new LCh(50, 2, 200), result.GetAchromatic().Single());
            // Lightness steps 17 and 83, with the doubled chroma first.
            Assert.Equal(new[] { 60.0, 30, 30 }, result.GetHueMonochromatic().Select(l => l.C));
            // The index 0 entry keeps the input lightness 50 and carries the doubled chroma 60.
            Assert.Equal(new[] { 50.0, 17, 83 }, result.GetHueMonochromatic().Select(l => l.L));

            // A null input gives null, not an empty harmony.
            Assert.Null(new ColorHarmony().Harmonize(null));
            // Restricted to browns: only the brown complement keeps its variant.
            var restricted = new ColorHarmony(true).Harmonize(input);
            Assert.Equal(2, restricted.GetComplementary().Count());
            // With browns only, the near neighbour list drops to one entry.
            Assert.Single(restricted.GetNearNeighborPlus30());
        }

        [Fact]
        public void ForegroundIsBlackOnlyAboveLightness80()
        {
            // A lightness of exactly 80 still gives white; black needs lightness strictly above
            // 80.
            Assert.Equal(System.Drawing.Color.White, ForegroundColorDeterminer.GetForegroundColor(80));
            Assert.Equal(System.Drawing.Color.Black, ForegroundColorDeterminer.GetForegroundColor(80.01));
        }
    }
}
