/*
 * Selects the filter response for a density reading: visual, the process colours, HiFi colours or
 * weighted responses.
 */
namespace ColorLibWrapper.ColorSpace
{
    public enum EDensityResponse
    {
        VISUAL_RESPONSE,
        CYAN_RESPONSE,
        MAGENTA_RESPONSE,
        YELLOW_RESPONSE,
        HIFI_RED_RESPONSE,
        HIFI_GREEN_RESPONSE,
        HIFI_BLUE_RESPONSE,
        HEX_WEIGHT1_RESPONSE,
        HEX_WEIGHT2_RESPONSE,
        INVALID_RESPONSE
    }
}
