/*
 * Drives a Ci6x colour instrument through one of three XDS4 driver layers and turns its responses
 * into measurements, stored-sample summaries and calibration results. CreateAutoConnection picks
 * the first layer that connects and keeps it in _currentDriver. Every later connect, command,
 * measurement and calibration call goes through that layer, so CreateAutoConnection or
 * CreateLastKnownConnectionFor must run first. Measurement and calibration results are reported
 * through events rather than return values. Long-running polls sleep between checks and can be
 * stopped by the cancel methods through shared flags. Calls that query connection state or poll
 * the instrument are serialized on a static lock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.Linq;
using ColorLibWrapper;
using ColorLibWrapper.ColorSpace;
using InstrumentDrivers.Measurement;
using log4net;
using SoldaTix.Utility;

namespace InstrumentDrivers.Ci6x
{
    /// <summary>
    /// Steer interface to Ci61 or Ci64 depending on status of the instrument
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    internal class Ci6xDriver : IWombatDriver, IWombatPortableDriver, ISupportedDriver
    {
        /// <summary>
        /// Illuminant/observer pair passed to every ColorLib conversion in this class and stored
        /// with each InstrumentMeasurement, so XYZ, CIELab and RGB values are all computed under
        /// the same condition.
        /// </summary>
        private const EIllumObs CalibrationPlaqueIlluminantObserver = EIllumObs.Illum_D50_2;
        /// <summary>
        /// The response is split on spaces: token 1 is read as the model number, token 2 as the
        /// boot version and token 3 as the firmware version.
        /// </summary>
        private const string GetVersionInfoCommand = "version get";
        private const string GetCalPlaqueSerialCommand = "calplaque get serial";
        private const string GetCalPlaqueSpinValuesCommand = "calplaque get spin";
        private const string SetGuiMeasurementCommand = "GUI set measure";
        private const string ReadingModeOption = "Reading_Mode";
        private const string ReadingModeSettingPressure = "Pressure";
        private const string ReadingModeSettingSoftware = "Software";
        private const string GetMeasurementGlossCommand = "sample get gloss 0";
        /// <summary>
        /// Format templates take the device sample index; GetMeasurementResult passes index 0 to
        /// the timestamp template for the latest live reading, and the gloss command for that case
        /// is the fixed "sample get gloss 0".
        /// </summary>
        private const string GetSampleMeasurementGlossCommand = "sample get gloss {0}";
        private const string GetMeasurementTimeStamp = "sample get timestamp {0}";

        /// <summary>
        /// Every GlossValue built here carries this angle, including the zero fallback used when
        /// gloss cannot be read.
        /// </summary>
        private const float GlossAngle = 60.0f;

        /// <summary>
        /// Sleep between IsDataReady checks while PollForMeasurement waits; the loop has no timeout
        /// and ends only on data or cancellation.
        /// </summary>
        private const int MeasurementPollingInterval = 250; // ms
        private const int CalibrationPollingInterval = 250; // ms
        /// <summary>
        /// Upper bound on sample indexes read by the ranged retrieval, and the default count for
        /// RetrievedStoredSamples.
        /// </summary>
        private const int MaximumNumberOfSamples = 4000;

        private static readonly log4net.ILog Log = LogManager.GetLogger(typeof(Ci6xDriver));
        /// <summary>
        /// Static, so it is shared by every Ci6xDriver instance; it keeps connection checks,
        /// data-ready checks, calibration progress reads and disconnects from interleaving on the
        /// driver.
        /// </summary>
        private static readonly object PollingLock = new object();

        /// <summary>
        /// The three layers are tried in the order Ci61, Ci62, Ci64 by CreateAutoConnection; only
        /// the one that connects becomes _currentDriver.
        /// </summary>
        private readonly XDS4Driver _ci61XDS4;
        private readonly XDS4Driver _ci62XDS4;
        private readonly XDS4Driver _ci64XDS4;
        private readonly IColorLib _colorLib;
        private readonly ISleep _sleep;

        /// <summary>
        /// Null until CreateAutoConnection succeeds; most public methods dereference it without a
        /// null check, so calling them first throws NullReferenceException.
        /// </summary>
        private XDS4Driver _currentDriver;
        private bool _isConnectionCreated;
        /// <summary>
        /// Set by CancelCurrentCalibration and read by the loop in PollForCalibration; each
        /// calibration start resets it to false.
        /// </summary>
        private bool _isCalCancelled;
        /// <summary>
        /// Set by CancelCurrentMeasurement; only the wait loop in PollForMeasurement reads it.
        /// </summary>
        private bool _isMeasCancelled;

        /// <summary>
        /// Builds the production object graph: one XDS4Driver per native library, a real ColorLib
        /// and a thread-based sleeper.
        /// </summary>
        internal Ci6xDriver() : this(
            new XDS4Driver("Ci61.dll"),
            new XDS4Driver("Ci62.dll"),
            new XDS4Driver("Ci64.dll"),
            new ColorLib(),
            new ThreadSleep())
        {
        }

        /// <summary>
        /// Thirty-three wavelengths from 390 to 710 nm in 10 nm steps; the count matches the 33
        /// plaque values GetCalibrationPlaqueValues expects.
        /// </summary>
        private readonly string[] _calibrationWavelengths = new[]
        {
            "390", "400", "410", "420", "430", "440", "450", "460", "470", "480", "490", "500",
            "510", "520", "530", "540", "550", "560", "570", "580", "590", "600", "610", "620", "630", "640", "650",
            "660", "670", "680", "690", "700", "710"
        };

        /// <summary>
        /// Takes every collaborator as a parameter so the driver layers, colour conversions and
        /// sleeping can be replaced; no connection is attempted here.
        /// </summary>
        internal Ci6xDriver(XDS4Driver ci61, XDS4Driver ci62, XDS4Driver ci64, IColorLib colorLib, ISleep sleep)
        {
            _ci61XDS4 = ci61;
            _ci62XDS4 = ci62;
            _ci64XDS4 = ci64;
            _colorLib = colorLib;
            _sleep = sleep;

            _currentDriver = null;
            LastInstrumentError = null;
            _isConnectionCreated = false;
            _isCalCancelled = false;
            _isMeasCancelled = false;
        }

        /// <summary>
        /// Holds the last error built by CreateAndLogException; it is never cleared, so it can
        /// still describe an earlier failure after later calls succeed.
        /// </summary>
        public Exception LastInstrumentError { get; private set; }

        public IEnumerable<InstrumentType> GetSupportedSpotDevices()
        {
            // A single Ci6x entry; a new list is built on each call.
            return new List<InstrumentType>(new[]
            {
                InstrumentType.Ci6x
            });
        }

        public IEnumerable<InstrumentType> GetSupportedPortableDevices()
        {
            return new List<InstrumentType>(new[]
            {
                InstrumentType.Ci6x
            });
        }

        public IWombatDriver GetSpotMeasurementDriver()
        {
            // The same instance serves as both the spot and the portable driver, so both roles
            // share _currentDriver, the cancel flags and the events.
            return this;
        }

        public IWombatPortableDriver GetPortableDriver()
        {
            return this;
        }

        // Only called for TSS
        public bool IsConnectionCreated()
        {
            return _isConnectionCreated;
        }

        // Used to determine what xds4 layer instrument is connected but does not
        // put the instrument commport in a usable state.  Used for some administration type functions.
        public void CreateAutoConnection(InstrumentType instrumentType)
        {
            // Any other instrument type is logged and rejected before any driver is touched.
            if (instrumentType != InstrumentType.Ci6x)
            {
                string msg =
                    $"Attempted to create a connection for an instrument [{instrumentType}] not supported by the Ci6x Driver";
                Log.Error(msg);
                throw new ApplicationException(msg);
            }

            // Attempt to cleanup instruments
            _ci61XDS4.Disconnect();
            _ci62XDS4.Disconnect();
            // Try Ci61 first
            if (_ci61XDS4.Connect())
            {
                // The first layer whose Connect returns true wins; the later layers are not
                // attempted once one succeeds.
                _currentDriver = _ci61XDS4;
            }
            else if (_ci62XDS4.Connect())
            {
                //If Ci61 fails Ci62
                _currentDriver = _ci62XDS4;
            }
            else if (_ci64XDS4.Connect())
            {
                // Finally Ci64
                _currentDriver = _ci64XDS4;
            }
            else
            {
                // If all 3 fail, log errors and cleanup and error out
                string strError =
                    $"Failed to connect using Ci61 driver with driver error [{_ci61XDS4.GetLastErrorString()}] and error code [{_ci61XDS4.GetLastErrorCode()}]";
                // Each layer's own last error string and code are logged so the reason for every
                // failed attempt can be compared.
                Log.Error(strError);
                strError =
                    $"Failed to connect using Ci62 driver with driver error [{_ci62XDS4.GetLastErrorString()}] and error code [{_ci62XDS4.GetLastErrorCode()}]";
                Log.Error(strError);
                strError =
                    $"Failed to connect using Ci64 driver with driver error [{_ci64XDS4.GetLastErrorString()}] and error code [{_ci64XDS4.GetLastErrorCode()}]";
                Log.Error(strError);
                // Resets _isConnectionCreated and disconnects any layer left from an earlier
                // successful call before the exception is thrown.
                DestroyConnection();
                throw new ConnectionFailedException("INSTRUMENT_ERROR_DRIVER_CREATE_CONNECTION_FAILURE");
            }

            // Marked true before the Disconnect below, so IsConnectionCreated reports that a layer
            // was chosen even though the port is closed.
            _isConnectionCreated = true;

            // Disconnect after creating auto connection to put instrument com port in a clean state to be used by other functions
            Disconnect();
        }

        public void ConnectPortable()
        {
            // Reopens the layer chosen by CreateAutoConnection; a failed Connect throws through
            // CreateAndLogException.
            ConnectAndVerify();
        }

        public void DisconnectPortable()
        {
            Disconnect();
        }

        private void Disconnect()
        {
            // Taken so a disconnect cannot run in the middle of a locked IsConnected, IsDataReady
            // or calibration progress call.
            lock (PollingLock)
            {
                _currentDriver.Disconnect();
            }
        }

        /// <summary>
        /// This uses index +1 -- 0 is undefined
        /// </summary>
        /// <param name="sampleIndex"></param>
        /// <returns></returns>
        public IMeasurement RetrieveStoredMeasurement(int sampleIndex)
        {
            // Requires an open connection; the index is passed to the device as is, so it uses the
            // device's 1-based numbering.
            if (!IsConnected())
            {
                Log.Error("You must first connect to instrument prior to retrieving stored measurement.");
                throw new Exception("You must first connect to instrument prior to retrieving stored measurement.");
            }

            // Serial, plaque serial and versions are read on every call, each a separate device
            // command; the bulk method reads them once instead.
            var serialNumber = GetSerialNumber();
            var calPlaqueSerialNumber = GetCalPlaqueSerialNumber();
            var bootVersion = GetBootVersion();
            var firmwareVersion = GetFirmwareVersion();

            // Selects the sample on the driver so the GetSampleData reads in
            // GetCurrentSampleMeasurement return that sample's spectra.
            _currentDriver.SetCurrentSample(sampleIndex);

            var measurement = GetCurrentSampleMeasurement(sampleIndex, serialNumber, calPlaqueSerialNumber, bootVersion, firmwareVersion);
            return measurement;
        }

        /// <summary>
        /// A fixed value of 50 reported to callers; it does not limit the retrieval methods in this
        /// class.
        /// </summary>
        public int MaximumSamplesToRetrieve => 50;

        public int GetNumberOfStoredMeasurements()
        {
            if (!IsConnected())
            {
                Log.Error("You must first connect to instrument prior to retrieving stored samples.");
                throw new Exception("You must first connect to instrument prior to retrieving stored samples.");
            }

            // The count comes straight from the driver and is used as the highest 1-based index in
            // the retrieval loops.
            var numberOfStoredSamples = _currentDriver.GetSampleCount();
            return numberOfStoredSamples;
        }

        /// <summary>
        /// Get xyz spin values from Ci6x. This is needed because Ci6x by default returns values in English
        /// regardless of windows language setting, and these values must be converted to double with the
        /// ToDoubleEnglish string utility
        /// </summary>
        /// <param name="i">The index of a particular sample measurement</param>
        private XYZ GetSampleXYZ(int i)
        {
            // The response must hold exactly three space-separated numbers; for example "12.1 13.4
            // 10.2" yields X=12.1, Y=13.4, Z=10.2, while any other token count throws.
            string[] parts = _currentDriver.Execute($"sample get xyz {i} spin").Split(' ');
            if (parts.Length != 3)
            {
                throw new Exception($"Could not retrieve XYZ values for Sample Measurement {i}");
            }
            // The values are parsed with English number formatting whatever the Windows culture.
            XYZ sampleXYZ = new XYZ(parts[0].ToDoubleEnglish(), parts[1].ToDoubleEnglish(), parts[2].ToDoubleEnglish());
            return sampleXYZ;
        }

        /// <summary>
        /// Low cost retrieval method for Ci6x Stored Samples
        ///
        /// Measurement Date/Time
        /// Sample Index
        /// Color Value (used for visual output)
        /// </summary>
        /// <param name="startSampleIndex"></param>
        /// <param name="endSampleIndex"></param>
        /// <returns></returns>
        public IEnumerable<IStoredSample> RetrievedStoredSamplesRanged(int startSampleIndex, int endSampleIndex)
        {
            // The timer is reset so the closing trace reports the time for this retrieval only.
            TimeTracer.Reset();
            if (!IsConnected())
            {
                Log.Error("You must first connect to instrument prior to retrieving stored samples.");
                throw new Exception("You must first connect to instrument prior to retrieving stored samples.");
            }

            List<StoredSample> storedSamples = new List<StoredSample>();
            // This also checks the connection, so the device is queried for its count once more
            // here.
            var totalSamples = GetNumberOfStoredMeasurements();
            Console.WriteLine($"Device has {totalSamples} stored samples from device");

            // Sample indexes on the device start at 1, so the start is clamped to 1. The end is
            // clamped to MaximumNumberOfSamples and to the stored count, so only stored indexes
            // are requested.
            startSampleIndex = Math.Max(startSampleIndex, 1);
            // Example: start 0, end 5000, with 120 stored samples, gives indexes 1 to 120. If
            // start ends up above end, the loop does not run and an empty list is returned.
            endSampleIndex = Math.Min(Math.Min(endSampleIndex, MaximumNumberOfSamples), totalSamples);
            Console.WriteLine($"Retrieving Samples {startSampleIndex} to {endSampleIndex}");

            // Each index costs two device commands (timestamp and XYZ) plus one RGB conversion, so
            // time grows linearly with the range.
            for (int index = startSampleIndex; index <= endSampleIndex; index++)
            {
                // A timestamp that cannot be read or parsed comes back as 1 Jan 1970, so such
                // samples end up at the end of the newest-first list.
                DateTime timestamp = GetSampleTimeStamp(index);
                XYZ sampleXYZ = GetSampleXYZ(index);
                Color sampleColor = _colorLib.XYZtoRGB(sampleXYZ);
                storedSamples.Add(new StoredSample
                {
                    DateOfMeasurement = timestamp,
                    SampleIndex = index,
                    Color = sampleColor
                });
            }

            // Sorting ascending and then reversing gives newest first; List.Sort is not stable, so
            // the order among equal timestamps is not fixed.
            storedSamples.Sort((a, b) => a.DateOfMeasurement.CompareTo(b.DateOfMeasurement));
            storedSamples.Reverse();

            TimeTracer.Trace($"Retrieved {storedSamples.Count} samples");
            return storedSamples;
        }

        /// <summary>
        /// Low cost retrieval method for Ci6x Stored Samples
        ///
        /// Measurement Date/Time
        /// Sample Index
        /// Color Value (used for visual output)
        /// </summary>
        /// <param name="maxNumberToRetrieve"></param>
        /// <returns></returns>
        public IEnumerable<IStoredSample> RetrievedStoredSamples(int maxNumberToRetrieve = MaximumNumberOfSamples)
        {
            TimeTracer.Reset();
            if (!IsConnected())
            {
                Log.Error("You must first connect to instrument prior to retrieving stored samples.");
                throw new Exception("You must first connect to instrument prior to retrieving stored samples.");
            }

            List<StoredSample> storedSamples = new List<StoredSample>();
            var totalSamples = GetNumberOfStoredMeasurements();
            Console.WriteLine($"Device has {totalSamples} stored samples from device");

            // This count is only logged; the loop bounds below come from startIndex and endIndex.
            int numberOfStoredSamples = Math.Min(totalSamples, maxNumberToRetrieve);
            Console.WriteLine($"Retrieving {numberOfStoredSamples} stored samples from device");

            // Example: 120 stored and 50 requested gives start 71 and end 120, read from 120 down
            // to 71. A request above the total clamps to 1, and zero stored samples gives an empty
            // result.
            int startIndex = Math.Max(1, totalSamples - maxNumberToRetrieve + 1);
            int endIndex = totalSamples;

            for (int index = endIndex; index >= startIndex; index--)
            {
                DateTime timestamp = GetSampleTimeStamp(index);
                XYZ sampleXYZ = GetSampleXYZ(index);
                Color sampleColor = _colorLib.XYZtoRGB(sampleXYZ);
                storedSamples.Add(new StoredSample
                {
                    DateOfMeasurement = timestamp,
                    SampleIndex = index,
                    Color = sampleColor
                });
            }
            // The order is by timestamp, not by the reading order above, so the result is newest
            // first, as in the ranged method.
            storedSamples.Sort((a, b) => a.DateOfMeasurement.CompareTo(b.DateOfMeasurement));
            storedSamples.Reverse();

            TimeTracer.Trace($"Retrieved {storedSamples.Count} samples");
            return storedSamples;
        }

        public IEnumerable<IMeasurement> RetrieveStoredMeasurements()
        {
            if (!IsConnected())
            {
                Log.Error("You must first connect to instrument prior to retrieving stored measurements.");
                throw new Exception("You must first connect to instrument prior to retrieving stored measurements.");
            }

            // Unlike the summary methods, this reads every stored sample with full spectra and has
            // no upper bound on the count.
            List<IMeasurement> measurements = new List<IMeasurement>();
            var numberOfStoredSamples = GetNumberOfStoredMeasurements();

            Console.WriteLine($"Retrieving {numberOfStoredSamples} stored samples from device");

            // Read once and shared by every measurement built in the loop below.
            var serialNumber = GetSerialNumber();
            var calPlaqueSerialNumber = GetCalPlaqueSerialNumber();
            var bootVersion = GetBootVersion();
            var firmwareVersion = GetFirmwareVersion();

            for (var sampleIndex = 1; sampleIndex <= numberOfStoredSamples; sampleIndex++)
            {
                // The current sample must be selected before each build, because GetSampleData
                // reads from the selected sample.
                _currentDriver.SetCurrentSample(sampleIndex);
                var currentMeasurement = GetCurrentSampleMeasurement(sampleIndex, serialNumber, calPlaqueSerialNumber, bootVersion, firmwareVersion);
                measurements.Add(currentMeasurement);
            }

            // Sorted newest first by timestamp; samples with unreadable timestamps take the 1970
            // fallback and sort last.
            measurements.Sort((a, b) => a.DateOfMeasurement.CompareTo(b.DateOfMeasurement));
            measurements.Reverse();

            return measurements;
        }

        private IMeasurement GetCurrentSampleMeasurement(int sampleIndex, string serialNumber, string calPlaqueSerialNumber, string bootVersion, string firmwareVersion)
        {
            // The wavelength and angle counts come from the driver and size the nested loops; each
            // value is read separately by index.
            var wavelengths = _currentDriver.GetWavelengths();
            var angles = _currentDriver.GetAngles();

            var curveList = new List<ISpectralCurve>();
            for (var angleIndex = 0; angleIndex < angles; angleIndex++)
            {
                List<ISpectralValue> values = new List<ISpectralValue>();
                for (var wavelengthIndex = 0; wavelengthIndex < wavelengths; wavelengthIndex++)
                {
                    // Stored samples are read with GetSampleData, while live readings in
                    // GetMeasurementResult use GetSpectralData.
                    values.Add(new SpectralValue(_currentDriver.GetWavelengthValue(wavelengthIndex), _currentDriver.GetSampleData(angleIndex, wavelengthIndex)));
                }
                // Only angles reported as "SPIN" (included) or "SPEX" (excluded) become curves;
                // values read for any other angle are discarded.
                if (_currentDriver.GetAngleValue(angleIndex) == "SPIN")
                {
                    curveList.Add(new SpectralCurve(SpectralGeometry.Included, values));
                }
                else if (_currentDriver.GetAngleValue(angleIndex) == "SPEX")
                {
                    curveList.Add(new SpectralCurve(SpectralGeometry.Excluded, values));
                }
            }

            // Raised when no angle matched SPIN or SPEX, because the colour conversion below needs
            // at least one curve.
            if (curveList.Count <= 0)
            {
                throw new Exception("No spectral data was found.");
            }

            var gloss = GetGlossValueForSample(sampleIndex);

            // Colour is derived from the first kept curve, so whichever of SPIN or SPEX the driver
            // lists first drives XYZ, CIELab and RGB.
            var XYZ = _colorLib.ReflToXYZ(curveList[0].Reflectance, CalibrationPlaqueIlluminantObserver);
            var CIELab = _colorLib.XYZtoCIELab(XYZ, CalibrationPlaqueIlluminantObserver);
            var sampleColor = _colorLib.XYZtoRGB(XYZ);
            // The timestamp is read after the spectra; a failure here does not stop the build and
            // yields the 1970 fallback.
            var measurementTimestamp = GetSampleTimeStamp(sampleIndex);

            var measurement = new InstrumentMeasurement(curveList, measurementTimestamp, gloss, 0, CIELab, XYZ, InstrumentType.Ci6x.ToString(), serialNumber, calPlaqueSerialNumber, bootVersion, firmwareVersion, CalibrationPlaqueIlluminantObserver, sampleColor);
            return measurement;
        }

        private GlossValue GetGlossValueForSample(int sampleIndex)
        {
            try
            {
                // Execute throws when the response is empty, and the catch below turns that, or a
                // parse failure, into a gloss of 0 rather than failing the whole sample.
                var glossResults = Execute(string.Format(GetSampleMeasurementGlossCommand, sampleIndex)).Trim();
                var gloss = StringUtils.ToFloatEnglish(glossResults);
                var glossValue = new GlossValue(GlossAngle, gloss);
                return glossValue;
            }
            catch (Exception e)
            {
                Log.Warn($"Got Error [{e.Message}] retrieving Gloss for Sample [{sampleIndex}]", e);
                return new GlossValue(GlossAngle, 0);
            }
        }

        private DateTime GetSampleTimeStamp(int sampleIndex)
        {
            try
            {
                var timeStampResults = _currentDriver.Execute(string.Format(GetMeasurementTimeStamp, sampleIndex));
                // Parsed with the en-US culture so month/day order and separators do not depend on
                // the machine's regional settings.
                var timestamp = DateTime.Parse(timeStampResults, CultureInfo.CreateSpecificCulture("en-US"));
                return timestamp;
            }
            catch (Exception e)
            {
                Log.Warn(
                    $"Failed to parse timestamp for Sample [{sampleIndex}] with error [{e.Message}].  Returning timestamp of 'Epoch'");
                // Any failure returns 1 Jan 1970 instead of throwing, so one bad timestamp does
                // not stop a bulk retrieval.
                return new DateTime(1970, 1, 1);
            }
        }

        private void ConnectAndVerify()
        {            
            // Works only on the layer picked earlier; it never retries the other layers.
            bool connected = _currentDriver.Connect();
            if (!connected)
            {
                // The status code is the driver's last error code in hex, read right after the
                // failed Connect.
                throw CreateAndLogException(_currentDriver.GetLastErrorString(), GetErrorCodeHex(), "Connect");                
            }
        }

        /// <summary>
        /// Logs the failure, stores it in LastInstrumentError and returns it; callers either throw
        /// it or pass it to MeasurementError or CalibrateException.
        /// </summary>
        private Exception CreateAndLogException(string msg, string statusCode, string cmd)
        {
            Log.Error($"Error While Performing Command [{cmd}]: StatusCode[{statusCode}]  Description[{msg}]");
            // Need to make a "fake" inner exception to use the strings that WombatPortableSession will look for
            LastInstrumentError = new Exception(msg, new Exception(statusCode));
            return LastInstrumentError;
        }

        public void CreateLastKnownConnectionFor(InstrumentType instrumentType)
        {
            // Runs the full auto-detection again; no record of the previously chosen layer is kept
            // here.
            CreateAutoConnection(instrumentType);
        }

        public bool IsConnected()
        {
            lock (PollingLock)
            {
                // Locked so this check, which may run on another thread, does not interleave with
                // polling calls on the driver.
                return _currentDriver.IsConnected();
            }
        }

        public void DestroyConnection()
        {
            // The null check lets this run before any layer was ever chosen, such as after a first
            // failed auto connection.
            if (_currentDriver != null)
            {
                Disconnect();
            }
            _isConnectionCreated = false;
        }

        public List<IDiagnosticResult> RunDiagnostics()
        {
            // No diagnostics are offered; IsDiagnosticsSupported reports false to match.
            return new List<IDiagnosticResult>();
        }

        public bool IsDiagnosticsSupported()
        {
            return false;
        }

        public void ConnectForCalibration()
        {
            ConnectAndVerify();
        }

        public void DisconnectCalibration()
        {
            Disconnect();
        }

        public void CancelCurrentCalibration()
        {
            // The flag is set before the connection check so the polling loop stops even when no
            // abort can be sent.
            _isCalCancelled = true;
            if (!_currentDriver.IsConnected())
            {
                // only way to hit this code is PDA Pressing Done on an error screen and then Cancel (which will cancel a "nonError" state.
                return;
            }
            // Asks the device to stop; the loop in PollForCalibration then sees the flag and
            // returns without raising any event.
            _currentDriver.AbortCalibration();
        }

        public void PollForCalibration(ECalibrationType calibrationType)
        {
            // Cleared at the start, so a cancel requested before this call begins has no effect.
            _isCalCancelled = false;
            try
            {
                // An unsupported type is reported through CalibrateException without connecting;
                // the finally block still runs DisconnectCalibration.
                if (!IsCalibrationSupported(calibrationType))
                {
                    CalibrateException(calibrationType, new ApplicationException($"Calibration type [{calibrationType}] not supported"));
                    return;
                }

                ConnectForCalibration();

                // Polling calibration uses pressure reading mode, while PerformSpotCalibration
                // uses software mode.
                SetReadingModePressure();
                // The return value is not checked here; the outcome is read from GetCalProgress
                // below instead.
                _currentDriver.CalibrateStep(calibrationType.ToString());
                var calProgress = _currentDriver.GetCalProgress();
                // Example: a progress value of Calibrating on the first two reads and then
                // Complete takes about two 250 ms sleeps before leaving the loop.
                while (!_isCalCancelled && calProgress == (int)CalibrateProgressionResult.Calibrating)
                {
                    _sleep.SleepMS(CalibrationPollingInterval);
                    // Lock to avoid interleaving with IsConnected calls from the TSS Service Monitor thread
                    lock (PollingLock)
                    {
                        calProgress = _currentDriver.GetCalProgress();
                    }
                }

                // A cancelled run raises no success or error event; the finally block still
                // disconnects.
                if (_isCalCancelled)
                {
                    return;
                }

                // Any final progress other than Complete is reported as an error with the driver's
                // last error text and code.
                if (calProgress != (int)CalibrateProgressionResult.Complete)
                {
                    CreateAndLogException(_currentDriver.GetLastErrorString(), GetErrorCodeHex(), $"Calibrate {calibrationType}");
                    CalibrateException(calibrationType, LastInstrumentError);
                    return;
                }

                CalibrateSuccess(calibrationType);
            }
            catch (Exception e)
            {
                // Exceptions from connecting, setting the option or the steps above all end up in
                // CalibrateException.
                CalibrateException(calibrationType, e);
            }
            finally
            {
                // Runs on every exit path, including the early returns above.
                DisconnectCalibration();
            }
        }

        private string GetErrorCodeHex()
        {
            // Formats the code as uppercase hex; for example 255 becomes "0xFF".
            return $"0x{_currentDriver.GetLastErrorCode().ToString("X")}";
        }

        private string Execute(string cmd)
        {
            // An empty response counts as a failure; the error built from the driver's last error
            // is thrown with the command text.
            string result = _currentDriver.Execute(cmd);
            if (result.IsEmpty())
            {
                throw CreateAndLogException(_currentDriver.GetLastErrorString(), GetErrorCodeHex(), "Execute : " + cmd);
            }
            return result;
        }

        private void SetReadingModePressure()
        {
            SetOption(ReadingModeOption, ReadingModeSettingPressure);
        }

        private void SetOption(string setting, string option)
        {
            // A false return from the driver is turned into a logged exception that names "Set
            // Option" as the command.
            if (!_currentDriver.SetOption(setting, option))
            {
                throw CreateAndLogException(_currentDriver.GetLastErrorString(), GetErrorCodeHex(), "Set Option");
            }
        }

        public void PerformSpotCalibration(ECalibrationType calibrationType)
        {
            _isCalCancelled = false;
            try
            {
                if (!IsCalibrationSupported(calibrationType))
                {
                    CalibrateException(calibrationType, new ApplicationException($"Calibration type [{calibrationType}] not supported"));
                    return;
                }

                ConnectForCalibration();

                SetReadingModeSoftware();
                // Here the step's own boolean result decides success, with no progress polling.
                var calStatus = _currentDriver.CalibrateStep(calibrationType.ToString());
                if (!calStatus)
                {
                    CreateAndLogException(_currentDriver.GetLastErrorString(), GetErrorCodeHex(), "Calibrate");
                    // Every path disconnects before raising an event, so handlers see the
                    // instrument already disconnected.
                    DisconnectCalibration();
                    CalibrateException(calibrationType, LastInstrumentError);
                    return;
                }
                
                DisconnectCalibration();
                CalibrateSuccess(calibrationType);
            }
            catch (Exception e)
            {
                // An exception thrown here by DisconnectCalibration would escape, since no handler
                // wraps this block.
                DisconnectCalibration();
                CalibrateException(calibrationType, e);
            }
        }

        private void SetReadingModeSoftware()
        {
            SetOption(ReadingModeOption, ReadingModeSettingSoftware);
        }

        public bool IsCalibrationSupported(ECalibrationType calibrationType)
        {
            // The driver returns steps separated by semicolons; the enum name must match one entry
            // exactly and case-sensitively, with no trimming of spaces.
            string[] calValues = _currentDriver.GetCalSteps().Split(';');
            return calValues.Any(calStep => calibrationType.ToString() == calStep);
        }

        public bool IsCalibrationRequired()
        {
            // The connect runs outside the try, so a failed connect throws without the Disconnect
            // below.
            ConnectAndVerify();
            try
            {
                return IsCalibrationRequiredAlreadyConnected();
            }
            finally
            {
                Disconnect();
            }
        }

        public bool IsCalibrationRequiredAlreadyConnected()
        {
            // Returns the driver's calibration status as is, with no connect or disconnect; the
            // caller must hold an open connection.
            return _currentDriver.GetCalStatus();
        }

        public EInstrumentActivationType GetCalibrationActivationType()
        {
            return EInstrumentActivationType.User;
        }

        public event CalibrationComplete CalibrateSuccess;
        public event CalibrationComplete CalibrateFail;
        public event CalibrationError CalibrateException;

        public bool IsVerifyInstrumentCalibrationSupported()
        {
            return false;
        }

        public void VerifyCalibration()
        {
            // Always throws; IsVerifyInstrumentCalibrationSupported reports false to match.
            throw new ApplicationException("Verify calibration is not supported for Ci6x Driver devices");
        }

        public event VerifyComplete VerifyComplete;

        public EInstrumentActivationType GetMeasurementActivationType()
        {
            return EInstrumentActivationType.User;
        }

        public void ConnectForMeasurement()
        {
            ConnectAndVerify();
        }

        public void DisconnectMeasurement()
        {
            Disconnect();
        }

        public void CancelCurrentMeasurement()
        {
            // Only the wait loop in PollForMeasurement reads this flag; a PerformMeasurement
            // already in progress is not stopped by it.
            _isMeasCancelled = true;
        }

        public void PerformMeasurement()
        {
            // Cleared first, so a cancel made before this call does not carry over.
            _isMeasCancelled = false;
            try
            {
                // Software reading mode lets the driver trigger the reading directly, unlike the
                // pressure mode used when polling.
                SetReadingModeSoftware();
                // A false result is reported through MeasurementError and GetMeasurementResult is
                // not called.
                bool MeasureResult = _currentDriver.Measure();
                if (MeasureResult == false)
                {
                    MeasurementError(CreateAndLogException(_currentDriver.GetLastErrorString(), GetErrorCodeHex(), "Measure"));
                    return;
                }
                // Failures while building the result are caught below and raised through
                // MeasurementError, so this method itself does not throw.
                MeasurementSuccess(GetMeasurementResult());
            }
            catch (Exception e)
            {
                MeasurementError(e);
            }
        }

        // Used this so that we can safely re-verify the instrument has not been disconnected at the time we are waiting to measure
        private bool IsMeasurementDataReady()
        {
            lock(PollingLock)
            {
                // Locked for the same reason as IsConnected, so a disconnect cannot interleave
                // with the data-ready check.
                return _currentDriver.IsDataReady();
            }
        }

        public void PollForMeasurement()
        {
            // Resetting the flag here means only cancels made after the call starts end the wait.
            _isMeasCancelled = false;
            try
            {
                // set the reading mode to Pressure for polling, that is why we need a seperate method
                // for polling vs perform measurement
                SetReadingModePressure();
                
                 // need to allow other windows of service to know when a polling measurement has
                // been taken so that the session can update correctly
                Execute(SetGuiMeasurementCommand);
                
                // There is no timeout: the loop ends only when data is ready or a cancel sets the
                // flag, checking every 250 ms.
                while (!_isMeasCancelled && !IsMeasurementDataReady())
                {
                    _sleep.SleepMS(MeasurementPollingInterval);
                }

                if (_isMeasCancelled)
                {
                    // Cancellation raises MeasurementCancelled instead of MeasurementError.
                    MeasurementCancelled();
                    return;
                }

                // A nonzero last error code after data is ready is reported as a failed
                // measurement rather than read as data.
                var errorCode = _currentDriver.GetLastErrorCode();
                if (errorCode != 0)
                {
                    MeasurementError(CreateAndLogException(_currentDriver.GetLastErrorString(), GetErrorCodeHex(), "Measure"));
                    return;
                }

                MeasurementSuccess(GetMeasurementResult());
            }
            catch (Exception e)
            {
                MeasurementError(e);
            }
        }

        private IMeasurement GetMeasurementResult()
        {
            // Same curve building as GetCurrentSampleMeasurement, but it reads the live spectral
            // buffer instead of a stored sample.
            var wavelengths = _currentDriver.GetWavelengths();
            var angles = _currentDriver.GetAngles();

            var curveList = new List<ISpectralCurve>();
            for (var angle = 0; angle < angles; angle++)
            {
                List<ISpectralValue> values = new List<ISpectralValue>();
                for (var wavelength = 0; wavelength < wavelengths; wavelength++)
                {
                    // GetSpectralData reads the reading just taken; no sample index is selected
                    // first.
                    values.Add(new SpectralValue(_currentDriver.GetWavelengthValue(wavelength), _currentDriver.GetSpectralData(angle, wavelength)));
                }

                if (_currentDriver.GetAngleValue(angle) == "SPIN")
                {
                    curveList.Add(new SpectralCurve(SpectralGeometry.Included, values));
                }
                else if (_currentDriver.GetAngleValue(angle) == "SPEX")
                {
                    // As in the stored path, only SPIN and SPEX angles are kept, and the first
                    // kept curve feeds the colour conversion below.
                    curveList.Add(new SpectralCurve(SpectralGeometry.Excluded, values));
                }
            }

            if (curveList.Count <= 0)
            {
                throw new Exception("No spectral data was found.");
            }

            // Unlike GetGlossValueForSample, an empty gloss response here throws and the caller
            // raises MeasurementError.
            var gloss = Execute(GetMeasurementGlossCommand).Trim();
            var gv = StringUtils.ToFloatEnglish(gloss);
            Log.Info($"Measure Completed with Gloss Value: [{gv}].");
            // Only Ci6x versions that support gloss have the "sample get gloss command, so always returns value with specific GlossAngle"
            GlossValue glossValue = new GlossValue(GlossAngle, gv);

            var XYZ = _colorLib.ReflToXYZ(curveList[0].Reflectance, CalibrationPlaqueIlluminantObserver);
            var CIELab = _colorLib.XYZtoCIELab(XYZ, CalibrationPlaqueIlluminantObserver);
            var sampleColor = _colorLib.XYZtoRGB(XYZ);
            // Index 0 asks the device for the timestamp of the current reading rather than a
            // stored sample.
            var measurementTimestamp = GetSampleTimeStamp(0);

            // Each metadata getter issues its own device command, so the version command runs
            // three times for one measurement.
            var measurement = new InstrumentMeasurement(curveList, measurementTimestamp, glossValue, 0, CIELab, XYZ, InstrumentType.Ci6x.ToString(), 
                GetSerialNumber(), GetCalPlaqueSerialNumber(), GetBootVersion(), GetFirmwareVersion(), 
                CalibrationPlaqueIlluminantObserver, sampleColor);

            return measurement;


        }

        private string GetBootVersion()
        {
            // Takes token 2 of the version response; a response with fewer than three tokens
            // throws IndexOutOfRangeException.
            var versionResults = Execute(GetVersionInfoCommand);
            return versionResults.Split(' ')[2];
        }

        private string GetCalPlaqueSerialNumber()
        {
            // The raw response is returned without trimming or parsing.
            return Execute(GetCalPlaqueSerialCommand);
        }

        public void PerformMeasurementWithTextureVerify()
        {
            throw new ApplicationException("Measurement with Texture Verify is not supported for Ci6xDriver devices");
        }

        public event MeasurementSuccess MeasurementSuccess;
        public event MeasurementError MeasurementError;
        public event Action MeasurementCancelled;

        public void ConnectForInstrumentInformation()
        {
            ConnectAndVerify();
        }

        public void DisconnectInstrumentInformation()
        {
            Disconnect();
        }

        public string GetSerialNumber()
        {
            // Read directly from the driver layer, so an empty response is returned as is rather
            // than thrown.
            return _currentDriver.GetSerialNum();
        }

        public string GetFirmwareVersion()
        {
            // Example: "x Ci64 1.0 2.3" yields "2.3"; with fewer than four tokens an empty string
            // is returned.
            var v = Execute(GetVersionInfoCommand).Split(' ');
            if (v.Count() > 3)
            {
                return v[3];
            }
            return "";
        }

        public string GetModelNumber()
        {
            var versionResults = Execute(GetVersionInfoCommand);
            // Takes token 1 of the version response and throws if there is no second token.
            return versionResults.Split(' ')[1];
        }

        public double[] GetCalibrationPlaqueValues()
        {
            // Opens the connection itself and closes it in the finally block, so callers must not
            // already rely on an open session.
            ConnectForInstrumentInformation();
            try
            {
                var response = Execute(GetCalPlaqueSpinValuesCommand);
                string[] ciCalPlaqueValues = response.Split(' ');
                // A wrong count is only logged; the array below follows the actual number of
                // tokens.
                if (ciCalPlaqueValues.Length != 33)
                {
                    Log.Error($"The get calibration plaque values command has returned an invalid number of results.  Expecting 33 values, got {ciCalPlaqueValues.Length} values.");
                }

                double[] plaqueValues = new double[ciCalPlaqueValues.Length];

                for (int i = 0; i < ciCalPlaqueValues.Length; i++)
                {
                    // English number parsing, as for the XYZ values, so results do not depend on
                    // the machine culture.
                    plaqueValues[i] = ciCalPlaqueValues[i].ToDoubleEnglish();
                }

                return plaqueValues;
            }
            finally
            {
                DisconnectInstrumentInformation();
            }
        }

        public XYZLAB GetCalibrationPlaqueXYZLAB()
        {
            var calValues = GetCalibrationPlaqueValues();
            // Copies 31 values starting at index 1. If the plaque values follow
            // _calibrationWavelengths, these are 400 to 700 nm; a response with fewer than 32
            // values makes Array.Copy throw.
            var reflectances = new double[31];
            Array.Copy(calValues, 1, reflectances, 0, 31);

            // The plaque reflectances are converted under the same illuminant/observer as
            // measurements, so both can be compared.
            var xyz = _colorLib.ReflToXYZ(reflectances, CalibrationPlaqueIlluminantObserver);
            var lab = _colorLib.XYZtoCIELab(xyz, CalibrationPlaqueIlluminantObserver);
            var xyzLab = new XYZLAB(xyz, lab);
            return xyzLab;
        }

        public string[] GetCalibrationWavelengths()
        {
            // Returns the field's own array, so a caller that changes an element changes what
            // later calls return.
            return _calibrationWavelengths;
        }

        public bool IsChangeSpotSizeSupported()
        {
            // Spot size cannot be changed; the three spot-size methods below always throw.
            return false;
        }

        public void SetSmallSpotSize()
        {
            throw new ApplicationException("Spot size adjustment is not supported for Ci6xDriver devices");
        }

        public void SetLargeSpotSize()
        {
            throw new ApplicationException("Spot size adjustment is not supported for Ci6xDriver devices");
        }

        public ESpotSize GetCurrentSpotSize()
        {
            throw new ApplicationException("Spot size adjustment is not supported for Ci6xDriver devices");
        }

        public bool IsInstrumentInNormalPosition()
        {
            // Always reports the normal position; the instrument position is not queried.
            return true;
        }

        /// <summary>
        /// Does nothing; background light control is accepted but has no effect for this device.
        /// </summary>
        public void EnableBackgroundLights()
        {
        }

        public void DisableBackgroundLights()
        {
        }

        public bool IsPerformMeasurementWithTextureVerifySupported()
        {
            return false;
        }

        public bool IsGlossSuppliedWithMeasurement()
        {
            // Reports true because both measurement paths attach a GlossValue, even when the
            // stored-sample path falls back to zero.
            return true;
        }
    }
}
