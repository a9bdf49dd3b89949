/*
 * Maps an ACW colour to LCh by replacing only its hue angle; lightness and chroma pass through
 * unchanged. The hue range 0 to 360 is cut into twelve 30-degree bands, each with its own ten
 * coefficients. The hue's offset within its band is fed into a degree-nine polynomial, and the
 * result becomes the LCh hue.
 */
using System;
using ColorLibWrapper.ColorSpace;

namespace ColorLibWrapper.ColorConverters
{
    public class ACWToLChConverter : IACWToLChConverter
    {
        public LCh Convert(ACW acw)
        {
            // Rejects hues outside 0 to 360 inclusive; a NaN hue passes this check because every
            // comparison with NaN is false.
            if (acw.GetHueAngleDegrees() < 0 || acw.GetHueAngleDegrees() > 360)
            {
                throw new ArgumentException("ACW hue angle must be within 0 and 360");
            }
  
            double range = acw.GetHueAngleDegrees();
            // 360 and 0 are the same angle, so 360 is folded to 0 and lands in the first band
            // rather than matching no band.
            if (range == 360)
            {
                range = 0;
            }

            double[] arr;

            // Each band subtracts its start, so range ends up in [0, 30); for example a hue of 45
            // falls in the 30-to-60 band and is evaluated at 15.
            if (range >= 0 && range < 30)
            {
                arr = new double[] { 3.2198E-23, -4.2572E-21, 2.3165E-19, -6.6509E-18, 1.0682E-16, -9.239E-16, 2.7778E-05, -0.005, 0.625, 25 };
                // Subtracting 0 keeps the first band in the same shape as the others; here the
                // offset equals the hue.
                range -= 0;
            }
            else if (range >= 30 && range < 60)
            {
                arr = new double[] { 3.8572E-23, -4.9613E-21, 2.6304E-19, -7.3575E-18, 1.141E-16, -9.0556E-16, 0.00019753, -0.0081481, 0.4, 40 };
                range -= 30;
            }
            else if (range >= 60 && range < 90)
            {
                arr = new double[] { 5.3632E-23, -6.7687E-21, 3.4908E-19, -9.3424E-18, 1.3387E-16, -8.8596E-16, -0.00024691, 0.014815, 0.44444, 50 };
                range -= 60;
            }
            else if (range >= 90 && range < 120)
            {
                arr = new double[] { 8.2427E-23, -1.1141E-20, 6.2529E-19, -1.8798E-17, 3.2544E-16, -3.244E-15, 0.00014815, -0.0044444, 0.66667, 70 };
                range -= 90;
            }
            else if (range >= 120 && range < 150)
            {
                arr = new double[] { 7.6313E-23, -1.0203E-20, 5.689E-19, -1.7087E-17, 2.974E-16, -2.9897E-15, -0.00022222, 0.013333, 0.8, 90 };
                range -= 120;
            }
            else if (range >= 150 && range < 180)
            {
                arr = new double[] { 1.8777E-22, -2.4391E-20, 1.3048E-18, -3.6877E-17, 5.8457E-16, -5.012E-15, 0.00015873, -0.0047619, 1, 120 };
                range -= 150;
            }
            else if (range >= 180 && range < 210)
            {
                arr = new double[] { 2.0963E-22, -2.6545E-20, 1.3854E-18, -3.8284E-17, 5.9596E-16, -5.0697E-15, 2.2278E-05, 0.0056809, 1.1429, 150 };
                range -= 180;
            }
            else if (range >= 210 && range < 240)
            {
                arr = new double[] { 2.6976E-22, -3.5762E-20, 1.9671E-18, -5.7875E-17, 9.7663E-16, -9.3527E-15, -0.00064327, 0.028947, 1.5439, 190 };
                range -= 210;
            }
            else if (range >= 240 && range < 270)
            {
                arr = new double[] { 1.8158E-22, -2.224E-20, 1.0942E-18, -2.714E-17, 3.379E-16, -1.4432E-15, 0.00013515, -0.011072, 1.5439, 245 };
                range -= 240;
            }
            else if (range >= 270 && range < 300)
            {
                arr = new double[] { 1.4979E-22, -1.7801E-20, 8.284E-19, -1.8169E-17, 1.4999E-16, 1.0586E-15, 0.00017284, -0.0077778, 1.2444, 285 };
                range -= 270;
            }
            else if (range >= 300 && range < 330)
            {
                arr = new double[] { 3.3159E-22, -4.0571E-20, 1.9941E-18, -4.9415E-17, 6.1441E-16, -2.6106E-15, -0.00044065, 0.016182, 1.2444, 320 };
                range -= 300;
            }
            else if (range >= 330 && range < 360)
            {
                arr = new double[] { 2.0617E-23, -2.9294E-21, 1.7549E-19, -5.7575E-18, 1.1235E-16, -1.3238E-15, 3.9113E-05, -0.0083333, 1.0481, 0 };
                range -= 330;
            }
            else
            {
                // Reached only when no band matched, which after the checks above means a NaN hue.
                throw new Exception("Invalid ACW hue value");
            }
            // arr[0] multiplies the ninth power and arr[9] is the constant term, since Math.Pow(0,
            // 0) is 1; at an offset of 0 only arr[9] remains, so a hue of exactly 30 gives 40.
            var dCIELCh = arr[0] * Math.Pow(range, 9) +
                           arr[1] * Math.Pow(range, 8) +
                           arr[2] * Math.Pow(range, 7) +
                           arr[3] * Math.Pow(range, 6) +
                           arr[4] * Math.Pow(range, 5) +
                           arr[5] * Math.Pow(range, 4) +
                           arr[6] * Math.Pow(range, 3) +
                           arr[7] * Math.Pow(range, 2) +
                           arr[8] * Math.Pow(range, 1) +
                           arr[9] * Math.Pow(range, 0);
            return new LCh(acw.GetLightness(), acw.GetChroma(), dCIELCh);
        }
    }
}
