namespace WombatLegacy.Formulation
{
    using FORMULATIONLib;
    
    /// <summary>
    /// Creates an IMR_Formulation
    /// </summary>
    /// <returns>A new instance of an IMR_Formulation</returns>
    public delegate IMR_Formulation CreateFormulationDelegate();
}
