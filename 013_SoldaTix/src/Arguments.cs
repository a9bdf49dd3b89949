namespace SoldaTix
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Text.RegularExpressions;

    #endregion
    /// <summary>
    /// Arguments class
    /// </summary>
    public class Arguments
    {
        // Variables
        
        readonly StringDictionary _parameters;

        // Constructor
        /// <summary>
        /// Create a new instance of the Arguments class.
        /// </summary>
        /// <param name="args">The command line arguments.</param>
        public Arguments(IEnumerable<string> args)
        {
            
            _parameters = new StringDictionary();
            // The pattern strips a leading "-", "--" or "/" and splits at the first "=" or ":", so
            // "/size=4" gives three parts and "size" alone gives one.
            var spliter = new Regex(@"^-{1,2}|^/|=|:", RegexOptions.IgnoreCase|RegexOptions.Compiled);

            // Removes one optional quote character from each end of a value, so "'abc'" becomes
            // abc.
            var remover = new Regex(@"^['""]?(.*?)['""]?$", RegexOptions.IgnoreCase|RegexOptions.Compiled);

            // Holds a switch seen without an enclosed value, waiting for a following bare value;
            // null when nothing is waiting.
            string parameter = null;
            foreach (var t in args)
            {
                // Look for new parameters (-, or /) and a possible enclosed value (=,:)
                var parts = spliter.Split(t, 3);

                // Split with a leading switch marker yields an empty first element, so parts[1] is
                // the name and parts[2] the value.
                switch (parts.Length)
                {
                    // Found a value (for the last parameter found (space separator))
                    case 1:
                        // A bare value with no waiting switch is dropped.
                        if (parameter != null)
                        {
                            // The first occurrence of a switch wins; later duplicates are ignored
                            // throughout.
                            if (!_parameters.ContainsKey(parameter))
                            {
                                parts[0] = remover.Replace(parts[0], "$1");
                                _parameters.Add(parameter, parts[0]);
                            }
                            parameter = null;
                        }
                        break;
                    // Found just a parameter
                    case 2:
                        // The last parameter is still waiting. With no value, set it to true.
                        if (parameter != null)
                        {
                            if (!_parameters.ContainsKey(parameter))
                            {
                                // A switch followed directly by another switch is a flag and gets
                                // the string "true".
                                _parameters.Add(parameter, "true");
                            }
                        }
                        parameter = parts[1];
                        break;
                    // Found a parameter with an enclosed value
                    case 3:
                        if (parameter != null)
                        {
                            if (!_parameters.ContainsKey(parameter))
                            {
                                _parameters.Add(parameter, "true");
                            }
                        }
                        parameter = parts[1];
                         // Remove possible enclosing characters (",')
                        if (!_parameters.ContainsKey(parameter))
                        {
                            parts[2] = remover.Replace(parts[2], "$1");
                            _parameters.Add(parameter, parts[2]);
                        }

                        // The value was enclosed, so nothing waits for the next argument.
                        parameter = null;
                        break;
                }
            }
            // In case a parameter is still waiting
            if (parameter != null)
            {
                // A trailing switch with no value is also a flag.
                if (!_parameters.ContainsKey(parameter))
                {
                    _parameters.Add(parameter, "true");
                }
                    
            }
        }

        /// <summary>
        /// arguments string dictionary indexer value lookup
        /// </summary>
        /// <param name="param">Param string to lookup</param>
        /// <returns>string result of lookup</returns>
        public string this[string param]
        {
            get
            {
                // StringDictionary keys are case-insensitive and a missing key returns null rather
                // than throwing.
                return _parameters[param];
            }
        }

        /// <summary>
        /// gets all parsed arguments
        /// </summary>
        /// <returns>string dictionary holding our arguments</returns>
        public StringDictionary GetParameters()
        {
            return _parameters;
        }
    }
}
