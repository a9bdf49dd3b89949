/*
 * Holds the settings that describe one color measurement: geometry, illuminant and observer, a
 * start wavelength with its step, and the instrument's model and serial number.
 */
using ColorLibWrapper.ColorSpace;

namespace WombatLegacy.Cxf3
{
    public class Cxf3ColorSpecification
    {
        public EGeometry Geometry { get; private set; }
        public EIllumObs IlluminantObserver { get; private set; }
        public short StartWavelength { get; private set; }
        public short WavelengthIncrement { get; private set; }
        public string InstrumentModel { get; private set; }
        /// <summary>
        /// This is the only property with a public setter, so the serial number can be changed
        /// after construction while every other value stays as it was passed in.
        /// </summary>
        public string SerialNumber { get; set; }

        public Cxf3ColorSpecification(EGeometry geometry, EIllumObs illumObs, short startWavelength, short wavelengthIncrement, string instrumentModel = "", string serialNumber = "")
        {
            this.Geometry = geometry;
            this.IlluminantObserver = illumObs;
            this.StartWavelength = startWavelength;
            this.WavelengthIncrement = wavelengthIncrement;
            this.InstrumentModel = instrumentModel;
            this.SerialNumber = serialNumber;
        }
    }
}
