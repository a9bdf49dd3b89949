using System;

namespace ColorLibWrapper.ColorSpace
{
    /// <summary>
    /// Converts a 16-point reflectance curve (400 to 700 nm every 20 nm) to the 31-point form
    /// (400 to 700 nm every 10 nm): the measured points are kept and each 10 nm point between two of
    /// them is their linear mean.
    /// </summary>
    public static class ReflectanceConversion
    {
        private const int Points16 = 16;

        public static double[] Interpolate16To32(double[] refls16)
        {
            if (refls16 == null || refls16.Length != Points16)
            {
                throw new ArgumentException("Expected " + Points16 + " reflectances", "refls16");
            }
            var refls31 = new double[2 * Points16 - 1];
            for (var i = 0; i < Points16; i++)
            {
                refls31[2 * i] = refls16[i];
                if (i < Points16 - 1)
                {
                    refls31[2 * i + 1] = (refls16[i] + refls16[i + 1]) / 2.0;
                }
            }
            return refls31;
        }

        public static float[] Interpolate16To32AsFloat(double[] refls16)
        {
            return Array.ConvertAll(Interpolate16To32(refls16), r => (float) r);
        }
    }
}
