// Stand-in for the GM Math Engine and its managed binding (native DLLs in <cwd>\GMMathEngine\,
// which cannot be had). Only the members GMFormulationEngine calls. It reads the colorants and
// bases of the IFS file (K and S per wavelength in each [Colorant] block), and fits recipes with
// the Kubelka-Munk model of KubelkaMunk.cs: base plus up to three colorants for a match, the
// mistint (measured, or mixed from its recipe) plus up to three additions for a correction.
// Colour differences are CIELAB 1976 under the illuminant tables given by SetCustomIlluminant
// (the first one is primary).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Formulation.FensaRel
{
    public class GMMathEngineWrapper
    {
        // The engine's default number of colorants in one recipe, and how many recipes it returns.
        private const int MaxColorants = 3;
        private const int MaxRecipes = 10;
        private const int MistintPrefillId = 1;
        private const int Points = 31;

        private bool _created;
        private List<KMComponent> _components;
        private List<double[]> _weights;
        private KMComponent _base;
        private double _minQty;
        private double _maxQty;
        private double[] _target;
        private double[][] _mistint;
        private List<RecipeOut> _results = new List<RecipeOut>();

        public void CreateGMMathEngine(string dllFilesPath)
        {
            _created = true;
            _components = null;
            _weights = null;
            _base = null;
            _target = null;
            _mistint = null;
            _results = new List<RecipeOut>();
        }

        public void DestroyGMMathEngine()
        {
            _created = false;
            _components = null;
            _results = new List<RecipeOut>();
        }

        public bool LoadIFSFile(string ifsPath)
        {
            CheckCreated();
            if (!File.Exists(ifsPath)) return false;
            try
            {
                _components = KMComponent.Load(ifsPath);
            }
            catch (FormatException)
            {
                return false;
            }
            return _components.Count > 0 && _components.All(c => c.K.Length == Points);
        }

        /// <summary>Three rows of 93 values (X, Y, Z weights of 31 wavelengths); rows left at zero
        /// are unused.</summary>
        public void SetCustomIlluminant(double[,] table)
        {
            CheckCreated();
            _weights = new List<double[]>();
            for (int i = 0; i < table.GetLength(0); i++)
            {
                var row = Enumerable.Range(0, table.GetLength(1)).Select(j => table[i, j]).ToArray();
                if (row.Any(v => v != 0)) _weights.Add(row);
            }
        }

        /// <summary>The base of the next run and the bounds of its share of the recipe, in percent.</summary>
        public void SetBase(int baseId, double minQty, double maxQty)
        {
            _base = FindComponent(baseId);
            _minQty = minQty;
            _maxQty = maxQty;
        }

        public void GetColorant(int id, ref short paintId, ref double density, ref double cost, ref short isPaint)
        {
            var c = FindComponent(id);
            paintId = c.PaintId;
            density = c.Density;
            cost = c.Cost;
            isPaint = (short)(c.IsBase ? 1 : 0);
        }

        /// <summary>A colorant whose cost is 0 is left out of the runs (out of stock).</summary>
        public void SetColorant(int id, short paintId, double density, double cost, short isPaint)
        {
            var c = FindComponent(id);
            c.PaintId = paintId;
            c.Density = density;
            c.Cost = cost;
            c.IsBase = isPaint != 0;
        }

        /// <summary>Row 0 is the target reflectance as a fraction.</summary>
        public void SetReflectances(double[,] refl)
        {
            _target = Row(refl);
        }

        public void Formulate()
        {
            CheckReady();
            // The base amount is 1; the colorant amounts x give a base share of 1 / (1 + sum x).
            double maxTotal = _minQty > 0 ? 100 / _minQty - 1 : double.MaxValue;
            double minTotal = _maxQty > 0 && _maxQty < 100 ? 100 / _maxQty - 1 : 0;
            var recipes = new List<RecipeOut>();
            foreach (var combo in KubelkaMunk.Combinations(AvailableColorants(), MaxColorants))
            {
                var x = Fit(_base.K, _base.S, combo, maxTotal);
                if (x == null || x.Any(v => v < 1e-7) || x.Sum() < minTotal) continue;
                double total = 1 + x.Sum();
                var recipe = RecipeOut.Create();
                recipe.nPigmentIDs[0] = _base.Id;
                recipe.dPigmentQty[0] = 100 / total;
                for (int j = 0; j < combo.Count; j++)
                {
                    recipe.nPigmentIDs[j + 1] = combo[j].Id;
                    recipe.dPigmentQty[j + 1] = 100 * x[j] / total;
                }
                recipe.nNumberOfComponents = combo.Count + 1;
                recipe.dThickness = 1;
                Score(ref recipe, Synthesize(recipe));
                recipes.Add(recipe);
            }
            _results = recipes.OrderBy(r => r.dDE).Take(MaxRecipes).ToList();
        }

        /// <summary>
        /// Correction of a mistint (row 0 of mistintRefl, a fraction) towards the target: the
        /// mistint (amount 1, taken to scatter like the base) plus additions of the base and of up
        /// to three colorants, together at most maxPct percent of the corrected paint. The first
        /// result is the mistint itself (id 1, 100 %); the others are the corrections that come
        /// closer to the target, their amounts in percent of the mistint, the base addition in
        /// slot 0.
        /// </summary>
        public void Correct(double[,] mistintRefl, int n, double maxPct)
        {
            CheckReady();
            var mistint = Row(mistintRefl);
            var mistintS = _base.S;
            var mistintK = mistint.Select((r, w) => KubelkaMunk.KOverS(r) * mistintS[w]).ToArray();
            var additions = AvailableColorants();
            additions.Insert(0, _base);
            Correct(mistint, mistintK, mistintS, additions, maxPct);
        }

        /// <summary>Correction of the mistint recipe set by SetMistintRecipe; only colorants are
        /// added, as above.</summary>
        public void Correct(double maxPct)
        {
            if (_mistint == null) throw new InvalidOperationException("No mistint recipe set");
            CheckReady();
            Correct(_mistint[0], _mistint[1], _mistint[2], AvailableColorants(), maxPct);
        }

        private void Correct(double[] mistint, double[] mistintK, double[] mistintS, List<KMComponent> additions, double maxPct)
        {
            double p = maxPct / 100;
            double maxTotal = p >= 1 ? double.MaxValue : Math.Max(p, 0) / (1 - p);

            var prefill = RecipeOut.Create();
            prefill.nPigmentIDs[0] = MistintPrefillId;
            prefill.dPigmentQty[0] = 100;
            prefill.nNumberOfComponents = 1;
            prefill.dThickness = 1;
            Score(ref prefill, mistint);

            var corrections = new List<RecipeOut>();
            foreach (var combo in KubelkaMunk.Combinations(additions, MaxColorants))
            {
                var x = Fit(mistintK, mistintS, combo, maxTotal);
                if (x == null || x.Any(v => v < 1e-7)) continue;
                var recipe = RecipeOut.Create();
                recipe.nPigmentIDs[0] = MistintPrefillId;
                int slot = 1;
                for (int j = 0; j < combo.Count; j++)
                {
                    if (combo[j] == _base)
                    {
                        recipe.dPigmentQty[0] = 100 * x[j];
                        continue;
                    }
                    recipe.nPigmentIDs[slot] = combo[j].Id;
                    recipe.dPigmentQty[slot++] = 100 * x[j];
                }
                recipe.nNumberOfComponents = combo.Count + 1;
                recipe.dThickness = 1;
                var refl = KubelkaMunk.Mix(mistintK, mistintS, combo.Select(c => c.K).ToList(), combo.Select(c => c.S).ToList(), x);
                Score(ref recipe, refl);
                if (recipe.dDE < prefill.dDE) corrections.Add(recipe);
            }
            _results = new[] { prefill }.Concat(corrections.OrderBy(r => r.dDE).Take(MaxRecipes)).ToList();
        }

        /// <summary>The mistint of the next Correct(maxPct): slot 0 the prefill of the base, then
        /// the colorants, in percent. Its K and S are those of its components in its amounts, and
        /// its colour the one they predict.</summary>
        public void SetMistintRecipe(RecipeOut r)
        {
            var used = Enumerable.Range(0, r.nPigmentIDs.Length).Where(i => r.nPigmentIDs[i] != 0 && r.dPigmentQty[i] > 0).ToList();
            double total = used.Sum(i => r.dPigmentQty[i]);
            double[] k = new double[Points], s = new double[Points];
            foreach (var i in used)
            {
                var c = Component(r, i);
                for (int w = 0; w < Points; w++)
                {
                    k[w] += r.dPigmentQty[i] / total * c.K[w];
                    s[w] += r.dPigmentQty[i] / total * c.S[w];
                }
            }
            _mistint = new[] { KubelkaMunk.Reflectance(new[] { k }, new[] { s }, new[] { 1.0 }), k, s };
        }

        public RecipeOut[] GetResults()
        {
            return _results.ToArray();
        }

        /// <summary>Fills dSynthesizedSpectralData[0..30] with the reflectance (fraction) of the
        /// recipe's components in its amounts.</summary>
        public void Synthesize(ref RecipeOut r)
        {
            var refl = Synthesize(r);
            Array.Copy(refl, r.dSynthesizedSpectralData, Points);
        }

        private double[] Synthesize(RecipeOut r)
        {
            var used = Enumerable.Range(0, r.nPigmentIDs.Length).Where(i => r.nPigmentIDs[i] != 0 && r.dPigmentQty[i] > 0).ToList();
            var comps = used.Select(i => Component(r, i)).ToList();
            return KubelkaMunk.Reflectance(comps.Select(c => c.K).ToList(), comps.Select(c => c.S).ToList(), used.Select(i => r.dPigmentQty[i]).ToList());
        }

        /// <summary>Slot 0 of a recipe is the base of the run, also when it holds the prefill (id 1).</summary>
        private KMComponent Component(RecipeOut r, int slot)
        {
            return slot == 0 && _base != null ? _base : FindComponent(r.nPigmentIDs[slot]);
        }

        private double[] Fit(double[] fixedK, double[] fixedS, List<KMComponent> combo, double maxTotal)
        {
            var lower = new double[combo.Count];
            var upper = Enumerable.Repeat(double.MaxValue, combo.Count).ToArray();
            return KubelkaMunk.Fit(_target, _weights, fixedK, fixedS, combo.Select(c => c.K).ToList(), combo.Select(c => c.S).ToList(), lower, upper, maxTotal);
        }

        /// <summary>DE under the primary illuminant; M1 the largest DE under the others.</summary>
        private void Score(ref RecipeOut recipe, double[] refl)
        {
            var des = _weights.Select(w => KubelkaMunk.DeltaE(KubelkaMunk.Lab(refl, w), KubelkaMunk.Lab(_target, w))).ToList();
            recipe.dDE = des[0];
            recipe.dM1 = des.Skip(1).DefaultIfEmpty(0).Max();
            Array.Copy(refl, recipe.dSynthesizedSpectralData, Points);
        }

        private List<KMComponent> AvailableColorants()
        {
            return _components.Where(c => !c.IsBase && c.Cost > 0).ToList();
        }

        private KMComponent FindComponent(int id)
        {
            CheckCreated();
            var c = _components == null ? null : _components.FirstOrDefault(x => x.Id == id);
            if (c == null) throw new InvalidOperationException(string.Format("Colorant id [{0}] is not in the loaded IFS file", id));
            return c;
        }

        private static double[] Row(double[,] table)
        {
            return Enumerable.Range(0, Points).Select(w => table[0, w]).ToArray();
        }

        private void CheckCreated()
        {
            if (!_created) throw new InvalidOperationException("The GM math engine was not created");
        }

        private void CheckReady()
        {
            if (_components == null || _weights == null || _weights.Count == 0 || _base == null || _target == null)
            {
                throw new InvalidOperationException("The GM math engine needs an IFS file, illuminants, a base and a target first");
            }
        }
    }

    /// <summary>One recipe of the engine: component ids and amounts (slot 0 is the base or the
    /// prefill), its colour difference and metamerism, and its synthesized spectrum.</summary>
    public struct RecipeOut : IComparable
    {
        public double dDE;
        public double dM1;
        public int[] nPigmentIDs;
        public double[] dPigmentQty;
        public double[] dSynthesizedSpectralData;
        public int nNumberOfComponents;
        public double dThickness;

        public static RecipeOut Create()
        {
            return new RecipeOut { nPigmentIDs = new int[10], dPigmentQty = new double[10], dSynthesizedSpectralData = new double[62] };
        }

        public int CompareTo(object obj)
        {
            return dDE.CompareTo(((RecipeOut)obj).dDE);
        }
    }
}
