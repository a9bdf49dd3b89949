/*
 * Converts an instrument's XML measurement document into an InstrumentMeasurement. ToMeasurement
 * reads spectral curves from the Spectral elements and, when recording is active, hands them to
 * the SpectralWriter. It then reads optional gloss and texture values, an optional XYZ_Lab block
 * from which ColorLib computes an RGB colour, and the instrument information fields.
 * GetIlluminantObserver maps the textual illuminant/observer pair to EIllumObs and can also be
 * called on its own.
 */
namespace InstrumentDrivers
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using ColorLibWrapper;
    using ColorLibWrapper.ColorSpace;
    using InstrumentDrivers.Measurement;
    using InstrumentDrivers.Virtual;
    using SoldaTix.Utility;
    using System.Xml.Linq;
    public class XMLToMeasurementConverter
    {
        /// <summary>
        /// Written to only when its RecordDataActive flag is set during a conversion.
        /// </summary>
        private readonly SpectralWriter _spectralWriter;
        private readonly ColorLib _colorLib;
        /// <summary>
        /// The parameterless constructor builds its own SpectralWriter. The ColorLib is always
        /// created internally, whichever constructor is used.
        /// </summary>
        public XMLToMeasurementConverter() : this(new SpectralWriter())
        {
        }
        public XMLToMeasurementConverter(SpectralWriter spectralWriter)
        {
            _spectralWriter = spectralWriter;
            _colorLib = new ColorLib();
        }

        public virtual InstrumentMeasurement ToMeasurement(string xmlStr)
        {
            // Malformed XML throws from XDocument.Parse before any field is read.
            var xdoc = XDocument.Parse(xmlStr);
            if (xdoc.Root == null)
            {
                throw new NullReferenceException("Document doesn't contain a root element. Invalid measurement data");
            }

            // Each Spectral element becomes one curve, typed by its Type attribute. Each child
            // element becomes a SpectralValue: the wavelength is taken from the element name after
            // "R", and the value is parsed with English number formatting, keeping document order.
            var spectralCurves = xdoc.Root.Elements("Spectral")
                                        .Select(spectralElement => new { spectralElement, Type = XElementUtils.GetAttributeValue(spectralElement, "Type") })
                                        .Select(a => new { a.spectralElement, spectralValues = a.spectralElement.Elements().Select(waveNode => new { waveNode, waveLength = (waveNode.Name.ToString().After("R")).ToInt() }).Select(b => new { wave = b, waveValue = b.waveNode.Value.ToFloatEnglish() }).Select(d => new SpectralValue(d.wave.waveLength, d.waveValue)).Cast<ISpectralValue>().ToList() })
                                        .Select(a => new SpectralCurve(SpectralCurve.SpectralTypeFromString(XElementUtils.GetAttributeValue(a.spectralElement, "Type")), a.spectralValues))
                                        .Cast<ISpectralCurve>()
                                        .ToList();

            // Recording is called before gloss, texture, colour and information are parsed, so it
            // runs even if a later step throws.
            if (_spectralWriter.RecordDataActive)
            {
                _spectralWriter.WriteSpectralData(spectralCurves);
            }

            var glossElement = xdoc.Root.Element("Gloss");
            GlossValue glossValue = null;
            // Gloss is optional; without the element the measurement carries a null GlossValue.
            // The angle comes from the Angle attribute and the value from the element text.
            if (glossElement != null)
            {
                var glossAngle = XElementUtils.GetAttributeValue(glossElement, "Angle").ToFloatEnglish();
                var glosstValue = glossElement.Value.ToFloatEnglish();
                glossValue = new GlossValue(glossAngle, glosstValue);
            }
            var textureValue = XElementUtils.GetChildValue(xdoc.Root, "Texture_DE").ToFloatEnglish();
            var xyzLabElement = xdoc.Root.Element("XYZ_Lab");
            // The illuminant/observer is looked up only when XYZ_Lab is present, where a missing or
            // unknown value throws from GetIlluminantObserver; without it the default is kept.
            var illumObs = xyzLabElement == null ? default(EIllumObs) : GetIlluminantObserver(XElementUtils.GetAttributeValue(xyzLabElement, "IlluminantObserver"));
            Lab lab = null;
            XYZ xyz = null;
            var rgb = Color.Empty;
            if (xyzLabElement != null)
            {
                // Each of the six components is the first Data child whose Type attribute matches
                // exactly. If one is missing, First throws InvalidOperationException.
                var xData = xyzLabElement.Elements("Data").Where(d => (string)d.Attribute("Type") == "X");
                var xFloatVal = XElementUtils.FloatValueEnglish(xData.First());
                var yData = xyzLabElement.Elements("Data").Where(d => (string)d.Attribute("Type") == "Y");
                var yFloatVal = XElementUtils.FloatValueEnglish(yData.First());
                var zData = xyzLabElement.Elements("Data").Where(d => (string)d.Attribute("Type") == "Z");
                var zFloatVal = XElementUtils.FloatValueEnglish(zData.First());
                var llData = xyzLabElement.Elements("Data").Where(d => (string)d.Attribute("Type") == "L*");
                var llFloatVal = XElementUtils.FloatValueEnglish(llData.First());
                var alData = xyzLabElement.Elements("Data").Where(d => (string)d.Attribute("Type") == "a*");
                var alFloatVal = XElementUtils.FloatValueEnglish(alData.First());
                var blData = xyzLabElement.Elements("Data").Where(d => (string)d.Attribute("Type") == "b*");
                var blFloatVal = XElementUtils.FloatValueEnglish(blData.First());
                xyz = new XYZ(xFloatVal, yFloatVal, zFloatVal);
                lab = new Lab(llFloatVal, alFloatVal, blFloatVal);
                // RGB is derived from XYZ alone; the Lab values are stored but not used for the
                // colour. When XYZ_Lab is absent, xyz and lab stay null and rgb stays Color.Empty.
                rgb = CalculateRGB(xyz);
            }
            var info = xdoc.Root.Element("Information");
            var instrumentType = XElementUtils.GetChildValue(info, "InstrumentType");
            var serialNumber = XElementUtils.GetChildValue(info, "SerialNumber");
            var calPlaqueSerialNumber = XElementUtils.GetChildValue(info, "CalPlaqueSerialNum");
            var bootVersion = XElementUtils.GetChildValue(info, "BOOTVersion");
            var softwareVersion = XElementUtils.GetChildValue(info, "SoftwareVersion");
            // The timestamp is left at default(DateTime), and the curves are copied into a new
            // list before being passed on.
            return new InstrumentMeasurement(new List<ISpectralCurve>(spectralCurves), default(DateTime), glossValue, textureValue, lab, xyz, instrumentType, serialNumber, calPlaqueSerialNumber, bootVersion, softwareVersion, illumObs, rgb);
        }

        private Color CalculateRGB(XYZ xyz)
        {
            return _colorLib.XYZtoRGB(xyz);
        }

        public static EIllumObs GetIlluminantObserver(string illuminantString)
        {
            // The match is exact and case-sensitive. "D65/10" gives D6510, while "d65/10", "D65/10
            // " or null fall to the default case and throw.
            switch (illuminantString)
            {
                case "A/2": return EIllumObs.A02;
                case "A/10": return EIllumObs.A10;
                case "C/2": return EIllumObs.C02;
                case "C/10": return EIllumObs.C10;
                case "D50/2": return EIllumObs.D5002;
                case "D50/10": return EIllumObs.D5010;
                case "D65/2": return EIllumObs.D6502;
                case "D65/10": return EIllumObs.D6510;
                case "F2/2": return EIllumObs.F202;
                case "F2/10": return EIllumObs.F210;
                case "F7/2": return EIllumObs.F702;
                case "F7/10": return EIllumObs.F710;
                case "F11/2": return EIllumObs.F1102;
                case "F11/10": return EIllumObs.F1110;
                case "F12/2": return EIllumObs.F1202;
                case "F12/10": return EIllumObs.F1210;
                case "D75/2": return EIllumObs.D7502;
                case "D75/10": return EIllumObs.D7510;
                default:
                    throw new ApplicationException(string.Format("The Illuminant/Observer {0} is not supported by this software.", illuminantString));
           }
       }
    
   }

}
