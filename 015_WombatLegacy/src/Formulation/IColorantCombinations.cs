namespace WombatLegacy.Formulation
{
    using System.Collections.Generic;

    /// <summary>
    /// Classes that implement this interface are responsible for complex combinations of colorants that should never be allowed in a formula.
    /// </summary>
    public interface IColorantCombinations
    {
        /// <summary>
        /// The outer key is a string and maps to lists of strings grouped by an int key. Each Get
        /// pairs with the Set that reads the same data from the paint database path.
        /// </summary>
        IDictionary<string, Dictionary<int, List<string>>> GetAvoidColorantCombinations();
        void SetAvoidColorantCombinations( string paintDatabasePath );
        IDictionary<string, Dictionary<int, List<string>>> GetNoColorantCombinations();
        void SetNoColorantCombinations( string paintDatabasePath );
        /// <summary>
        /// Base assignments and available bases are flat string lists, filled by their Set methods
        /// from the paint database path.
        /// </summary>
        List<string> GetBaseAssignments();
        void SetBaseAssignments( string paintDatabasePath );
        List<string> GetAvailableBases();
        void SetAvailableBases(string paintDatabasePath);
    }
}
