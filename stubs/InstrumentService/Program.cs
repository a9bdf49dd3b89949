// Stand-in for the local instrument service that InstrumentDrivers' ServiceDriver calls over SOAP
// at http://localhost:4041/IInstrumentDriverManagerWebService. It commands no device: the
// instrument of type T (CA22, CF57, CFS57, RM400, RM425, RM61) is present when the data folder
// given on the command line holds T.txt. Each line of that file is one reading of 31
// comma-separated reflectances (percent, 400-700 nm), or 62 for a sphere (included, then
// excluded); a line starting "plaque," holds the white calibration plaque. Measurements are
// returned as the service's measurement XML, with XYZ and L*a*b* (D65/10) computed by ColorLib.
// Usage: mono InstrumentService.exe <data folder> [port]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;
using ColorLibWrapper;
using ColorLibWrapper.ColorSpace;

namespace InstrumentService
{
    internal class ServiceFault : Exception
    {
        public ServiceFault(string message, string code) : base(message) { Code = code; }
        public string Code { get; private set; }
    }

    internal class Program
    {
        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace Ns = "InstrumentDriverManagerWebService";
        private static readonly string[] ServiceTypes = { "CA22", "CF57", "CFS57", "RM400", "RM425", "RM61" };
        private static readonly string[] DiagnosticTests = { "RAM", "EEPROM", "OPTICS" };
        private static readonly IColorLib ColorLib = new ColorLib();

        private static string _dataFolder;
        private static string _type, _lastType;
        private static bool _calibrationEnabled, _measurementEnabled, _diagnosticsEnabled, _whiteCalibrated, _smallSpot, _aborted;
        private static int _readings;

        private static void Main(string[] args)
        {
            _dataFolder = args[0];
            int port = args.Length > 1 ? int.Parse(args[1]) : 4041;
            var listener = new HttpListener();
            listener.Prefixes.Add(string.Format("http://localhost:{0}/", port));
            listener.Start();
            Console.WriteLine("Instrument service stand-in on port {0}, data in {1}", port, _dataFolder);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                string request = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                XElement body;
                int status = 200;
                try
                {
                    XElement call = XDocument.Parse(request).Root.Element(Soap + "Body").Elements().First();
                    XElement input = call.Elements().FirstOrDefault();
                    object result = Dispatch(call.Name.LocalName, input == null ? null : input.Value);
                    body = new XElement(Ns + (call.Name.LocalName + "Response"), result == null ? null : new XElement(Ns + "out", Content(result)));
                }
                catch (Exception e)
                {
                    status = 500;
                    var fault = e as ServiceFault;
                    body = new XElement(Soap + "Fault",
                        new XElement("faultcode", "soap:Server"),
                        new XElement("faultstring", e.Message),
                        new XElement("detail", fault != null ? fault.Code : "0x01"));
                }
                var envelope = new XDocument(new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap), new XElement(Soap + "Body", body)));
                byte[] bytes = Encoding.UTF8.GetBytes(envelope.Declaration + envelope.ToString(SaveOptions.DisableFormatting));
                context.Response.StatusCode = status;
                context.Response.ContentType = "text/xml; charset=utf-8";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private static object Content(object result)
        {
            if (result is bool) return (bool)result ? "true" : "false";
            if (result is string[]) return ((string[])result).Select(s => new XElement(Ns + "string", s));
            if (result is double[]) return ((double[])result).Select(d => new XElement(Ns + "double", d.ToString("R", CultureInfo.InvariantCulture)));
            if (result is XElement[]) return result;
            return result.ToString();
        }

        private static object Dispatch(string operation, string in0)
        {
            switch (operation)
            {
                case "isConnectionCreated": return _type != null;
                case "getSupportedSpotDevices": return ServiceTypes.Where(t => File.Exists(DataFile(t))).ToArray();
                case "isConnectionPreferencesAvailable": return in0 == _lastType;
                case "createSpotDeviceAutoConnection":
                case "recreateSpotDeviceConnection":
                    if (!ServiceTypes.Contains(in0) || !File.Exists(DataFile(in0))) throw new ServiceFault("No " + in0 + " instrument found", "0x02");
                    _type = _lastType = in0;
                    _whiteCalibrated = false;
                    return null;
                case "isSpotDeviceConnected": return _type != null && File.Exists(DataFile(_type));
                case "destroySpotDeviceConnection": _type = null; return null;

                case "enableDiagnostics": Connected(); _diagnosticsEnabled = true; return null;
                case "disableDiagnostics": _diagnosticsEnabled = false; return null;
                case "isDiagnosticsSupported": return true;
                case "getSupportedDiagnosticTestNames": return DiagnosticTests;
                case "doDiagnosticTest":
                    if (!_diagnosticsEnabled) throw new ServiceFault("Diagnostics are not enabled", "0x03");
                    if (!DiagnosticTests.Contains(in0)) throw new ServiceFault("Unknown test " + in0, "0x04");
                    // Every known test reports as passed, since no device is behind this stub to
                    // test.
                    return new[] { new XElement(Ns + "extendedData", new XElement(Ns + "string", in0 + " OK")), new XElement(Ns + "testPassed", "true") };

                case "enableSpotCalibration": Connected(); _calibrationEnabled = true; _aborted = false; return null;
                case "disableSpotCalibration": _calibrationEnabled = false; return null;
                case "abortSpotCalibration": _aborted = true; return null;
                case "isWhiteSpotCalibrationSupported":
                case "isBlackSpotCalibrationSupported": return true;
                case "isGraySpotCalibrationSupported": return false;
                case "performWhiteSpotCalibration":
                    Calibrating();
                    _whiteCalibrated = Plaque() != null;
                    return _whiteCalibrated;
                case "performBlackSpotCalibration": Calibrating(); return true;
                case "performGraySpotCalibration": throw new ServiceFault("Gray calibration is not supported", "0x05");
                case "isCalibrationRequired": Connected(); return !_whiteCalibrated;
                case "getCalibrationActivationType":
                case "getMeasurementActivationType": return "Direct";

                case "enableSpotMeasurement": Connected(); _measurementEnabled = true; _aborted = false; return null;
                case "disableSpotMeasurement": _measurementEnabled = false; return null;
                case "abortSpotMeasurement": _aborted = true; return null;
                case "performSpotMeasurement":
                case "performSpotMeasurementWithTextureVerify":
                    if (!_measurementEnabled) throw new ServiceFault("Measurement is not enabled", "0x03");
                    if (_aborted) throw new ServiceFault("Measurement operation was interrupted by user.", "0x06");
                    if (!_whiteCalibrated) throw new ServiceFault("The instrument must be calibrated", "0x07");
                    List<double[]> readings = Readings();
                    // Readings are replayed from the file in order and wrap around rather than
                    // measured. With 3 readings, the fifth call returns the second line.
                    return MeasurementXml(readings[_readings++ % readings.Count]);

                case "enableInstrumentConnectionInformation": Connected(); return null;
                case "disableInstrumentConnectionInformation": return null;
                // The serial number is built from the type, not read from an instrument, because
                // no device is behind this stub. MeasurementXml builds it the same way, so the two
                // always agree.
                case "getInstrumentSerialNumber": Connected(); return "SN" + _type + "0001";
                // Every type reports the same fixed firmware version, not one read from a device.
                case "getInstrumentFirmwareVersion": Connected(); return "2.10";
                case "getSpotDeviceInstrumentModel": Connected(); return _type;
                case "getCalibrationPlaqueValues": return PlaqueOrFault();
                case "getCalibrationPlaqueDataAsMeasurement": return MeasurementXml(PlaqueOrFault());
                case "getCalibrationWavelengths": return Enumerable.Range(0, 31).Select(i => (400 + 10 * i).ToString(CultureInfo.InvariantCulture)).ToArray();

                case "isSmallMeasurementSpotSizeSupported": Connected(); return true;
                case "useSmallMeasurementSpotSize": Connected(); _smallSpot = true; return null;
                case "useDefaultMeasurementSpotSize": Connected(); _smallSpot = false; return null;
                case "isInstrumentUsingSmallMeasurementSpotSize": Connected(); return _smallSpot;
                case "isInstrumentPositionNormal": Connected(); return true;
                default:
                    throw new ServiceFault("Operation " + operation + " is not offered", "0x08");
            }
        }

        private static string DataFile(string type)
        {
            return Path.Combine(_dataFolder, type + ".txt");
        }

        private static void Connected()
        {
            if (_type == null || !File.Exists(DataFile(_type))) throw new ServiceFault("No instrument is connected", "0x09");
        }

        private static void Calibrating()
        {
            if (!_calibrationEnabled) throw new ServiceFault("Calibration is not enabled", "0x03");
            if (_aborted) throw new ServiceFault("Calibration operation was interrupted by user.", "0x06");
        }

        private static IEnumerable<string[]> Lines()
        {
            return File.ReadAllLines(DataFile(_type)).Where(l => l.Trim().Length > 0).Select(l => l.Split(','));
        }

        private static double[] Values(IEnumerable<string> fields)
        {
            return fields.Select(f => double.Parse(f.Trim(), CultureInfo.InvariantCulture)).ToArray();
        }

        private static List<double[]> Readings()
        {
            Connected();
            List<double[]> readings = Lines().Where(f => f[0] != "plaque").Select(Values).Where(v => v.Length == 31 || v.Length == 62).ToList();
            if (readings.Count == 0) throw new ServiceFault("The instrument gave no reading", "0x0A");
            return readings;
        }

        private static double[] Plaque()
        {
            Connected();
            return Lines().Where(f => f[0] == "plaque").Select(f => Values(f.Skip(1))).FirstOrDefault(v => v.Length == 31);
        }

        private static double[] PlaqueOrFault()
        {
            double[] plaque = Plaque();
            if (plaque == null) throw new ServiceFault("The calibration plaque data is missing", "0x0B");
            return plaque;
        }

        private static string MeasurementXml(double[] reading)
        {
            bool sphere = reading.Length == 62;
            var curves = new List<XElement>();
            for (int c = 0; c < reading.Length / 31; c++)
            {
                string type = !sphere ? "Reflectance" : c == 0 ? "AlraLio Included" : "AlraLio Excluded";
                curves.Add(new XElement("Spectral", new XAttribute("Type", type),
                    Enumerable.Range(0, 31).Select(i => new XElement("R" + (400 + 10 * i), Number(reading[c * 31 + i])))));
            }
            double[] first = reading.Take(31).ToArray();
            XYZ xyz = ColorLib.ReflToXYZ(first, EIllumObs.D65_10);
            Lab lab = ColorLib.XYZtoCIELab(xyz, EIllumObs.D65_10);
            var root = new XElement("root", curves,
                new XElement("Texture_DE", "0"),
                new XElement("XYZ_Lab", new XAttribute("IlluminantObserver", "D65/10"),
                    Data("X", xyz.X), Data("Y", xyz.Y), Data("Z", xyz.Z), Data("L*", lab.L), Data("a*", lab.A), Data("b*", lab.B)),
                new XElement("Information",
                    new XElement("InstrumentType", _type),
                    new XElement("SerialNumber", "SN" + _type + "0001"),
                    new XElement("CalPlaqueSerialNum", "PLQ" + _type),
                    new XElement("BOOTVersion", "1.00"),
                    new XElement("SoftwareVersion", "2.10")));
            return root.ToString(SaveOptions.DisableFormatting);
        }

        private static XElement Data(string type, double value)
        {
            return new XElement("Data", new XAttribute("Type", type), Number(value));
        }

        private static string Number(double value)
        {
            return value.ToString("0.####", CultureInfo.InvariantCulture);
        }
    }
}
