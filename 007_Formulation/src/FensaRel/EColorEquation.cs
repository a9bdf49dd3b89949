/*
 * Colour equations available; CIELAB is zero, the rest follow consecutively.
 */
namespace Formulation.FensaRel
{
    public enum EColorEquation
    {
        CIELAB = 0,
        CMC,
        CIE1931,
        LAB,
        LCH,
        GEPQSII,
        Munsell
    }
}
