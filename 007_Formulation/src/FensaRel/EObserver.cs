/*
 * CIE standard observer; each value equals its field angle in degrees.
 */
namespace Formulation.FensaRel
{
    public enum EObserver
    {
        TwoDegree = 2,
        TenDegree = 10,
    }
}
