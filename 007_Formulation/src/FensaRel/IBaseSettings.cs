/*
 * Holds a base's identifier with its lower and upper quantity bounds.
 */
namespace Formulation.FensaRel
{
    public interface IBaseSettings
    {
        int BaseId { get; set; }
        double MinQuantity { get; set; }
        double MaxQuantity { get; set; }
    }
}
