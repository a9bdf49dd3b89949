/*
 * Picks the colour difference formula: CIELAB, CMC, CIE94 or CIEDE2000.
 */
namespace ColorLibWrapper.ColorSpace
{
    public enum EDeltaEType
    {
        DE_LAB,
        DE_CMC,
        DE_94,
        DE_2000
    }
}
