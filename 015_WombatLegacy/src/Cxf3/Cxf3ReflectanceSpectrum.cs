/*
 * Holds one reflectance spectrum: a start wavelength, an array of values and a color specification
 * id. The array reference is stored as given, and only it can be replaced later.
 */
using System;

namespace WombatLegacy.Cxf3
{
    public class Cxf3ReflectanceSpectrum
    {
        public short StartWavelength { get; private set; }
        public Double[] ReflectanceValues { get; set; }
        public string ColorSpecificationId { get; private set; }

        public Cxf3ReflectanceSpectrum(short startWavelength, Double[] reflectanceValues, string colorSpecificationId)
        {
            StartWavelength = startWavelength;
            ReflectanceValues = reflectanceValues;
            ColorSpecificationId = colorSpecificationId;
        }
    }
}
