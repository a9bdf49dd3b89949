/*
 * Chooses whether quantities are entered by weight (1) or volume (2).
 */
namespace Formulation.FensaRel
{
    public enum EInputMode
    {
        InputModeWeight = 1,
        InputModeVolume
    }
}
