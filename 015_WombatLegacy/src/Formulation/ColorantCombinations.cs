using System.Collections.Generic;
using System.Xml.Linq;
using System.Linq;
using System.IO;
using log4net;

namespace WombatLegacy.Formulation
{
    /// <summary>
    /// Reads combinations.xml from the paint database folder. Each Set method reloads the file on
    /// its own, and a missing file leaves the current value untouched.
    /// </summary>
    public class ColorantCombinations : IColorantCombinations
    {
        /// <summary>
        /// Keyed by table name; the inner key is the position of each ArrayOfString in that table,
        /// starting at 0.
        /// </summary>
        private IDictionary<string, Dictionary<int, List<string>>> _avoidColorantCombinations;
        private IDictionary<string, Dictionary<int, List<string>>> _noColorantCombinations;
        private readonly List<string> _baseAssignments;
        private readonly List<string> _availableBases;
        private string _avoidMessage;
        private string _noMessage;
        private bool _displayAvoidMessage;
        private bool _displayNoMessage;
        private readonly string _combinationsFile;

        public ColorantCombinations()
        {
            _avoidColorantCombinations = new Dictionary<string, Dictionary<int, List<string>>>();
            _noColorantCombinations = new Dictionary<string, Dictionary<int, List<string>>>();
            _baseAssignments = new List<string>();
            _availableBases = new List<string>();
            _avoidMessage = string.Empty;
            _noMessage = string.Empty;
            _displayAvoidMessage = false;
            _displayNoMessage = false;
            _combinationsFile = "combinations.xml";
        }

        /// <summary>
        /// Returns the Avoid Colorant Combinations dictionary.
        /// </summary>
        /// <returns>
        /// The Avoid Colorant Combinations dictionary.
        /// </returns>
        public IDictionary<string, Dictionary<int, List<string>>> GetAvoidColorantCombinations()
        {
            return _avoidColorantCombinations;
        }

        /// <summary>
        /// Sets the Avoid Colorant Combinations dictionary.
        /// </summary>
        public void SetAvoidColorantCombinations(string paintDatabasePath)
        {
            // Replaces the whole dictionary; with no file present it becomes empty rather than
            // keeping the old rules.
            _avoidColorantCombinations = ParseColorantValues(paintDatabasePath, "AvoidFormulas");
        }

        /// <summary>
        /// Returns the No Colorant Combinations dictionary.
        /// </summary>
        /// <returns>
        /// The No Colorant Combinations dictionary.
        /// </returns>
        public IDictionary<string, Dictionary<int, List<string>>> GetNoColorantCombinations()
        {
            return _noColorantCombinations;
        }

        /// <summary>
        /// Sets the No Colorant Combinations dictionary.
        /// </summary>
        public void SetNoColorantCombinations(string paintDatabasePath)
        {
            _noColorantCombinations = ParseColorantValues(paintDatabasePath, "NoFormulas");
        }

        /// <summary>
        /// Returns the Base Assignments list.
        /// </summary>
        /// <returns>
        /// The Base Assignments list.
        /// </returns>
        public List<string> GetBaseAssignments()
        {
            return _baseAssignments;
        }

        /// <summary>
        /// Sets the Base Assignments list.
        /// </summary>
        public void SetBaseAssignments(string paintDatabasePath)
        {
            // Unlike the combination dictionaries, this list is appended to, so calling it twice
            // adds each entry twice.
            var path = Path.Combine(paintDatabasePath, _combinationsFile);

            if (File.Exists(path))
            {
                var xdoc = XDocument.Load(path);
                // A file without a BaseAssignments element throws a NullReferenceException here.
                var assignments = xdoc.Root.Element("BaseAssignments").Elements("string");
                foreach (var assignment in assignments)
                {
                    _baseAssignments.Add(assignment.Value);
                }
            }
        }

        /// <summary>
        /// Returns the Available Bases list.
        /// </summary>
        /// <returns>
        /// The Available Bases list.
        /// </returns>
        public List<string> GetAvailableBases()
        {
            return _availableBases;
        }

        /// <summary>
        /// Sets the Available Bases list.
        /// </summary>
        public void SetAvailableBases(string paintDatabasePath)
        {
            // Appends as well; repeated calls duplicate entries.
            var path = Path.Combine(paintDatabasePath, _combinationsFile);

            if (File.Exists(path))
            {
                var xdoc = XDocument.Load(path);
                var bases = xdoc.Root.Element("AvailableBases").Elements("string");
                foreach (var availableBase in bases)
                {
                    _availableBases.Add(availableBase.Value);
                }
            }
        }

        /// <summary>
        /// Returns the Avoid Message string.
        /// </summary>
        /// <returns>
        /// The Avoid Message string.
        /// </returns>
        public string GetAvoidMessage()
        {
            return _avoidMessage;
        }

        /// <summary>
        /// Sets the Avoid Message string.
        /// </summary>
        public void SetAvoidMessage(string paintDatabasePath)
        {
            var path = Path.Combine(paintDatabasePath, _combinationsFile);

            if (File.Exists(path))
            {
                var xdoc = XDocument.Load(path);
                // Throws if Messages or AvoidMessage is absent from the file.
                var message = xdoc.Root.Element("Messages").Element("AvoidMessage");

                _avoidMessage = message.Value;
            }
        }

        /// <summary>
        /// Returns the No Message string.
        /// </summary>
        /// <returns>
        /// The No Message string.
        /// </returns>
        public string GetNoMessage()
        {
            return _noMessage;
        }

        /// <summary>
        /// Sets the No Message string.
        /// </summary>
        public void SetNoMessage(string paintDatabasePath)
        {
            var path = Path.Combine(paintDatabasePath, _combinationsFile);

            if (File.Exists(path))
            {
                var xdoc = XDocument.Load(path);
                var message = xdoc.Root.Element("Messages").Element("NoMessage");

                _noMessage = message.Value;
            }
        }

        /// <summary>
        /// Returns the display avoid message flag.
        /// </summary>
        /// <returns>
        /// The display avoid message flag.
        /// </returns>
        public bool GetDisplayAvoidMessage()
        {
            return _displayAvoidMessage;
        }

        /// <summary>
        /// Sets the display avoid message flag using the string from combinations.xml.
        /// </summary>
        public void SetDisplayAvoidMessage(string paintDatabasePath)
        {
            var path = Path.Combine(paintDatabasePath, _combinationsFile);

            if (File.Exists(path))
            {
                var xdoc = XDocument.Load(path);
                var active = xdoc.Root.Element("Messages").Element("AvoidActive");

                var activeString = active.Value;

                // Case-sensitive: only "true" or "false" change the flag; any other text such as
                // "True" keeps the earlier value.
                if (activeString.Equals("true"))
                {
                    _displayAvoidMessage = true;
                }
                else if (activeString.Equals("false"))
                {
                    _displayAvoidMessage = false;
                }
            }
        }

        /// <summary>
        /// Returns the display no message flag.
        /// </summary>
        /// <returns>
        /// The display no message flag.
        /// </returns>
        public bool GetDisplayNoMessage()
        {
            return _displayNoMessage;
        }

        /// <summary>
        /// Sets the display no message flag using the string from combinations.xml.
        /// </summary>
        public void SetDisplayNoMessage(string paintDatabasePath)
        {
            var path = Path.Combine(paintDatabasePath, _combinationsFile);

            if (File.Exists(path))
            {
                var xdoc = XDocument.Load(path);
                var active = xdoc.Root.Element("Messages").Element("NoActive");

                var activeString = active.Value;

                // Same rule as the avoid flag: text other than exact "true" or "false" leaves the
                // flag as it was.
                if (activeString.Equals("true"))
                {
                    _displayNoMessage = true;
                }
                else if (activeString.Equals("false"))
                {
                    _displayNoMessage = false;
                }
            }
        }

        /// <summary>
        /// Parses the xml and gets the colorant values for the AvoidFormulas or NoFormulas.
        /// </summary>
        /// <returns>The colorant values in the form of a nested dictionary keyed on the colorant list name.</returns>
        private IDictionary<string, Dictionary<int, List<string>>> ParseColorantValues(string paintDatabasePath, string formulaAction)
        {
            IDictionary<string, Dictionary<int, List<string>>> colList = new Dictionary<string, Dictionary<int, List<string>>>();
            var path = Path.Combine(paintDatabasePath, _combinationsFile);

            if (File.Exists(path))
            {
                var xdoc = XDocument.Load(path);
                // Every table must have Name, Database and the requested section, or a
                // NullReferenceException is thrown.
                var tables = xdoc.Root.Element("Tables").Elements("TableSerializationData");
                foreach (var table in tables)
                {
                    var name = table.Element("Name");
                    var arrayofstringNodes = table.Element("Database").Element(formulaAction).Elements("ArrayOfString");
                    // Restarts at 0 for each table, so a table with three arrays uses keys 0, 1
                    // and 2.
                    var i = 0;
                    var l2 = new Dictionary<int, List<string>>();
                    foreach (var arrayofstringNode in arrayofstringNodes)
                    {
                        var stringNodes = arrayofstringNode.Elements("string");
                        var l = new List<string>();

                        foreach (var stringNode in stringNodes)
                        {
                            l.Add(stringNode.Value);
                        }

                        l2.Add(i++, l);
                    }

                    // Two tables with the same Name make Add throw an ArgumentException.
                    colList.Add(name.Value, l2);
                }
            }
            return colList;
        }
    }
}
