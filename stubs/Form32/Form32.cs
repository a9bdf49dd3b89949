// Stand-in for the Form32 DLL (the 703 formulation engine, an unmanaged library that cannot be
// had). It reads the INI files Form32Factory writes into the formulation directory, fits
// formulas with the Kubelka-Munk model of stubs/GMMathEngine/KubelkaMunk.cs (16 points, 400 to
// 700 nm) from the colorants and bases of the colorant file ([Colorant] blocks with ID, K, S; a
// base has Base=<number> and Fill=<percent of the can filled with base>, 90 when absent), and
// writes results.ini in the schema Form32ResultsParser reads. MAXMIN.INI, SORT.INI and
// cgtrist.ini are not read. Returns a Form32Engine status code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Formulation.FensaRel;
using SoldaTix;
using SoldaTix.Formulation;

namespace Formulation.Formulation703
{
    public class Form32 : IForm32
    {
        // A formula is offered only when its colour difference under the primary light is below
        // this; a correction is refused when mistint and target are closer than TooCloseDE.
        private const double MaxDE = 5.0;
        private const double TooCloseDE = 0.3;
        private const double DefaultFill = 90;

        private class Formula
        {
            public KMComponent Base;
            public List<KMComponent> Colorants;
            public int[] Shots;
            public double Volume;
            public double[] DEs;
            public double[] Lab;
            public double Rating;
        }

        public int Formulate32(string formulationPath)
        {
            var choices = new INIReader(Path.Combine(formulationPath, Form32Factory.ChoicesIni));
            var config = new INIReader(Path.Combine(formulationPath, Form32Factory.ConfigIni));
            var form = new INIReader(Path.Combine(formulationPath, Form32Factory.FormIni));
            var colorantFile = choices.ReadString("Choices", "Colorant file");
            var components = KMComponent.Load(Path.Combine(formulationPath, colorantFile));
            int shotSize = Math.Max(config.ReadInt("Config", "Shot size"), 1);
            var outOfStock = config.ReadString("Config", "Out of stock").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            var canVolume = ReadCanVolume(formulationPath, choices.ReadInt("Choices", "Can"));
            var primary = PrimaryLight((EMatchriteIlluminant)choices.ReadInt("Choices", "Illuminant"));
            var weights = ReadWeights(formulationPath, primary);
            int baseNumber = choices.ReadInt("Choices", "Base");
            var bases = components.Where(c => c.IsBase && (baseNumber == 0 || c.BaseNumber == baseNumber)).ToList();
            var colorants = components.Where(c => !c.IsBase).ToList();
            var inStock = colorants.Where(c => !outOfStock.Any(o => o.Trim().Equals(c.Name, StringComparison.OrdinalIgnoreCase))).ToList();
            int maxColorants = form.ReadInt("Form", "Max colorants");
            int maxFormulas = form.ReadInt("Form", "Max formulas");
            if (canVolume <= 0 || bases.Count == 0 || weights == null)
            {
                return Form32Engine.StatusNoFormula;
            }

            bool correction = File.Exists(Path.Combine(formulationPath, Form32Factory.TargetIni));
            var target = ReadReflectances(Path.Combine(formulationPath, correction ? Form32Factory.TargetIni : Form32Factory.ReflsIni));
            double[] mistint = correction ? ReadReflectances(Path.Combine(formulationPath, Form32Factory.MistintIni)) : null;
            if (correction && KubelkaMunk.DeltaE(KubelkaMunk.Lab(mistint, weights[0]), KubelkaMunk.Lab(target, weights[0])) < TooCloseDE)
            {
                return Form32Engine.StatusColorsTooClose;
            }

            bool tooMuchColorant;
            var formulas = Search(target, mistint, weights, bases, inStock, canVolume, shotSize, maxColorants, out tooMuchColorant);
            if (formulas.Count == 0)
            {
                if (correction) return Form32Engine.StatusNoCorrection;
                if (tooMuchColorant) return Form32Engine.StatusCantFitInCan;
                bool withAll;
                if (inStock.Count < colorants.Count && Search(target, null, weights, bases, colorants, canVolume, shotSize, maxColorants, out withAll).Count > 0)
                {
                    return Form32Engine.StatusOutOfStock;
                }
                return Form32Engine.StatusNoFormula;
            }

            // One base per result: the base of the best formula.
            var best = formulas.OrderBy(f => f.Rating).ToList();
            var chosen = best.Where(f => f.Base == best[0].Base).Take(maxFormulas > 0 ? maxFormulas : 10).ToList();
            WriteResults(formulationPath, correction, colorantFile, chosen, KubelkaMunk.Lab(target, weights[0]), primary, shotSize);
            return Form32Engine.StatusOk;
        }

        /// <summary>No caller in the tree; the compressed colorant format is unknown.</summary>
        public int DecompressColorantXCCFile(string sourcePath, string destinationPath)
        {
            throw new NotSupportedException("The Form32 stand-in does not read compressed colorant files");
        }

        /// <summary>
        /// Every base and combination of up to maxColorants colorants: the fitted amounts are
        /// rounded to whole shots for the can, then scored again. A match keeps the base at
        /// amount 1 with the colorants within the can's free space; a correction adds colorants
        /// to the mistint (which scatters like the base) within the same free space.
        /// </summary>
        private static List<Formula> Search(double[] target, double[] mistint, List<double[]> weights, List<KMComponent> bases,
            List<KMComponent> colorants, double canVolume, int shotSize, int maxColorants, out bool tooMuchColorant)
        {
            tooMuchColorant = false;
            var formulas = new List<Formula>();
            double mistintDE = mistint == null ? double.MaxValue : KubelkaMunk.DeltaE(KubelkaMunk.Lab(mistint, weights[0]), KubelkaMunk.Lab(target, weights[0]));
            foreach (var b in bases)
            {
                double fill = (b.Fill > 0 ? b.Fill : DefaultFill) / 100;
                double maxTotal = (1 - fill) / fill;
                var fixedK = mistint == null ? b.K : mistint.Select((r, w) => KubelkaMunk.KOverS(r) * b.S[w]).ToArray();
                foreach (var combo in KubelkaMunk.Combinations(colorants, Math.Max(maxColorants, 1)))
                {
                    var ks = combo.Select(c => c.K).ToList();
                    var ss = combo.Select(c => c.S).ToList();
                    var upper = Enumerable.Repeat(double.MaxValue, combo.Count).ToArray();
                    var x = KubelkaMunk.Fit(target, weights, fixedK, b.S, ks, ss, new double[combo.Count], upper, double.MaxValue);
                    if (x == null) continue;
                    // Paint of the can volume: base (or mistint) 1 part, colorant x parts each.
                    double scale = mistint == null ? canVolume / (1 + x.Sum()) : canVolume;
                    var shots = x.Select(v => (int)Math.Round(v * scale * shotSize)).ToArray();
                    if (shots.Any(s => s == 0)) continue;
                    var amounts = shots.Select(s => s / (double)shotSize / scale).ToArray();
                    var refl = KubelkaMunk.Mix(fixedK, b.S, ks, ss, amounts);
                    var des = weights.Select(w => KubelkaMunk.DeltaE(KubelkaMunk.Lab(refl, w), KubelkaMunk.Lab(target, w))).ToArray();
                    if (des[0] >= MaxDE || des[0] >= mistintDE) continue;
                    if (amounts.Sum() > maxTotal + 1e-9)
                    {
                        tooMuchColorant = true;
                        continue;
                    }
                    formulas.Add(new Formula
                    {
                        Base = b, Colorants = combo, Shots = shots, DEs = des, Lab = KubelkaMunk.Lab(refl, weights[0]),
                        Volume = mistint == null ? canVolume : canVolume + shots.Sum() / (double)shotSize,
                        Rating = des[0] + 0.25 * des.Skip(1).Sum()
                    });
                }
            }
            return formulas;
        }

        private static void WriteResults(string formulationPath, bool correction, string colorantFile, List<Formula> formulas, double[] targetLab, string primary, int shotSize)
        {
            var now = DateTime.Now;
            var b = formulas[0].Base;
            var lines = new List<string>
            {
                "[Info]", "Type=" + (correction ? "Correction" : "Color Match"), "XC file name=" + colorantFile,
                "Base name=" + b.Name, "Base number=" + b.BaseNumber, "Base type=Opaque", "White top up=off", "Colored top up=off",
                "Effective shot size=" + shotSize, "Primary illuminate=" + primary,
                "Date=" + now.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture), "Time=" + now.ToString("HH:mm:ss", CultureInfo.InvariantCulture),
                "L=" + Num(targetLab[0]), "a=" + Num(targetLab[1]), "b=" + Num(targetLab[2]), "Number of formulas=" + formulas.Count
            };
            for (int i = 0; i < formulas.Count; i++)
            {
                var f = formulas[i];
                lines.Add(string.Format("[Formula {0}]", i + 1));
                lines.Add("L=" + Num(f.Lab[0]));
                lines.Add("a=" + Num(f.Lab[1]));
                lines.Add("b=" + Num(f.Lab[2]));
                lines.Add("Volume=" + Num(f.Volume));
                lines.Add("Formula Category=0");
                lines.Add("Match Rating=" + Num(f.Rating * 4));
                for (int d = 0; d < 3; d++) lines.Add(string.Format("Real DE{0}={1}", d + 1, Num(d < f.DEs.Length ? f.DEs[d] : 0)));
                lines.Add("Number of pigments=" + f.Colorants.Count);
                for (int p = 0; p < f.Colorants.Count; p++)
                {
                    lines.Add(string.Format("Pigment #{0} name={1}", p + 1, f.Colorants[p].Name));
                    lines.Add(string.Format("Pigment #{0} ounces={1}", p + 1, f.Shots[p] / shotSize));
                    lines.Add(string.Format("Pigment #{0} shots={1}", p + 1, f.Shots[p] % shotSize));
                }
            }
            File.WriteAllLines(Path.Combine(formulationPath, Form32Factory.ResultsIni), lines);
        }

        private static string Num(double value)
        {
            return value.ToString("0.####", CultureInfo.InvariantCulture);
        }

        private static string PrimaryLight(EMatchriteIlluminant illuminant)
        {
            switch (illuminant)
            {
                case EMatchriteIlluminant.Incandescent:
                case EMatchriteIlluminant.A:
                    return "Incandescent";
                case EMatchriteIlluminant.Fluorescent:
                case EMatchriteIlluminant.F02:
                case EMatchriteIlluminant.TL84:
                    return "Fluorescent";
                default:
                    return "Daylight";
            }
        }

        /// <summary>The three lights of trist.ini, the primary first; null when it is missing.</summary>
        private static List<double[]> ReadWeights(string formulationPath, string primary)
        {
            var path = Path.Combine(formulationPath, Form32Factory.TristIni);
            if (!File.Exists(path)) return null;
            var ini = new INIReader(path);
            return new[] { primary }.Concat(new[] { "Daylight", "Incandescent", "Fluorescent" }.Where(l => l != primary))
                .Select(light => "XYZ".SelectMany(row => KMComponent.ParseList(ini.ReadString(light, row.ToString()))).ToArray())
                .ToList();
        }

        private static double ReadCanVolume(string formulationPath, int canNumber)
        {
            var ini = new INIReader(Path.Combine(formulationPath, Form32Factory.CanSizeIni));
            var value = ini.ReadString("Can Sizes", "Can" + canNumber);
            return value.Contains(',') ? KMComponent.ParseNumber(value.Substring(value.LastIndexOf(',') + 1)) : 0;
        }

        /// <summary>Reflectances in percent in the file, as fractions here.</summary>
        private static double[] ReadReflectances(string path)
        {
            var ini = new INIReader(path);
            int count = ini.ReadInt("Reflectance", "Count");
            return Enumerable.Range(1, count).Select(i => ini.ReadDoubleEnglish("Reflectance", "R" + i) / 100).ToArray();
        }
    }
}
