/*
 * Maps an LCh colour to an ACW value by passing its hue angle through one of twelve piecewise
 * ninth-degree polynomials, while lightness and chroma are copied across unchanged. The hue is
 * range-checked first and 360 is folded onto 0. The segment containing the hue then supplies ten
 * coefficients and a start angle, and the start angle is subtracted before the polynomial is
 * evaluated. Each polynomial's constant term is its result at the segment start, so segment starts
 * give 0, 30, 60 and so on up to 330.
 */
using System;
using ColorLibWrapper.ColorSpace;

namespace ColorLibWrapper.ColorConverters
{
    /// <summary>
    /// Has no fields, so a single instance can serve any number of calls.
    /// </summary>
    public class LchToACWConverter : ILchToACWConverter
    {
        #region ILchToACWConverter Members

        public ACW Convert(LCh lch)
        {
            // Rejects hues outside the closed range 0..360. A NaN hue passes this test because
            // both comparisons are false, and it is stopped later by the final else.
            if (lch.H < 0 || lch.H > 360)
            {
                throw new ArgumentException(
                    string.Format("Lch has invalid h value '{0}'.  Value should be from 0-360", lch.H));
            }

            // k1..k9 are the coefficients of the powers nine down to one and k10 is the constant
            // term. The matching segment sets all ten of them.
            double k1;
            double k2;
            double k3;
            double k4;
            double k5;
            double k6;
            double k7;
            double k8;
            double k9;
            double k10;
            double h1Adjusted = lch.H;
            // 360 and 0 are the same angle, so 360 is sent to the 0..25 segment. Without this, 360
            // would match no half-open segment and reach the final throw.
            if (h1Adjusted == 360)
            {
                h1Adjusted = 0;
            }

            // Segments are half-open [start, end) and together cover 0 up to 360. The 0..25
            // segment is tested last but is still the only match for hues below 25. Example: hue
            // 30 lands here, becomes 5, and is evaluated with these coefficients.
            if (h1Adjusted >= 25 && h1Adjusted < 40)
            {
                k1 = 2.0549e-20;
                k2 = -1.504e-18;
                k3 = 4.666e-17;
                k4 = -7.9888e-16;
                k5 = 8.2323e-15;
                k6 = -5.2253e-14;
                k7 = -0.0001584600000000000000;
                k8 = 0.0335830000000000000000;
                k9 = 1.5319000000000000000000;
                k10 = 0;

                // Each polynomial is written in terms of the angle past its segment start, so at
                // the start every power term is zero and the result is k10, here 0.
                h1Adjusted = h1Adjusted - 25;
            }
            else if (h1Adjusted >= 40 && h1Adjusted < 50)
            {
                k1 = 9.296e-18;
                k2 = -4.6992e-16;
                k3 = 1.019e-14;
                k4 = -1.2386e-13;
                k5 = 9.251e-13;
                k6 = -4.3729e-12;
                k7 = -0.0149060000000000000000;
                k8 = 0.2058200000000000000000;
                k9 = 2.4324000000000000000000;
                k10 = 30;

                h1Adjusted = h1Adjusted - 40;
            }
            else if (h1Adjusted >= 50 && h1Adjusted < 70)
            {
                k1 = 1.2291e-20;
                k2 = -1.076e-18;
                k3 = 3.9452e-17;
                k4 = -7.8612e-16;
                k5 = 9.2375e-15;
                k6 = -6.4904e-14;
                k7 = 0.0014423000000000000000;
                k8 = -0.0576920000000000000000;
                k9 = 2.0769000000000000000000;
                k10 = 60;

                h1Adjusted = h1Adjusted - 50;
            }
            else if (h1Adjusted >= 70 && h1Adjusted < 90)
            {
                k1 = -3.8255e-21;
                k2 = 3.3454e-19;
                k3 = -1.2055e-17;
                k4 = 2.3078e-16;
                k5 = -2.5227e-15;
                k6 = 1.5745e-14;
                k7 = -0.0007094600000000000000;
                k8 = 0.0141890000000000000000;
                k9 = 1.5000000000000000000000;
                k10 = 90;

                h1Adjusted = h1Adjusted - 70;
            }
            else if (h1Adjusted >= 90 && h1Adjusted < 120)
            {
                k1 = 1.6339e-22;
                k2 = -2.0826e-20;
                k3 = 1.0898e-18;
                k4 = -2.9941e-17;
                k5 = 4.5454e-16;
                k6 = -3.5791e-15;
                k7 = 0.0002402400000000000000;
                k8 = -0.0144140000000000000000;
                k9 = 1.2162000000000000000000;
                k10 = 120;

                h1Adjusted = h1Adjusted - 90;
            }
            else if (h1Adjusted >= 120 && h1Adjusted < 150)
            {
                k1 = 1.5423e-22;
                k2 = -1.9611e-20;
                k3 = 1.0151e-18;
                k4 = -2.7184e-17;
                k5 = 3.9026e-16;
                k6 = -2.6609e-15;
                k7 = -0.0001522100000000000000;
                k8 = 0.0045662000000000000000;
                k9 = 1.0000000000000000000000;
                k10 = 150;

                h1Adjusted = h1Adjusted - 120;
            }
            else if (h1Adjusted >= 150 && h1Adjusted < 190)
            {
                k1 = 3.3598e-23;
                k2 = -6.179e-21;
                k3 = 4.7761e-19;
                k4 = -2.0175e-17;
                k5 = 5.0726e-16;
                k6 = -7.7562e-15;
                k7 = -0.0000000717460000000000;
                k8 = -0.0028225000000000000000;
                k9 = 0.8630100000000000000000;
                k10 = 180;

                h1Adjusted = h1Adjusted - 150;
            }
            else if (h1Adjusted >= 190 && h1Adjusted < 245)
            {
                k1 = -2.1901e-24;
                k2 = 5.4842e-22;
                k3 = -5.7408e-20;
                k4 = 3.2598e-18;
                k5 = -1.0894e-16;
                k6 = 2.1721e-15;
                k7 = 0.0000604410000000000000;
                k8 = -0.0049864000000000000000;
                k9 = 0.6368700000000000000000;
                k10 = 210;

                h1Adjusted = h1Adjusted - 190;
            }
            else if (h1Adjusted >= 245 && h1Adjusted < 285)
            {
                k1 = 3.0205e-23;
                k2 = -5.8295e-21;
                k3 = 4.7504e-19;
                k4 = -2.127e-17;
                k5 = 5.7061e-16;
                k6 = -9.384e-15;
                k7 = -0.0000387130000000000000;
                k8 = 0.0043768000000000000000;
                k9 = 0.6368700000000000000000;
                k10 = 240;

                // This segment starts at 245 while its constant term is 240, so a hue of exactly
                // 245 gives 240.
                h1Adjusted = h1Adjusted - 245;
            }
            else if (h1Adjusted >= 285 && h1Adjusted < 320)
            {
                k1 = 1.2958e-22;
                k2 = -2.2431e-20;
                k3 = 1.6304e-18;
                k4 = -6.4669e-17;
                k5 = 1.5229e-15;
                k6 = -2.169e-14;
                k7 = -0.0000913570000000000000;
                k8 = 0.0047962000000000000000;
                k9 = 0.8011900000000000000000;
                k10 = 270;

                h1Adjusted = h1Adjusted - 285;
            }
            else if (h1Adjusted >= 320 && h1Adjusted < 360)
            {
                k1 = 4.4247e-23;
                k2 = -8.2439e-21;
                k3 = 6.4281e-19;
                k4 = -2.7248e-17;
                k5 = 6.8368e-16;
                k6 = -1.0393e-14;
                k7 = 0.0001505900000000000000;
                k8 = -0.0073033000000000000000;
                k9 = 0.8011900000000000000000;
                k10 = 300;

                h1Adjusted = h1Adjusted - (320);
            }
            else if (h1Adjusted >= 0 && h1Adjusted < 25)
            {
                k1 = 2.9927e-21;
                k2 = -3.5433e-19;
                k3 = 1.765e-17;
                k4 = -4.8103e-16;
                k5 = 7.8091e-15;
                k6 = -7.6996e-14;
                k7 = 0.0001146800000000000000;
                k8 = 0.0075427000000000000000;
                k9 = 0.9397600000000000000000;
                k10 = 330;

                h1Adjusted = h1Adjusted - 0;
            }
            else
            {
                // Reached only by a hue that passed the first check yet lies in no segment, which
                // can only be NaN. This throws a plain Exception rather than an ArgumentException.
                throw new Exception("invalid CIE Hue value");
            }

            // Evaluates the chosen polynomial with Math.Pow. The offset angle is always below 55,
            // the width of the 190..245 segment, so even the ninth power stays far inside double
            // range.
            double acw = k1*Math.Pow(h1Adjusted, 9) +
                         k2*Math.Pow(h1Adjusted, 8) +
                         k3*Math.Pow(h1Adjusted, 7) +
                         k4*Math.Pow(h1Adjusted, 6) +
                         k5*Math.Pow(h1Adjusted, 5) +
                         k6*Math.Pow(h1Adjusted, 4) +
                         k7*Math.Pow(h1Adjusted, 3) +
                         k8*Math.Pow(h1Adjusted, 2) +
                         k9*Math.Pow(h1Adjusted, 1) +
                         k10;

            // Only the hue is transformed; L and C become the ACW's lightness and chroma in that
            // order.
            return new ACW(
                lch.L,
                lch.C,
                acw
                );
        }

        #endregion
    }
}
