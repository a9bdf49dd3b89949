/*
 * Computes CIE colorimetry from spectral reflectance. A curve is brought to 31 bands and weighted
 * into XYZ with the table for its illuminant and observer. From there it becomes L*a*b*, LCh or
 * sRGB, or is compared with another curve as a CIE 1976 difference. The class has no instance
 * fields, so results depend only on arguments and the static tables. CIEDE2000 works on Lab values
 * directly, and hue conversions to and from ACW go through the converter classes. Bad inputs raise
 * ColorLibCalculationException.
 */
using System;
using System.Drawing;
using ColorLibWrapper.ColorConverters;
using ColorLibWrapper.ColorSpace;

namespace ColorLibWrapper
{
    /// <summary>
    /// The colour library behind IColorLib, in managed code. Reflectances are in percent, either 31
    /// values (400 to 700 nm every 10 nm) or 16 values (every 20 nm, interpolated to 31); XYZ is
    /// scaled so that the white has Y = 100. Tristimulus values use the weighting tables of
    /// ColorLibWeights, and each pair's white point is the sum of its table, so a 100 % flat
    /// reflectance gives L* = 100, a* = b* = 0. Members that no caller uses throw
    /// NotSupportedException.
    /// </summary>
    public class ColorLib : IColorLib
    {
        /// <summary>
        /// CIE threshold 216/24389 (about 0.008856); below it LabF leaves the cube root for its
        /// linear segment.
        /// </summary>
        private const double Epsilon = 216.0 / 24389.0;
        /// <summary>
        /// CIE slope 24389/27 (about 903.3) of that linear segment; together with Epsilon it makes
        /// both pieces meet, as traced in LabF.
        /// </summary>
        private const double Kappa = 24389.0 / 27.0;

        /// <summary>
        /// CIE 1976 colour difference of the two reflectances under one illuminant and observer.
        /// </summary>
        public double CalculateDE(double[] dReflsStd, double[] dReflsTrial, EIllumObs eIllumObs)
        {
            // The trial goes first and the standard second, as LabToDELab expects; the distance is
            // symmetric, so swapping them gives the same number.
            return LabToDELab(ReflToCIELab(dReflsTrial, eIllumObs), ReflToCIELab(dReflsStd, eIllumObs));
        }

        /// <summary>
        /// sRGB (IEC 61966-2-1) display colour of an XYZ with white Y = 100; components outside the
        /// gamut are clipped.
        /// </summary>
        public Color XYZtoRGB(XYZ xyz)
        {
            int r, g, b;
            // Shares ToSRGB with XYZtoRGBColorLib, so both return the same clipped components and
            // differ only in packaging.
            ToSRGB(xyz, out r, out g, out b);
            return Color.FromArgb(r, g, b);
        }

        public double CalculateDE(double[] dReflsStd, double[] dReflsTrial, EIllumObs eIllumObs, EDeltaEType eDEType, double l, double c)
        {
            throw new NotSupportedException();
        }

        public double CalculateDE(Lab labStd, Lab labTrial, EDeltaEType eDEType, double l, double c)
        {
            throw new NotSupportedException();
        }

        public double[] EstimateRefls(int iNumberOfInks, double[][] dInkRefls, int[] iInkPercents, double[] dPaperRefls)
        {
            throw new NotSupportedException();
        }

        public double[] EstimateReflsForBestColor(int iNumberOfInks, double[][] dInkRefls, int[] iInkPercents, double[] dPaperRefls)
        {
            throw new NotSupportedException();
        }

        public Lab ReflToCIELab(double[] dRefls, EIllumObs eIllumObs)
        {
            return XYZtoCIELab(ReflToXYZ(dRefls, eIllumObs), eIllumObs);
        }

        public Lab ReflToHunterLab(double[] dRefls, EIllumObs eIllumObs)
        {
            throw new NotSupportedException();
        }

        public LCh ReflToCIELCh(double[] dRefls, EIllumObs eIllumObs)
        {
            return CIELabToCIELCh(ReflToCIELab(dRefls, eIllumObs));
        }

        public XYZ ReflToXYZ(double[] dRefls, EIllumObs eIllumObs)
        {
            // The table holds three runs of Bands values: X weights first, then Y at offset Bands,
            // then Z at offset 2 * Bands.
            var weights = GetWeights(eIllumObs);
            // A 16-point curve comes back expanded to 31 points, so the loop below can always
            // index Bands entries.
            var refls = To31Bands(dRefls);
            double x = 0, y = 0, z = 0;
            for (var i = 0; i < ColorLibWeights.Bands; i++)
            {
                x += refls[i] * weights[i];
                y += refls[i] * weights[ColorLibWeights.Bands + i];
                z += refls[i] * weights[2 * ColorLibWeights.Bands + i];
            }
            // Reflectances are in percent, so 100 % becomes 1. A flat 100 % curve then yields
            // exactly the three column sums, which XYZtoCIELab uses as the white point.
            return new XYZ(x / 100.0, y / 100.0, z / 100.0);
        }

        public uint ReflToRGB(double[] dRefls, EIllumObs eIllumObs)
        {
            return XYZtoRGBColorLib(ReflToXYZ(dRefls, eIllumObs));
        }

        public double ReflToTrap(double[] dReflsTop, double[] dReflsBottom, double[] dReflsOverprint, double[] dReflPaper, EDensityStatus eStatus, EDensityResponse eFilter)
        {
            throw new NotSupportedException();
        }

        public double ReflToReflDensity(double[] dRefls, EDensityStatus eStatus, EDensityResponse eFilter)
        {
            throw new NotSupportedException();
        }

        public double ReflToDensity(double[] dRefls, double[] dPaperRefls, EDensityStatus eStatus, EDensityResponse eFilter)
        {
            throw new NotSupportedException();
        }

        public double ReflToDIN6172(double[] dStdRefls, double[] dSampRefls, EIllumObs eIllObs1, EIllumObs eIllObs2)
        {
            throw new NotSupportedException();
        }

        public double Metamerism(double[] dStdRefls, double[] dSampRefls, EIllumObs eIllObs1, EIllumObs eIllObs2)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Same colour as XYZtoRGB, packed as 0x00BBGGRR.
        /// </summary>
        public uint XYZtoRGBColorLib(XYZ xyz)
        {
            int r, g, b;
            ToSRGB(xyz, out r, out g, out b);
            // Red lands in the low byte: r = 255, g = 0, b = 0 packs to 0x000000FF, and pure blue
            // to 0x00FF0000.
            return (uint) (r | (g << 8) | (b << 16));
        }

        /// <summary>
        /// CIE 1976 L*a*b* against the white point of the illuminant and observer pair.
        /// </summary>
        public Lab XYZtoCIELab(XYZ xyz, EIllumObs eIllumObs)
        {
            var weights = GetWeights(eIllumObs);
            // The white point is recomputed on every call by summing each of the table's three
            // runs.
            double xn = 0, yn = 0, zn = 0;
            for (var i = 0; i < ColorLibWeights.Bands; i++)
            {
                xn += weights[i];
                yn += weights[ColorLibWeights.Bands + i];
                zn += weights[2 * ColorLibWeights.Bands + i];
            }
            // For a flat 100 % reflectance each ratio is 1, so fx = fy = fz = 1 and the result is
            // L* = 100, a* = b* = 0.
            var fx = LabF(xyz.X / xn);
            var fy = LabF(xyz.Y / yn);
            var fz = LabF(xyz.Z / zn);
            return new Lab(116.0 * fy - 16.0, 500.0 * (fx - fy), 200.0 * (fy - fz));
        }

        public LCh XYZtoCIELCh(XYZ xyz, EIllumObs eIllumObs)
        {
            return CIELabToCIELCh(XYZtoCIELab(xyz, eIllumObs));
        }

        /// <summary>
        /// Hue in degrees, 0 to below 360.
        /// </summary>
        public LCh CIELabToCIELCh(Lab lab)
        {
            // Atan2 gives -180 to 180 degrees, and a negative angle is shifted up: a = 0, b = -10
            // gives -90, then 270.
            var h = Math.Atan2(lab.B, lab.A) * 180.0 / Math.PI;
            if (h < 0)
            {
                h += 360.0;
            }
            // Chroma is the length of the (a, b) vector; a = 3, b = 4 gives C = 5.
            return new LCh(lab.L, Math.Sqrt(lab.A * lab.A + lab.B * lab.B), h);
        }

        public XYZ LabToXYZ(Lab lab, EIllumObs eIllumObs)
        {
            throw new NotSupportedException();
        }

        public double LabToDH(Lab labStd, Lab labSample)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// CIE 1976 colour difference.
        /// </summary>
        public double LabToDELab(Lab labTrial, Lab labStandard)
        {
            var dL = labTrial.L - labStandard.L;
            var da = labTrial.A - labStandard.A;
            var db = labTrial.B - labStandard.B;
            return Math.Sqrt(dL * dL + da * da + db * db);
        }

        public double LabToDEcmc(Lab labTrial, Lab labStandard, double l, double c)
        {
            throw new NotSupportedException();
        }

        public double LabToDE94(Lab labTrial, Lab labStandard, double l, double c)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// CIEDE2000 colour difference with the parametric factors kL = l, kC = c and kH = 1.
        /// </summary>
        public double LabToDE2000(Lab labTrial, Lab labStandard, double l, double c)
        {
            // Chromas of the unadjusted a and b; their mean, raised to the 7th power, sets how far
            // a is stretched below.
            var c1 = Math.Sqrt(labStandard.A * labStandard.A + labStandard.B * labStandard.B);
            var c2 = Math.Sqrt(labTrial.A * labTrial.A + labTrial.B * labTrial.B);
            var cMean7 = Math.Pow((c1 + c2) / 2.0, 7);
            // g is 0.5 when the mean chroma is 0 and shrinks toward 0 as chroma grows well beyond
            // 25, so near-neutral colours get their a axis scaled by up to 1.5.
            var g = 0.5 * (1 - Math.Sqrt(cMean7 / (cMean7 + Math.Pow(25, 7))));
            var a1 = (1 + g) * labStandard.A;
            var a2 = (1 + g) * labTrial.A;
            var c1p = Math.Sqrt(a1 * a1 + labStandard.B * labStandard.B);
            var c2p = Math.Sqrt(a2 * a2 + labTrial.B * labTrial.B);
            // HueDegrees takes b before a, like Atan2, and returns 0 for a zero vector rather than
            // an undefined angle.
            var h1p = HueDegrees(labStandard.B, a1);
            var h2p = HueDegrees(labTrial.B, a2);

            var dLp = labTrial.L - labStandard.L;
            var dCp = c2p - c1p;
            double dhp = 0;
            // If either adjusted chroma is zero, the hue difference stays 0, since a neutral
            // colour has no meaningful hue.
            if (c1p * c2p != 0)
            {
                dhp = h2p - h1p;
                // Wraps the difference into -180 to 180: standard 350 and trial 10 give -340,
                // which becomes 20.
                if (dhp > 180) dhp -= 360;
                else if (dhp < -180) dhp += 360;
            }
            var dHp = 2 * Math.Sqrt(c1p * c2p) * Math.Sin(ToRadians(dhp / 2));

            var lMean = (labStandard.L + labTrial.L) / 2;
            var cMeanP = (c1p + c2p) / 2;
            // Left as the plain sum when either chroma is zero. Otherwise it is halved, with 360
            // added or removed when the hues are more than 180 apart: 350 and 10 sum to 360, which
            // is not below 360, so the mean becomes 0.
            var hMeanP = h1p + h2p;
            if (c1p * c2p != 0)
            {
                if (Math.Abs(h1p - h2p) <= 180) hMeanP /= 2;
                else if (h1p + h2p < 360) hMeanP = (h1p + h2p + 360) / 2;
                else hMeanP = (h1p + h2p - 360) / 2;
            }

            // T weights the hue term by where the mean hue lies on the circle; angles stay in
            // degrees until each cosine.
            var t = 1 - 0.17 * Math.Cos(ToRadians(hMeanP - 30)) + 0.24 * Math.Cos(ToRadians(2 * hMeanP))
                    + 0.32 * Math.Cos(ToRadians(3 * hMeanP + 6)) - 0.20 * Math.Cos(ToRadians(4 * hMeanP - 63));
            var dTheta = 30 * Math.Exp(-Math.Pow((hMeanP - 275) / 25, 2));
            var cMeanP7 = Math.Pow(cMeanP, 7);
            var rC = 2 * Math.Sqrt(cMeanP7 / (cMeanP7 + Math.Pow(25, 7)));
            var lMean50 = (lMean - 50) * (lMean - 50);
            var sL = 1 + 0.015 * lMean50 / Math.Sqrt(20 + lMean50);
            var sC = 1 + 0.045 * cMeanP;
            var sH = 1 + 0.015 * cMeanP * t;
            // Rotation term coupling the chroma and hue differences; dTheta peaks at 30 when the
            // mean hue is 275, where this term is strongest.
            var rT = -Math.Sin(ToRadians(2 * dTheta)) * rC;

            // l and c divide the lightness and chroma terms, so larger values make those
            // differences count less; a zero makes the double division infinite or NaN.
            var termL = dLp / (l * sL);
            var termC = dCp / (c * sC);
            var termH = dHp / sH;
            return Math.Sqrt(termL * termL + termC * termC + termH * termH + rT * termC * termH);
        }

        public double[] CombineInkColors(double[] dInk1Refls, double[] dInk2Refls)
        {
            throw new NotSupportedException();
        }

        public double[] Combine3InkColors(double[] dInk1Refls, double[] dInk2Refls, double[] dInk3Refls)
        {
            throw new NotSupportedException();
        }

        public double ConvertCieHueToAcwHue(double dCieHue)
        {
            // Only the hue matters: the LCh carries L = C = 0, and only the converted hue angle is
            // read back.
            return new LchToACWConverter().Convert(new LCh(0, 0, dCieHue)).GetHueAngleDegrees();
        }

        public double ConvertAcwHueToCieHue(double dAcwHue)
        {
            // The same in reverse: an ACW with zero first two components, of which only H is
            // returned.
            return new ACWToLChConverter().Convert(new ACW(0, 0, dAcwHue)).H;
        }

        public Lab CIELChtoCIELab(LCh lCh)
        {
            // Polar to Cartesian: C = 10 at H = 90 gives a of about 0 and b = 10.
            var h = ToRadians(lCh.H);
            return new Lab(lCh.L, lCh.C * Math.Cos(h), lCh.C * Math.Sin(h));
        }

        private static double[] GetWeights(EIllumObs eIllumObs)
        {
            // The enum's integer value is the table index, so the enum order must match the order
            // of ColorLibWeights.Tables.
            var index = (int) eIllumObs;
            if (index < 0 || index >= ColorLibWeights.Tables.Length)
            {
                throw new ColorLibCalculationException("Unsupported illuminant/observer: " + eIllumObs);
            }
            return ColorLibWeights.Tables[index];
        }

        private static double[] To31Bands(double[] refls)
        {
            if (refls == null)
            {
                throw new ColorLibCalculationException("No reflectances given.");
            }
            // A 16-value curve is expanded to 2 * 16 - 1 = 31 values, keeping the measured points
            // and averaging each pair of neighbours.
            if (refls.Length == 16)
            {
                return ReflectanceConversion.Interpolate16To32(refls);
            }
            if (refls.Length != ColorLibWeights.Bands)
            {
                throw new ColorLibCalculationException(string.Format(
                    "Expected 31 reflectances (400-700 nm every 10 nm) or 16 (every 20 nm), got {0}.", refls.Length));
            }
            // The caller's own array is returned, not a copy; ReflToXYZ only reads it.
            return refls;
        }

        private static double LabF(double t)
        {
            // Cube root above Epsilon, straight line below. At t = Epsilon both give 24/116 (about
            // 0.2069), so the curve has no jump.
            return t > Epsilon ? Math.Pow(t, 1.0 / 3.0) : (Kappa * t + 16.0) / 116.0;
        }

        private static void ToSRGB(XYZ xyz, out int r, out int g, out int b)
        {
            var x = xyz.X / 100.0;
            var y = xyz.Y / 100.0;
            var z = xyz.Z / 100.0;
            // Rows of the standard matrix from XYZ to linear sRGB for a D65 white.
            r = SRGBComponent(3.2406 * x - 1.5372 * y - 0.4986 * z);
            g = SRGBComponent(-0.9689 * x + 1.8758 * y + 0.0415 * z);
            b = SRGBComponent(0.0557 * x - 0.2040 * y + 1.0570 * z);
        }

        private static int SRGBComponent(double linear)
        {
            // Inverse sRGB companding: linear up to 0.0031308, and a 1/2.4 power above it.
            var v = linear <= 0.0031308 ? 12.92 * linear : 1.055 * Math.Pow(linear, 1 / 2.4) - 0.055;
            // Values outside the gamut are clipped to 0–1 before scaling. Math.Round rounds halves
            // to even, so 0.5 * 255 = 127.5 gives 128.
            return (int) Math.Round(Math.Max(0.0, Math.Min(1.0, v)) * 255.0);
        }

        private static double HueDegrees(double b, double a)
        {
            if (a == 0 && b == 0)
            {
                return 0;
            }
            var h = Math.Atan2(b, a) * 180.0 / Math.PI;
            return h < 0 ? h + 360.0 : h;
        }

        private static double ToRadians(double degrees)
        {
            return degrees * Math.PI / 180.0;
        }
    }
}
