/*
 * Opacity-control modes: none at zero, then transparent, opaque, light-dark, and minimum, fixed or
 * maximum limits on contrast ratio, percent or average transmission.
 */
namespace Formulation.FensaRel
{
    public enum EOpacityControl
    {
        OpacityControlNone = 0,
        OpacityControlTransparent,
        OpacityControlOpaque,
        OpacityControlMinimumContrastRatio,
        OpacityControlMinimumPercent,
        OpacityControlFixedContrastRatio,
        OpacityControlFixedPercent,
        OpacityControlLightDark,
        OpacityControlFixedAverageTransmission,
        OpacityControlMaximumAverageTransmission
    }
}
