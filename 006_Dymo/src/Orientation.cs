/*
 * Two label orientations. OrientationLandscape is an alias carrying the same value as Landscape.
 */
namespace Dymo
{
    public enum Orientation
    {
        Landscape,
        Portrait,
        OrientationLandscape = Landscape
    }
}
