using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Tests.Formulation
{
    /// <summary>
    /// Test colorants and bases (absorption K and scattering S at 400..700 nm, 10 nm steps) and
    /// reflectances of their mixtures, for the colorant files the tests lay out.
    /// </summary>
    internal static class PaintSpectra
    {
        public class Component
        {
            public string Name;
            public double[] K;
            public double[] S;
        }

        private static double[] Curve(Func<double, double> f)
        {
            return Enumerable.Range(0, 31).Select(i => f(400 + 10 * i)).ToArray();
        }

        private static double Step(double wl, double from, double to, double at, double width)
        {
            return to + (from - to) / (1 + Math.Exp((wl - at) / width));
        }

        public static readonly Component White = new Component { Name = "WHITE", K = Curve(w => Step(w, 0.03, 0.004, 420, 8)), S = Curve(w => 1.0) };
        public static readonly Component Deep = new Component { Name = "DEEP", K = Curve(w => 0.01), S = Curve(w => 0.25) };
        public static readonly Component Black = new Component { Name = "BLK", K = Curve(w => 3.0), S = Curve(w => 0.1) };
        public static readonly Component Red = new Component { Name = "RED", K = Curve(w => Step(w, 4.0, 0.1, 590, 12)), S = Curve(w => 0.3) };
        public static readonly Component Yellow = new Component { Name = "YEL", K = Curve(w => Step(w, 3.0, 0.05, 500, 10)), S = Curve(w => 0.2) };
        public static readonly Component Blue = new Component { Name = "BLU", K = Curve(w => Step(w, 0.2, 3.0, 560, 15)), S = Curve(w => 0.1) };

        public static readonly Component[] Colorants = { Black, Red, Yellow, Blue };

        /// <summary>Reflectance in percent of an opaque layer of the mixture (amounts by part).</summary>
        public static double[] Mix(params Tuple<Component, double>[] parts)
        {
            return Enumerable.Range(0, 31).Select(w =>
            {
                double k = parts.Sum(p => p.Item2 * p.Item1.K[w]);
                double s = parts.Sum(p => p.Item2 * p.Item1.S[w]);
                double q = k / s;
                return 100 * (1 + q - Math.Sqrt(q * q + 2 * q));
            }).ToArray();
        }

        public static Tuple<Component, double> Part(Component c, double amount)
        {
            return Tuple.Create(c, amount);
        }

        /// <summary>K= and S= lines, every point or (for 16 points) every other one.</summary>
        public static IEnumerable<string> KSLines(Component c, bool sixteenPoints)
        {
            Func<double[], string> list = values => string.Join(",", values.Where((v, i) => !sixteenPoints || i % 2 == 0).Select(v => v.ToString("R", CultureInfo.InvariantCulture)));
            return new[] { "K=" + list(c.K), "S=" + list(c.S) };
        }
    }
}
