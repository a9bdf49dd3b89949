/*
 * Caches one ColorantCombinations per database path, building it on first request and returning
 * that same instance for the path afterwards. Building runs eight setters on a new instance, each
 * given the same path.
 */
using System.Collections.Generic;

namespace WombatLegacy.Formulation {
    public class ColorantCombinationsFactory {
        private readonly Dictionary<string, ColorantCombinations> _databasePathToColorantCombinations;

        public ColorantCombinationsFactory() {
            _databasePathToColorantCombinations = new Dictionary<string, ColorantCombinations>();
        }

        /// <summary>
        /// Being virtual, the lookup can be overridden. A null path throws from the dictionary, and
        /// matching is by exact string, so two spellings of one folder build separate entries.
        /// </summary>
        public virtual ColorantCombinations GetColorantCombinations(string databasePath) {
            if (_databasePathToColorantCombinations.ContainsKey(databasePath))
                return _databasePathToColorantCombinations[databasePath];

            _databasePathToColorantCombinations[databasePath] = CreateColorantCombinations(databasePath);

            return _databasePathToColorantCombinations[databasePath];
        }

        private static ColorantCombinations CreateColorantCombinations(string databasePath) {
            var result = new ColorantCombinations();
     
            result.SetAvoidColorantCombinations(databasePath);
            result.SetNoColorantCombinations(databasePath);
            result.SetAvailableBases(databasePath);
            result.SetBaseAssignments(databasePath);
            result.SetAvoidMessage(databasePath);
            result.SetNoMessage(databasePath);
            result.SetDisplayAvoidMessage(databasePath);
            result.SetDisplayNoMessage(databasePath);

            return result;
        }
    }
}
