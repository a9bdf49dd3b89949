/*
 * Adds to Base the values a 903 colorant file gives per base: a device id, prefill, maximum
 * formulation and correction volumes, resin unit and a full-combinatorial flag.
 */
namespace SoldaTix.Paint
{
    /// <summary>
    /// A base of a 903 paint line with its can-size data from the colorant file, in fluid ounces.
    /// </summary>
    public class Base903 : Base
    {
        /// <summary>
        /// Name, display name and base number go to Base; every other value is kept through a
        /// private setter, so nothing outside the class can change it after construction.
        /// </summary>
        public Base903(string name, string displayName, int baseNumber, int idForDevice, double prefillOz, double maxFormulationVolumeOz,
                       double maxCorrectionVolumeOz, EResinUnit resinUnit, bool fullCombinatorial)
            : base(name, displayName, baseNumber)
        {
            IdForDevice = idForDevice;
            PrefillOz = prefillOz;
            MaxFormulationVolumeOz = maxFormulationVolumeOz;
            MaxCorrectionVolumeOz = maxCorrectionVolumeOz;
            ResinUnit = resinUnit;
            FullCombinatorial = fullCombinatorial;
        }

        public int IdForDevice { get; private set; }
        public double PrefillOz { get; private set; }
        public double MaxFormulationVolumeOz { get; private set; }
        public double MaxCorrectionVolumeOz { get; private set; }
        public EResinUnit ResinUnit { get; private set; }
        public bool FullCombinatorial { get; private set; }

        public override string ToString()
        {
            // Builds on Base's own text; ResinUnit is not included.
            return string.Format("{0}, IdForDevice: {1}, PrefillOz: {2}, MaxFormulationVolumeOz: {3}, MaxCorrectionVolumeOz: {4}, FullCombinatorial: {5}",
                                 base.ToString(), IdForDevice, PrefillOz, MaxFormulationVolumeOz, MaxCorrectionVolumeOz, FullCombinatorial);
        }
    }
}
