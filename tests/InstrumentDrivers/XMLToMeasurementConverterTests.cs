/*
 * Checks that the converter turns an XML reply into a measurement. The reply holds two spectral
 * curves, gloss, texture, an illuminant/observer block with XYZ and Lab values, and instrument
 * information. A reply without the XYZ_Lab block should still give its curves, with a null Lab. An
 * illuminant/observer string the converter does not accept should raise ApplicationException.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using ColorLibWrapper.ColorSpace;
using InstrumentDrivers;
using InstrumentDrivers.Measurement;
using Xunit;

namespace Tests.InstrumentDrivers
{
    public class XMLToMeasurementConverterTests
    {
        private static string Xml(string illuminant)
        {
            string Curve(string type, int offset) => "<Spectral Type=\"" + type + "\">" +
                string.Concat(Enumerable.Range(0, 31).Select(i => "<R" + (400 + 10 * i) + ">" + (offset + i) + ".5</R" + (400 + 10 * i) + ">")) + "</Spectral>";
            return "<root>" + Curve("AlraLio Included", 10) + Curve("AlraLio Excluded", 20) +
                   "<Gloss Angle=\"60\">12.5</Gloss><Texture_DE>0.75</Texture_DE>" +
                   "<XYZ_Lab IlluminantObserver=\"" + illuminant + "\"><Data Type=\"X\">20.1</Data><Data Type=\"Y\">21.2</Data><Data Type=\"Z\">22.3</Data>" +
                   "<Data Type=\"L*\">53.2</Data><Data Type=\"a*\">-1.5</Data><Data Type=\"b*\">2.5</Data></XYZ_Lab>" +
                   "<Information><InstrumentType>RM61</InstrumentType><SerialNumber>S1</SerialNumber><CalPlaqueSerialNum>P1</CalPlaqueSerialNum>" +
                   "<BOOTVersion>B1</BOOTVersion><SoftwareVersion>F1</SoftwareVersion></Information></root>";
        }

        [Fact]
        public void ServiceXmlBecomesAMeasurement()
        {
            var measurement = new XMLToMeasurementConverter().ToMeasurement(Xml("D50/2"));

            // The curves are expected in document order, with SpectralType holding only the last
            // word of the Type attribute.
            Assert.Equal("Included,Excluded", string.Join(",", measurement.SpectralCurves.Select(c => c.SpectralType)));
            Assert.Equal(700, measurement.SpectralCurves[1].Values.Last().WaveLength);
            Assert.Equal(50.5f, measurement.SpectralCurves[1].Values.Last().Value);
            Assert.Equal(12.5f, measurement.Gloss.Value);
            Assert.Equal(0.75f, measurement.TextureDE);
            Assert.Equal(EIllumObs.D50_2, measurement.IlluminantObserver);
            Assert.Equal(-1.5, measurement.Lab.A);
            // Y is compared to four decimal places rather than exactly.
            Assert.Equal(21.2, measurement.Xyz.Y, 4);
            Assert.Equal("RM61", measurement.InstrumentType);
            Assert.Equal("P1", measurement.CalPlaqueSerialNumber);

            // A reading without its XYZ_Lab section keeps its curves and has no Lab.
            var spectralOnly = new XMLToMeasurementConverter().ToMeasurement(Regex.Replace(Xml("D50/2"), "<XYZ_Lab.*</XYZ_Lab>", ""));
            // Both curves survive, because the regex removes only the span from the XYZ_Lab
            // opening tag to its closing tag.
            Assert.Equal(2, spectralOnly.SpectralCurves.Count);
            Assert.Null(spectralOnly.Lab);
        }

        [Fact]
        public void AnUnknownIlluminantIsRefused()
        {
            // The builder is identical to the passing case except for the illuminant text, so the
            // exception can only come from the unaccepted "D93/2" value.
            Assert.Throws<ApplicationException>(() => new XMLToMeasurementConverter().ToMeasurement(Xml("D93/2")));
        }
    }
}
