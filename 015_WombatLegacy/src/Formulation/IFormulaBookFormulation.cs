namespace WombatLegacy.Formulation
{
    /// <summary>
    /// Classes that implement this interface are responsible for representing a formula book in the system
    /// </summary>
    public interface IFormulaBookFormulation
    {
        /// <summary>
        /// A call to log the formulation
        /// </summary>
        void LogFormulation();
    }
}
