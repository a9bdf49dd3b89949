/*
 * Turns a 16-band reflectance curve into XYZ tristimulus values by summing each band's reflectance
 * times a fixed weight. There is one weight table per illuminant/observer set. The double overload
 * narrows its input to float and hands off to the float overload. The float overload checks the
 * length, picks the weight set from the enum's integer value and accumulates the three sums. The
 * weight tables are static and read-only, so every instance and call shares them.
 */
using System;
using ColorLibWrapper.ColorSpace;

namespace ColorLibWrapper.ColorMath16
{
    /// <summary>
    /// Holds no instance state, so instances are interchangeable.
    /// </summary>
    public class ColorMath : IColorMath
    {
        /// <summary>
        /// Names of the illuminant/observer pairs, written as illuminant/observer-angle. Eighteen
        /// entries here, but TristWt holds only four weight sets, so only the first four indices
        /// of an illuminant value can be used with it.
        /// </summary>
        public static readonly string[] ColorLibIlluminants = new string[]
            {
                "A/2",
                "A/10",
                "C/2",
                "C/10",
                "D50/2",
                "D50/10",
                "D65/2",
                "D65/10",
                "F2/2",
                "F2/10",
                "F7/2",
                "F7/10",
                "F11/2",
                "F11/10",
                "F12/2",
                "F12/10",
                "D75/2",
                "D75/10"
            };

        /// <summary>
        /// Indexed as [weight set, row, band]: four weight sets, rows 0, 1 and 2 holding the X, Y
        /// and Z weights, and 16 bands per row. Z weights after the tenth band are zero, so those
        /// bands never affect z, and a few small weights are negative.
        /// </summary>
        private static readonly float[,,] TristWt = new[,,]
                                                        {
                                                            {
                                                                {
                                                                    0.00334f, 0.03138f, 0.06701f, 0.06054f, 0.01739f,
                                                                    0.00071f, 0.02183f, 0.06801f, 0.12171f, 0.16465f,
                                                                    0.1723f, 0.12872f, 0.06248f, 0.02126f, 0.00544f,
                                                                    0.00134f
                                                                },
                                                                {
                                                                    0.00031f, 0.0032f, 0.01104f, 0.02605f, 0.04961f,
                                                                    0.08687f, 0.13844f, 0.17327f, 0.17153f, 0.1415f,
                                                                    0.10118f, 0.06012f, 0.02593f, 0.00832f, 0.0021f,
                                                                    0.00052f
                                                                },
                                                                {
                                                                    0.0146f, 0.14979f, 0.34461f, 0.3512f, 0.15986f,
                                                                    0.04038f, 0.01031f, 0.00229f, 0.00002f, -0.00003f,
                                                                    0, 0, 0, 0, 0, 0
                                                                }
                                                            },
                                                            {
                                                                {
                                                                    0.00051f, 0.00773f, 0.019f, 0.01971f, 0.00718f,
                                                                    0.00043f, 0.01522f, 0.05677f, 0.12445f, 0.20554f,
                                                                    0.25332f, 0.21571f, 0.12179f, 0.04668f, 0.01324f,
                                                                    0.00417f
                                                                },
                                                                {
                                                                    0.00004f, 0.00078f, 0.00304f, 0.00855f, 0.02146f,
                                                                    0.04899f, 0.09647f, 0.14461f, 0.17474f, 0.17584f,
                                                                    0.14896f, 0.1008f, 0.05068f, 0.0183f, 0.00513f,
                                                                    0.00162f
                                                                },
                                                                {
                                                                    0.00215f, 0.03697f, 0.09755f, 0.11487f, 0.06785f,
                                                                    0.02321f, 0.00743f, 0.00196f, 0.00005f, -0.00003f,
                                                                    0, 0, 0, 0, 0, 0
                                                                },
                                                            },
                                                            {
                                                                {
                                                                    0.00136f, 0.03152f, 0.08954f, 0.04645f, 0.01545f,
                                                                    0.00077f, 0.01694f, 0.08187f, 0.12502f, 0.18097f,
                                                                    0.17023f, 0.11965f, 0.05664f, 0.01817f, 0.0029f,
                                                                    0.00046f
                                                                },
                                                                {
                                                                    0.00005f, 0.00358f, 0.01381f, 0.0209f, 0.04429f,
                                                                    0.07818f, 0.1165f, 0.19913f, 0.18145f, 0.15414f,
                                                                    0.10031f, 0.05576f, 0.0235f, 0.0071f, 0.00112f,
                                                                    0.00017f
                                                                },
                                                                {
                                                                    0.00502f, 0.15312f, 0.45662f, 0.27187f, 0.14194f,
                                                                    0.03692f, 0.00894f, 0.00231f, 0.00017f, -0.00005f,
                                                                    0, 0, 0, 0, 0, 0
                                                                },
                                                            },
                                                            // D50/10: computed once by the ASTM E2022 method for 20 nm data, as the blocks above
                                                            // (ASTM E308 Table 5): CIE 1964 colour matching functions and CIE D50 from the same 5 nm data
                                                            // as ColorLibWeights, taken to 1 nm (D50 linearly, the functions by cubic Lagrange
                                                            // interpolation), reflectance Lagrange-interpolated between 20 nm points from 360 to
                                                            // 780 nm, weights below 400 and above 700 nm added to the 400 and 700 nm weights.
                                                            {
                                                                {
                                                                    0.00197f, 0.02062f, 0.04871f, 0.04734f, 0.01443f,
                                                                    0.00065f, 0.02066f, 0.06698f, 0.12396f, 0.17344f,
                                                                    0.19017f, 0.14804f, 0.07482f, 0.02656f, 0.00704f,
                                                                    0.00174f
                                                                },
                                                                {
                                                                    0.00017f, 0.00207f, 0.00802f, 0.02044f, 0.04146f,
                                                                    0.07736f, 0.13057f, 0.17059f, 0.17467f, 0.14896f,
                                                                    0.11162f, 0.06919f, 0.03108f, 0.01039f, 0.00273f,
                                                                    0.00068f
                                                                },
                                                                {
                                                                    0.00855f, 0.09837f, 0.25061f, 0.27494f, 0.13326f,
                                                                    0.03615f, 0.00981f, 0.00228f, 0.00003f, -0.00003f,
                                                                    0, 0, 0, 0, 0,
                                                                    0
                                                                }
                                                            }
                                                        };

        /// <summary>
        /// Required reflectance count; it equals the band dimension of TristWt, which the summing
        /// loop indexes directly.
        /// </summary>
        private const int SupportedRefls = 16;

        #region IColorMath Members

        /// <summary>
        /// Computes x, y and z as dot products of refls with the three weight rows of the chosen
        /// set. Example: with set 0, reflectance 1 at index 9 and 0 elsewhere, the result is
        /// (0.16465, 0.1415, -0.00003). The method is virtual and the double overload delegates to
        /// it, so an override also changes what that overload returns.
        /// </summary>
        public virtual XYZ CalculateXYZfromRefls16(float[] refls, EColorMath16Illuminant illuminant)
        {
            // The length is checked before the illuminant is used, so a wrong-length array is
            // reported even when the illuminant is also out of range. A null array throws
            // NullReferenceException here when Length is read.
            if (refls.Length != SupportedRefls)
            {
                throw new ApplicationException("This method only supports reflectances of length " + SupportedRefls);
            }


            // The sums are kept in single precision, like the float weights.
            var x = 0.0f;
            var y = 0.0f;
            var z = 0.0f;

            // An illuminant value outside 0..3 causes IndexOutOfRangeException on the first weight
            // lookup.
            var illumIdx = (int) illuminant;

            // Visits bands 0 through 15, the 16 bands the length check guarantees.
            for (var i = 0; i <= 15; i++)
            {
                // All three sums use the same weight set and band, so a band with reflectance 0
                // contributes nothing to x, y or z.
                x += refls[i]*TristWt[illumIdx, 0, i];
                y += refls[i]*TristWt[illumIdx, 1, i];
                z += refls[i]*TristWt[illumIdx, 2, i];
            }

            return new XYZ(x, y, z);
        }

        /// <summary>
        /// Copies each value into a new float array with Convert.ToSingle, which drops precision
        /// beyond float, and then delegates. The length is checked only after the copy, by the
        /// float overload, so a wrong-length array is still copied before it is rejected.
        /// </summary>
        public XYZ CalculateXYZfromRefls16(double[] refls, EColorMath16Illuminant illuminant)
        {
            var refls2 = new float[refls.Length];
            for (var i = 0; i < refls.Length; i++)
            {
                refls2[i] = Convert.ToSingle(refls[i]);
            }

            return CalculateXYZfromRefls16(refls2, illuminant);
        }

        #endregion
    }
}
