/*
 * Produces each Form32 input in the job directory, one file per method, so the engine can call
 * them in its fixed order. Generated files are plain INI text written with File.WriteAllLines,
 * replacing any earlier version. Numbers that may carry decimals use the invariant culture.
 * Optional files are copied from the database directory when present, and otherwise deleted from
 * the job directory so no stale copy remains. The three tristimulus tables are resampled from 10
 * nm to 20 nm steps before being written.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Formulation.FensaRel;
using SoldaTix;
using SoldaTix.CanSizes;
using WombatLegacy.Dao;

namespace Formulation.Formulation703
{
    /// <summary>
    /// Writes the input files of one Form32 job into the formulation directory, as plain INI files:
    /// cansize.ini (the database's can sizes), form.ini (the search limits), the colorant file,
    /// MAXMIN.INI and SORT.INI (copied when the database has them), trist.ini and cgtrist.ini
    /// (16-point tristimulus weights for daylight, incandescent and fluorescent light),
    /// choices.ini, config.ini, and refls.ini or target.ini plus mistint.ini (16 reflectances in
    /// percent).
    /// </summary>
    public class Form32Factory : IForm32Factory
    {
        public const string CanSizeIni = "cansize.ini";
        public const string FormIni = "form.ini";
        public const string MaxMinIni = "MAXMIN.INI";
        public const string TristIni = "trist.ini";
        public const string CGTristIni = "cgtrist.ini";
        public const string SortIni = "SORT.INI";
        public const string ReflsIni = "refls.ini";
        public const string TargetIni = "target.ini";
        public const string MistintIni = "mistint.ini";
        public const string ChoicesIni = "choices.ini";
        public const string ConfigIni = "config.ini";
        public const string ResultsIni = "results.ini";

        // Search limits of Form32: colorants in one formula and formulas returned.
        private const int MaxColorants = 3;
        /// <summary>
        /// Both limits are written into form.ini.
        /// </summary>
        private const int MaxFormulas = 10;

        public void BuildCanSizeIniFile(string databasePath, string formulationPath)
        {
            // Count is written before the entries so the reader knows how many CanN lines follow.
            var cans = new DefaultCanSize(databasePath, new CanSizeIniFactory()).LoadDefaultCanSizes();
            var lines = new List<string> { "[Can Sizes]", "Count=" + cans.Count };
            foreach (var can in cans)
            {
                // Invariant culture keeps a decimal point in the volume whatever the machine's
                // locale: 0.5 is written as 0.5, never 0,5.
                lines.Add(string.Format(CultureInfo.InvariantCulture, "Can{0}={1},{2}", can.Number, can.Name, can.Volume));
            }
            File.WriteAllLines(Path.Combine(formulationPath, CanSizeIni), lines);
        }

        public void BuildFormIniFile(string databasePath, string formulationPath)
        {
            File.WriteAllLines(Path.Combine(formulationPath, FormIni), new[]
            {
                "[Form]", "Database=" + databasePath, "Max colorants=" + MaxColorants, "Max formulas=" + MaxFormulas
            });
        }

        public void CopyColorantFiles(string databasePath, string colorantFile, string formulationPath)
        {
            // Overwrites a copy left by an earlier job; unlike the optional files, a missing
            // colorant file makes File.Copy throw.
            File.Copy(Path.Combine(databasePath, colorantFile), Path.Combine(formulationPath, colorantFile), true);
        }

        public void CopyMaxMinFile(string databasePath, string formulationPath)
        {
            CopyIfPresent(databasePath, MaxMinIni, formulationPath);
        }

        public void BuildTristIniFile(string formulationPath)
        {
            WriteTristimulusWeights(Path.Combine(formulationPath, TristIni));
        }

        public void BuildCGTristIniFile(string formulationPath)
        {
            WriteTristimulusWeights(Path.Combine(formulationPath, CGTristIni));
        }

        public void CopySortIniFile(string databasePath, string formulationPath)
        {
            CopyIfPresent(databasePath, SortIni, formulationPath);
        }

        public void BuildReflsIniFile(double[] targetReflectances, string formulationPath)
        {
            WriteReflectances(targetReflectances, Path.Combine(formulationPath, ReflsIni));
        }

        public void BuildMistintIniFile(double[] mistintReflectances, string formulationPath)
        {
            WriteReflectances(mistintReflectances, Path.Combine(formulationPath, MistintIni));
        }

        public void BuildTargetIniFile(double[] targetReflectances, string formulationPath)
        {
            WriteReflectances(targetReflectances, Path.Combine(formulationPath, TargetIni));
        }

        public void BuildChoicesIni(string databasePath, string formulationDirectory, string colorantFile, int canSelectionIndex, int baseSelectionIndex, int illuminantSelectionIndex)
        {
            File.WriteAllLines(Path.Combine(formulationDirectory, ChoicesIni), new[]
            {
                "[Choices]", "Colorant file=" + colorantFile, "Can=" + canSelectionIndex, "Base=" + baseSelectionIndex,
                "Illuminant=" + illuminantSelectionIndex
            });
        }

        /// <summary>The shot size (shots per ounce) and the colorants the database marks out of stock.</summary>
        public void BuildConfigIni(string databasePath, string formulationDirectory, int shotSize)
        {
            // Out-of-stock colorants are joined with commas, so an empty list leaves nothing after
            // the equals sign.
            File.WriteAllLines(Path.Combine(formulationDirectory, ConfigIni), new[]
            {
                "[Config]", "Shot size=" + shotSize, "Out of stock=" + string.Join(",", FormulaDisplayParser.GetOutOfStockColorants(databasePath))
            });
        }

        public void RemoveReflIniFile(string formulationPath)
        {
            foreach (var file in new[] { ReflsIni, TargetIni, MistintIni, ResultsIni })
            {
                // File.Delete does not throw for a missing file, so this works in a fresh
                // directory, but the directory itself must already exist.
                File.Delete(Path.Combine(formulationPath, file));
            }
        }

        private static void CopyIfPresent(string databasePath, string fileName, string formulationPath)
        {
            var source = Path.Combine(databasePath, fileName);
            var destination = Path.Combine(formulationPath, fileName);
            if (File.Exists(source))
            {
                File.Copy(source, destination, true);
            }
            else
            {
                // Removing the job's copy when the database lacks the file stops one from an
                // earlier database being read.
                File.Delete(destination);
            }
        }

        private static void WriteReflectances(double[] reflectances, string path)
        {
            // Count is the array's own length; nothing here checks that it is 16.
            var lines = new List<string> { "[Reflectance]", "Count=" + reflectances.Length };
            // Keys are 1-based: the first value is written as R1.
            lines.AddRange(reflectances.Select((r, i) => string.Format(CultureInfo.InvariantCulture, "R{0}={1}", i + 1, r)));
            File.WriteAllLines(path, lines);
        }

        /// <summary>
        /// The 31-point (10 nm) weights of the 903 engine taken to 20 nm: each 16-point weight is
        /// its own wavelength's weight plus half of each neighbour's.
        /// </summary>
        private static void WriteTristimulusWeights(string path)
        {
            var lines = new List<string>();
            // Three illuminant/observer tables, each laid out as three runs of 31 values for X, Y
            // and Z.
            var tables = new[] { new { Name = "Daylight", Table = Illuminants.D65_10 }, new { Name = "Incandescent", Table = Illuminants.A_10 }, new { Name = "Fluorescent", Table = Illuminants.CWF_2 } };
            foreach (var t in tables)
            {
                lines.Add("[" + t.Name + "]");
                for (int row = 0; row < 3; row++)
                {
                    var w16 = new double[16];
                    for (int i = 0; i < 16; i++)
                    {
                        // Within a row, even offsets 0, 2 … 30 are the 20 nm points; for row 0, i
                        // = 1 gives j = 2 and the weight Table[2] + Table[1]/2 + Table[3]/2.
                        int j = row * 31 + 2 * i;
                        // The end points have one neighbour each: i = 0 skips the left half, and i
                        // = 15 (j = 30) skips the right, so each end weight gains only one
                        // half-weight.
                        w16[i] = t.Table[j] + (i > 0 ? t.Table[j - 1] / 2 : 0) + (i < 15 ? t.Table[j + 1] / 2 : 0);
                    }
                    // Indexing the string "XYZ" yields the key letter, and format "R" writes each
                    // double so it reads back exactly.
                    lines.Add("XYZ"[row] + "=" + string.Join(",", w16.Select(v => v.ToString("R", CultureInfo.InvariantCulture))));
                }
            }
            File.WriteAllLines(path, lines);
        }
    }
}
