/*
 * Maps an instrument type to the geometry family it supports. Listed 45/0 instruments map to
 * Zero45, CFS57 and RM61 to AllSphere, and Ci4x00, Ci5x and Ci6x to AlraLioSphere.
 */
using InstrumentDrivers.Properties;

namespace InstrumentDrivers
{
    public class InstrumentGeometryType
    {
        public static EInstrumentSupportedGeometry GetSupportedGeometry(InstrumentType instrumentType)
        {
            switch (instrumentType)
            {
                // Instruments with 45/0 geometry
                case InstrumentType.CA22:
                case InstrumentType.CF57:
                case InstrumentType.RM400:
                case InstrumentType.RM425:
                case InstrumentType.VS205:
                case InstrumentType.Virtual:
                case InstrumentType.MR552:
                    return EInstrumentSupportedGeometry.Zero45;

                // Instruments with only sphere geometry
                case InstrumentType.CFS57:
                case InstrumentType.RM61:
                    return EInstrumentSupportedGeometry.AllSphere;

				// Instruments with only sphere geometry and AlraLio spectral types
                case InstrumentType.Ci4x00:
                case InstrumentType.Ci5x:
				case InstrumentType.Ci6x:
                    return EInstrumentSupportedGeometry.AlraLioSphere;
                    
                // Default is all geometry
                case InstrumentType.None:
                // None, and any type not listed above including enum members added later, falls
                // through to All rather than throwing, so a new instrument silently gets every
                // geometry until it is added here.
                default:
                    return EInstrumentSupportedGeometry.All;
            }
        }
    }
}
