using SoldaTix;

namespace WombatUpdate
{
    internal class FormulaRoundingUpdateSettings : IFormulaRoundingSettings
    {
        /// <summary>
        /// The setter discards its value, so rounding stays enabled whatever a caller assigns.
        /// </summary>
        public bool FormulaRounding { get { return true; } set { /* it is always on */} }
    }
}
