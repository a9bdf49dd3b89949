/*
 * Picks the one spectral curve to display from a list, trying the geometries in a fixed order and
 * throwing when none fits.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace InstrumentDrivers.Measurement
{
    public class WombatReflectanceDeterminer
    {
        //Provides support for selecting one of three spectral curves that contains Colorgen Included data for display in Wombat
           public virtual ISpectralCurve GetSpectralCurveForDisplay(IList<ISpectralCurve> spectralCurves)
                {
                    // The order is Zero45, then Included, then ColorgenIncluded, and each loop
                    // returns its first match in list order. For example, with curves
                    // [ColorgenIncluded, Included], the Included curve is returned.
                    foreach (var spectralCurve in spectralCurves.Where(spectralCurve => spectralCurve.SpectralType == SpectralGeometry.Zero45))
                    {
                        return spectralCurve;
                    }
                    foreach (var spectralCurve in spectralCurves.Where(spectralCurve => spectralCurve.SpectralType == SpectralGeometry.Included))
                    {
                        return spectralCurve;
                    }
                    foreach (var spectralCurve in spectralCurves.Where(spectralCurve => spectralCurve.SpectralType == SpectralGeometry.ColorgenIncluded))
                    {
                        return spectralCurve;
                    }

                    // Reached for an empty list, or for one that holds only other geometries.
                    throw new ApplicationException("This does not contain a spectral curve that is appropriate for use in Wombat.  Supported spectral curves include 045, Sphere Included and Colorgen Included.");
            }
    }
}
