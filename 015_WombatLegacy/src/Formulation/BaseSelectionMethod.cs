namespace WombatLegacy.Formulation
{
    /// <summary>
    /// Base Selection Method
    /// </summary>
    public enum EBaseSelectionMethod
    {
        /// <summary>
        /// Base selection on Black Available Weight with preference to front bases as required by OCS
        /// </summary>
        Traditional,

        /// <summary>
        /// Base Selection on Black Available Weight first with the target Base selection confirmed to make sure that its an optimum selection
        /// </summary>
        Full
    }

    /// <summary>
    /// Base Selection Method
    /// </summary>
    public interface IBaseSelectionMethod
    {
        /// <summary>
        /// Gets or sets the base selection method.
        /// </summary>
        /// <value>The base selection method.</value>
        EBaseSelectionMethod BaseSelectionMethod { get; set; }
    }
}
