/*
 * Reads an INI-style text file in Windows-1252 into a map from (tinter section, can size, base
 * name) to an alternate base name. Lines in square brackets set the current tinter. Each "BASE="
 * line lists a base name followed by one alternate per can size, matched to the can-size list by
 * position. A missing file yields an empty map, and parsing happens once, in the constructor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using log4net;
using SoldaTix.CanSizes;

namespace WombatLegacy.Dao
{
    public class BaseTblParser
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(BaseTblParser));
        private const string NotApplicable = "n/a";
        private const string NotUsedPrefix = "no ";
        public BaseTblParser(string filePath, IList<ICanSize> canSizes)
        {
            AlternateBaseNames = LoadBaseNames(filePath, canSizes);
        }

        public Dictionary<BaseAltNameKey, string> AlternateBaseNames { get; private set; }

        private static Dictionary<BaseAltNameKey, string> LoadBaseNames(string filePath, IList<ICanSize> canSizes)
        {
            var altNames = new Dictionary<BaseAltNameKey, string>();

            if (File.Exists(filePath))
            {
                using (var reader = new StreamReader(filePath, Encoding.GetEncoding("Windows-1252"), false))
                {

                    // Lines before the first section header are keyed under an empty tinter name.
                    var tinterName = "";
                    var line = reader.ReadLine();
                    while (line != null)
                    {
                        if (line.StartsWith("[") && line.EndsWith("]"))
                        {
                            tinterName = line.Substring(1, line.Length - 2);
                        }
                        else if (line.StartsWith("BASE="))
                        {
                            var baseSection = line.Substring(5, line.Length - 5);
                            var baseAltNames = baseSection.Split(',');
                            var baseName = baseAltNames[0];
                            // Alternate i pairs with canSizes[i - 1]. For example, under [T1] the
                            // line "BASE=Deep,D1,n/a,D3" maps (T1, canSizes[0], Deep) to D1, skips
                            // n/a, and maps (T1, canSizes[2], Deep) to D3.
                            for (var i = 1; i < baseAltNames.Length; i++)
                            {
                                var baseAltName = baseAltNames[i];
                                if (IsValidBaseName(baseAltName))
                                {
                                    try
                                    {
                                        var baseAltNameKey = new BaseAltNameKey(tinterName, canSizes[i - 1], baseName);

                                        // When a key repeats, the first alternate read is kept and
                                        // later ones are dropped.
                                        if (!altNames.ContainsKey(baseAltNameKey))
                                        {
                                            altNames.Add(baseAltNameKey, baseAltName);
                                        }
                                    }
                                    catch (IndexOutOfRangeException iore)
                                    {
                                        // More alternates than can sizes makes the indexer throw.
                                        // The exception type depends on the IList implementation,
                                        // so both types are caught and the extra entry is skipped
                                        // with a warning.
                                        Log.Warn("Expected can size not found, not adding definition ", iore);
                                    }
                                    catch (ArgumentOutOfRangeException aore)
                                    {
                                        Log.Warn("Expected can size not found, not adding definition ", aore);
                                    }
                                }
                            }
                        }
                        line = reader.ReadLine();
                    } //while
                }
            }
            return altNames;
        }

        private static bool IsValidBaseName(string altBaseName)
        {
            // Rejects null or empty values, "n/a" in any case, and anything starting with "no " in
            // any case.
            return !string.IsNullOrEmpty(altBaseName) && !altBaseName.ToLower().Equals(NotApplicable) && !altBaseName.ToLower().StartsWith(NotUsedPrefix);
        }
    } //BaseTblParser
}
