/*
 * Loads the whole file once in the constructor into a section-to-key-to-value map, and every read
 * afterwards is a lookup in that map, so later changes to the file are not seen. ReadInt and
 * ReadDoubleEnglish parse the text that ReadString returns, using the invariant culture.
 */
namespace SoldaTix
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;

    /// <summary>
    /// Reads a Windows-style INI file ([Section] lines, key=value lines, ';' comments). Section
    /// and key names ignore case; a missing value reads as "" or 0.
    /// </summary>
    public class INIReader
    {
        /// <summary>
        /// Duplicate section headers share one inner map, so their keys merge.
        /// </summary>
        private readonly Dictionary<string, Dictionary<string, string>> _sections =
            new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

        public INIReader(string path)
        {
            // Null until the first section header, so key lines above it are dropped.
            Dictionary<string, string> current = null;
            foreach (var rawLine in File.ReadAllLines(path))
            {
                var line = rawLine.Trim();
                if (line.Length == 0 || line.StartsWith(";"))
                {
                    continue;
                }
                // Both brackets are needed; a line like "[Main" falls through to the key=value
                // check.
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    var name = line.Substring(1, line.Length - 2).Trim();
                    if (!_sections.TryGetValue(name, out current))
                    {
                        current = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                        _sections.Add(name, current);
                    }
                    continue;
                }
                var pos = line.IndexOf('=');
                // pos <= 0 also drops lines with an empty key such as "=5".
                if (current == null || pos <= 0)
                {
                    continue;
                }
                var key = line.Substring(0, pos).Trim();
                // The first occurrence of a key in a section wins.
                if (!current.ContainsKey(key))
                {
                    // Only the first '=' splits, so "Path=a=b" stores key "Path" with value "a=b".
                    current.Add(key, line.Substring(pos + 1).Trim());
                }
            }
        }

        public string ReadString(string section, string key)
        {
            Dictionary<string, string> values;
            string value;
            if (_sections.TryGetValue(section, out values) && values.TryGetValue(key, out value))
            {
                return value;
            }
            return "";
        }

        public int ReadInt(string section, string key)
        {
            int value;
            // Empty or non-integer text gives 0, for example "12.5" or "1,000".
            return int.TryParse(ReadString(section, key), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
        }

        /// <summary>
        /// Reads a number written with a decimal point, whatever the current culture.
        /// </summary>
        public double ReadDoubleEnglish(string section, string key)
        {
            double value;
            // A comma is not a decimal separator here: "1,5" gives 0, while "1.5" and "2e3" parse.
            return double.TryParse(ReadString(section, key), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0;
        }
    }
}
