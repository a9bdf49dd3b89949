/*
 * Reads a label definition file in INI style into a table of label orientation and size, keyed by
 * name. It then adds a fixed set of templates that the file did not define, and answers lookups
 * against that table. A section header starts a new label with landscape, 5040 by 1584 defaults.
 * The Orientation, Width and Height lines that follow overwrite those defaults. All parsing
 * happens once in the constructor. The lookup methods index the dictionary directly, so callers
 * should check LabelExists first.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Dymo
{
    public class DefinitionFileReader
        : IDefinitionFileReader
    {
        /// <summary>
        /// Keys are section names, compared case-sensitively. Values are mutable LabelInfo objects
        /// that the parser updates in place as property lines arrive.
        /// </summary>
        private readonly Dictionary<string, LabelInfo> _definitions;

        public DefinitionFileReader(string filename)
        {
            _definitions = new Dictionary<string, LabelInfo>();

            // Holds the current section name. Null means property lines are ignored: before the
            // first header, inside LABELS or Adjustments, or after a malformed header.
            string name = null;
            using (StreamReader sr = new StreamReader(filename))
            {
                string line;
                while ((line = sr.ReadLine()) != null)
                {
                    // Skips empty lines and lines starting with ';'. Lines are not trimmed, so a
                    // header with leading spaces is treated as a property line.
                    if ( (line.Length > 0) && (line[0] != ';') )
                    {
                        // looking for name
                        if (line[0] == '[' )
                        {
                            name = null;
                            // Requires a name of at least one character, so "[]" gives pos 1 and
                            // is rejected. For "[Address (30252)]", pos is 16 and Substring(1, 15)
                            // yields "Address (30252)".
                            int pos = line.IndexOf(']');
                            if (pos >= 2)
                            {
                                name = line.Substring(1, pos-1);
                                if (name != "LABELS" && name != "Adjustments")
                                {
                                    // Add throws on a repeated section name, which aborts the
                                    // constructor. The defaults stand until property lines replace
                                    // them.
                                    _definitions.Add(name, new LabelInfo(Orientation.Landscape, 5040, 1584));
                                }
                                else
                                {
                                    // These two sections are not labels, so their properties are
                                    // skipped.
                                    name = null;
                                }
                            }
                        }
                        // looking for properties
                        else if (name != null )
                        {
                            // pos > 0 requires a non-empty key. Lines without '=' are ignored, and
                            // the value is everything after the first '='.
                            int pos = line.IndexOf('=');
                            if (pos > 0)
                            {
                                string prop = line.Substring(0, pos).Trim();
                                if (prop == "Orientation")
                                {
                                    var label = _definitions[name];
                                    string value = line.Substring(pos + 1).Trim();
                                    // Any value other than exactly "Landscape" (case-sensitive,
                                    // after trimming) becomes Portrait.
                                    label.Orientation = value == "Landscape" ? Orientation.Landscape : Orientation.Portrait;
                                }
                                else if (prop == "Width")
                                {
                                    var label = _definitions[name];
                                    // An unparseable value resets the width to 5040 instead of
                                    // keeping an earlier value, so "Width=abc" gives 5040.
                                    label.Width = 5040; // default
                                    int tmpValue;
                                    if (int.TryParse(line.Substring(pos + 1).Trim(), out tmpValue))
                                    {
                                        label.Width = tmpValue;
                                    }
                                }
                                else if (prop == "Height")
                                {
                                    var label = _definitions[name];
                                    // As with Width, an unparseable height falls back to 1584.
                                    label.Height = 1584;    // default
                                    int tmpValue;
                                    if (int.TryParse(line.Substring(pos + 1).Trim(), out tmpValue))
                                    {
                                        label.Height = tmpValue;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Runs after the file is read, so a definition in the file takes precedence over a
            // built-in template with the same name.
            AddMissingKnownTemplates();
        }

        /// <summary>
        /// Adds each built-in template only when its name is absent, leaving entries from the file
        /// unchanged.
        /// </summary>
        private void AddMissingKnownTemplates()
        {
            if (!_definitions.ContainsKey("Diskette, Portrait (99015)"))
            {
                _definitions.Add("Diskette, Portrait (99015)", new LabelInfo(Orientation.Portrait, 3060, 3960));
            }
            if (!_definitions.ContainsKey("Diskette (30258)"))
            {
                _definitions.Add("Diskette (30258)", new LabelInfo(Orientation.Landscape, 3960, 3060));
            }
            if (!_definitions.ContainsKey("Address (30252)"))
            {
                _definitions.Add("Address (30252)", new LabelInfo(Orientation.Landscape, 5040, 1581));  
            }
            // Define some small sized templates
            if (!_definitions.ContainsKey("Catalog 30859"))
            {
                _definitions.Add("Catalog 30859", new LabelInfo(Orientation.Landscape, 4750, 3350));
            }
            if (!_definitions.ContainsKey("Catalog 30859 (Portrait)"))
            {
                _definitions.Add("Catalog 30859 (Portrait)", new LabelInfo(Orientation.Portrait, 3350, 4750));
            }
        }

        public bool LabelExists(string name)
        {
            return _definitions.ContainsKey(name);
        }

        public Orientation GetOrientation(string name)
        {
            // Throws KeyNotFoundException for an unknown name, as do GetWidth and GetHeight.
            return _definitions[name].Orientation;
        }

        public int GetWidth(string name)
        {
            return _definitions[name].Width;
        }

        public int GetHeight(string name)
        {
            return _definitions[name].Height;
        }

        public string[] LabelNames
        {
            get
            {
                // Returns a fresh copy on each call, so changing the array does not affect the
                // table. The order follows dictionary enumeration.
                string[] results = new string[_definitions.Keys.Count];
                _definitions.Keys.CopyTo(results, 0);
                return results;
            }
        }
    }
}
