/*
 * Density status standard for a reading; each density call takes one with a filter response.
 */
namespace ColorLibWrapper.ColorSpace
{
    public enum EDensityStatus
    {
        StatusA,
        StatusE,
        StatusI,
        StatusT,
        Spectral,
        SpectralX,
        StatusHiFi,
        StatusHexachrome,
        StatusEx,
        StatusTxp
    }
}
