namespace WombatLegacy.Tinters
{
    /// <summary>
    /// Interface for showing an IDD configuration dialog.
    /// </summary>
    public interface IIDDConfigShower
    {
        /// <summary>
        /// Shows a dialog for configuring the IDD dispenser.
        /// </summary>
        /// <param name="configFileName">The configuration file name. </param>
        void Show(string configFileName);
    }
}
