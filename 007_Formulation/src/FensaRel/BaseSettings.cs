using SoldaTix.CanSizes;
using SoldaTix.Paint;

namespace Formulation.FensaRel
{
    /// <summary>
    /// The base passed to the GM engine: its device id in the colorant file and the bounds of its
    /// share of a recipe, in percent. The base's prefill must be at least MinQuantity percent of
    /// the formula, so the whole formula stays within the base's maximum formulation volume for
    /// the can (the Base903 values are already those of the can size).
    /// </summary>
    public class BaseSettings : IBaseSettings
    {
        public BaseSettings(Base903 base903, ICanSize canSize)
        {
            BaseId = base903.IdForDevice;
            MinQuantity = base903.MaxFormulationVolumeOz > 0 ? base903.PrefillOz / base903.MaxFormulationVolumeOz * 100 : 0;
            MaxQuantity = 100;
        }

        public int BaseId { get; set; }
        public double MinQuantity { get; set; }
        public double MaxQuantity { get; set; }
    }
}
