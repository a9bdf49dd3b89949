// Stand-in code (not the engine maker's): the colour mixing model shared by the two formulation
// engine stand-ins (GMMathEngineWrapper for 903, Form32 for 703). Two-constant Kubelka-Munk:
// each component has an absorption K and a scattering S per wavelength for a unit amount; a
// mixture has K = sum(c*K), S = sum(c*S) and the reflectance of an opaque layer
// R = 1 + K/S - sqrt((K/S)^2 + 2 K/S). Amounts are fitted so the CIELAB of the mixture under the
// given tristimulus weights matches the target.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Formulation.FensaRel
{
    /// <summary>One colorant or base read from a colorant file: [Colorant] blocks with ID,
    /// IDNumber, K=..., S=... (one value a wavelength), optional Cost, Density and Base.</summary>
    internal class KMComponent
    {
        public string Name;
        public int Id;
        public double[] K;
        public double[] S;
        public double Cost = 1;
        public double Density = 1;
        public short PaintId;
        public bool IsBase;
        public int BaseNumber;
        public double Fill = -1;

        /// <summary>Reads the [Colorant] blocks of a colorant file. A block followed by a section
        /// with CAN rows, or with a Base= key, is a base. Blocks without K and S are skipped.</summary>
        public static List<KMComponent> Load(string path)
        {
            var all = new List<KMComponent>();
            KMComponent current = null;
            bool inColorant = false;
            foreach (var raw in File.ReadAllLines(path))
            {
                var line = raw.Trim();
                if (line.Length == 0) continue;
                if (!line.Contains('='))
                {
                    inColorant = line == "[Colorant]";
                    if (inColorant) all.Add(current = new KMComponent());
                    continue;
                }
                var key = line.Substring(0, line.IndexOf('=')).Trim();
                var value = line.Substring(line.IndexOf('=') + 1).Trim();
                if (!inColorant)
                {
                    if (current != null && key.StartsWith("CAN")) current.IsBase = true;
                    continue;
                }
                switch (key)
                {
                    case "ID": current.Name = value; break;
                    case "IDNumber": current.Id = int.Parse(value, CultureInfo.InvariantCulture); break;
                    case "K": current.K = ParseList(value); break;
                    case "S": current.S = ParseList(value); break;
                    case "Cost": current.Cost = ParseNumber(value); break;
                    case "Density": current.Density = ParseNumber(value); break;
                    case "Fill": current.Fill = ParseNumber(value); break;
                    case "Base":
                        current.IsBase = true;
                        current.BaseNumber = (int)ParseNumber(value);
                        break;
                }
            }
            var usable = all.Where(c => c.Name != null && c.K != null && c.S != null && c.K.Length == c.S.Length).ToList();
            usable.ForEach(c => c.PaintId = (short)c.Id);
            return usable;
        }

        public static double ParseNumber(string text)
        {
            return double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        public static double[] ParseList(string text)
        {
            return text.Split(',').Select(v => ParseNumber(v.Trim())).ToArray();
        }
    }

    /// <summary>A mixture: the components and their amounts (any scale; only ratios count).</summary>
    internal static class KubelkaMunk
    {
        public static double[] Reflectance(IList<double[]> k, IList<double[]> s, IList<double> amounts)
        {
            int n = k[0].Length;
            var r = new double[n];
            for (int w = 0; w < n; w++)
            {
                double kk = 0, ss = 0;
                for (int j = 0; j < k.Count; j++)
                {
                    kk += amounts[j] * k[j][w];
                    ss += amounts[j] * s[j][w];
                }
                double q = kk / Math.Max(ss, 1e-12);
                r[w] = 1 + q - Math.Sqrt(q * q + 2 * q);
            }
            return r;
        }

        /// <summary>K/S of a measured reflectance (fraction 0..1).</summary>
        public static double KOverS(double r)
        {
            r = Math.Min(Math.Max(r, 1e-4), 0.9999);
            return (1 - r) * (1 - r) / (2 * r);
        }

        /// <summary>CIELAB of a reflectance (fraction) under weights laid out as three rows of n
        /// values (X, then Y, then Z), the white point being the sums of the rows.</summary>
        public static double[] Lab(double[] refl, double[] weights)
        {
            int n = refl.Length;
            var xyz = new double[3];
            var white = new double[3];
            for (int row = 0; row < 3; row++)
            {
                for (int w = 0; w < n; w++)
                {
                    xyz[row] += refl[w] * weights[row * n + w];
                    white[row] += weights[row * n + w];
                }
            }
            double fx = F(xyz[0] / white[0]), fy = F(xyz[1] / white[1]), fz = F(xyz[2] / white[2]);
            return new[] { 116 * fy - 16, 500 * (fx - fy), 200 * (fy - fz) };
        }

        private static double F(double t)
        {
            return t > 216.0 / 24389 ? Math.Pow(t, 1.0 / 3) : (24389.0 / 27 * t + 16) / 116;
        }

        public static double DeltaE(double[] lab1, double[] lab2)
        {
            return Math.Sqrt(Sq(lab1[0] - lab2[0]) + Sq(lab1[1] - lab2[1]) + Sq(lab1[2] - lab2[2]));
        }

        private static double Sq(double x)
        {
            return x * x;
        }

        /// <summary>
        /// Fits the amounts of the free components added to a fixed part. fixedK/fixedS is the
        /// part whose amount is 1 (null when there is none); the free amounts x (>= 0) are found so
        /// that the mixture's Lab under the first weight table matches the target (the other tables
        /// count a tenth). The free amounts are kept within [lower, upper] and their total below
        /// maxTotal. Returns null when the start point needs a negative amount of any component
        /// (a smaller combination then fits at least as well).
        /// </summary>
        public static double[] Fit(double[] targetRefl, IList<double[]> weights, double[] fixedK, double[] fixedS,
            IList<double[]> k, IList<double[]> s, double[] lower, double[] upper, double maxTotal)
        {
            int m = k.Count, n = targetRefl.Length;
            // Start: linear least squares in K/S space, K_mix - t*S_mix = 0 at each wavelength,
            // weighted by the eye's sensitivity (the Y row of the first table).
            var a = new double[m, m];
            var b = new double[m];
            for (int w = 0; w < n; w++)
            {
                double t = KOverS(targetRefl[w]);
                double weight = weights[0][n + w] + 0.1;
                double r0 = fixedK == null ? 0 : fixedK[w] - t * fixedS[w];
                for (int i = 0; i < m; i++)
                {
                    double ci = k[i][w] - t * s[i][w];
                    b[i] -= weight * ci * r0;
                    for (int j = 0; j < m; j++) a[i, j] += weight * ci * (k[j][w] - t * s[j][w]);
                }
            }
            var x = Solve(a, b);
            if (x == null || x.Any(v => v < 0 || double.IsNaN(v))) return null;
            Clamp(x, lower, upper, maxTotal);

            var targetLabs = weights.Select(wt => Lab(targetRefl, wt)).ToList();
            Func<double[], double[]> residuals = amounts =>
            {
                var refl = Mix(fixedK, fixedS, k, s, amounts);
                var res = new List<double>();
                for (int i = 0; i < weights.Count; i++)
                {
                    var lab = Lab(refl, weights[i]);
                    double f = i == 0 ? 1 : 0.1;
                    for (int c = 0; c < 3; c++) res.Add(f * (lab[c] - targetLabs[i][c]));
                }
                return res.ToArray();
            };
            // Refinement: damped Gauss-Newton with a numeric Jacobian, projected onto the bounds.
            var r = residuals(x);
            double cost = r.Sum(v => v * v), mu = 1e-3;
            for (int iter = 0; iter < 40 && cost > 1e-10; iter++)
            {
                var jac = new double[r.Length, m];
                for (int j = 0; j < m; j++)
                {
                    var xp = (double[])x.Clone();
                    double h = Math.Max(Math.Abs(x[j]) * 1e-4, 1e-7);
                    xp[j] += h;
                    var rp = residuals(xp);
                    for (int i = 0; i < r.Length; i++) jac[i, j] = (rp[i] - r[i]) / h;
                }
                var jtj = new double[m, m];
                var jtr = new double[m];
                for (int i = 0; i < m; i++)
                {
                    for (int q = 0; q < r.Length; q++) jtr[i] -= jac[q, i] * r[q];
                    for (int j = 0; j < m; j++)
                        for (int q = 0; q < r.Length; q++) jtj[i, j] += jac[q, i] * jac[q, j];
                }
                bool improved = false;
                for (int tries = 0; tries < 8 && !improved; tries++)
                {
                    var damped = (double[,])jtj.Clone();
                    for (int i = 0; i < m; i++) damped[i, i] += mu * (jtj[i, i] + 1e-12);
                    var step = Solve(damped, jtr);
                    if (step == null) break;
                    var xn = x.Select((v, i) => v + step[i]).ToArray();
                    Clamp(xn, lower, upper, maxTotal);
                    var rn = residuals(xn);
                    double cn = rn.Sum(v => v * v);
                    if (cn < cost)
                    {
                        x = xn; r = rn; cost = cn; mu = Math.Max(mu / 4, 1e-9); improved = true;
                    }
                    else
                    {
                        mu *= 8;
                    }
                }
                if (!improved) break;
            }
            return x;
        }

        public static double[] Mix(double[] fixedK, double[] fixedS, IList<double[]> k, IList<double[]> s, double[] amounts)
        {
            var ks = new List<double[]>(k);
            var ss = new List<double[]>(s);
            var am = new List<double>(amounts);
            if (fixedK != null)
            {
                ks.Add(fixedK);
                ss.Add(fixedS);
                am.Add(1);
            }
            return Reflectance(ks, ss, am);
        }

        private static void Clamp(double[] x, double[] lower, double[] upper, double maxTotal)
        {
            for (int i = 0; i < x.Length; i++) x[i] = Math.Min(Math.Max(x[i], lower[i]), upper[i]);
            double total = x.Sum();
            if (total > maxTotal)
            {
                for (int i = 0; i < x.Length; i++) x[i] *= maxTotal / total;
            }
        }

        /// <summary>Gaussian elimination with partial pivoting; null when singular.</summary>
        public static double[] Solve(double[,] a, double[] b)
        {
            int n = b.Length;
            var m = (double[,])a.Clone();
            var v = (double[])b.Clone();
            for (int c = 0; c < n; c++)
            {
                int p = c;
                for (int r = c + 1; r < n; r++) if (Math.Abs(m[r, c]) > Math.Abs(m[p, c])) p = r;
                if (Math.Abs(m[p, c]) < 1e-18) return null;
                for (int j = 0; j < n; j++) { var t = m[c, j]; m[c, j] = m[p, j]; m[p, j] = t; }
                { var t = v[c]; v[c] = v[p]; v[p] = t; }
                for (int r = c + 1; r < n; r++)
                {
                    double f = m[r, c] / m[c, c];
                    for (int j = c; j < n; j++) m[r, j] -= f * m[c, j];
                    v[r] -= f * v[c];
                }
            }
            var x = new double[n];
            for (int r = n - 1; r >= 0; r--)
            {
                double sum = v[r];
                for (int j = r + 1; j < n; j++) sum -= m[r, j] * x[j];
                x[r] = sum / m[r, r];
            }
            return x;
        }

        /// <summary>All combinations of 1..maxSize items, smallest first.</summary>
        public static IEnumerable<List<T>> Combinations<T>(IList<T> items, int maxSize)
        {
            for (int size = 1; size <= Math.Min(maxSize, items.Count); size++)
            {
                foreach (var c in Combine(items, size, 0)) yield return c;
            }
        }

        private static IEnumerable<List<T>> Combine<T>(IList<T> items, int size, int start)
        {
            if (size == 0)
            {
                yield return new List<T>();
                yield break;
            }
            for (int i = start; i <= items.Count - size; i++)
            {
                foreach (var rest in Combine(items, size - 1, i + 1))
                {
                    rest.Insert(0, items[i]);
                    yield return rest;
                }
            }
        }
    }
}
