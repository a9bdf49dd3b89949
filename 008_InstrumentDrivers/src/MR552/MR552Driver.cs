/*
 * Drives a 552 spot instrument through an XDS4Driver object, covering port discovery, live and
 * stored measurements, calibration steps and calibration-plaque readings. Port discovery finds a
 * serial port that accepts a connection, saves it in the settings and closes it again. After that,
 * some operations (plaque readings, the calibration-required check, spot calibration) connect and
 * disconnect around themselves, while others rely on the caller pairing a Connect* method with its
 * Disconnect* counterpart. Live results, stored samples and plaque values are all converted to
 * XYZ, Lab and an RGB swatch through IColorLib under D50/2°. A static lock serializes readiness
 * polls, connection checks, disconnects and the measurement-mode command.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using ColorLibWrapper;
using ColorLibWrapper.ColorSpace;
using log4net;
using InstrumentDrivers.Ci6x;
using InstrumentDrivers.Measurement;
using SoldaTix.Utility;

namespace InstrumentDrivers.MR552
{
    /// <summary>
    /// Spot Device Handler for 552 Devices
    /// </summary>
    internal class MR552Driver : IWombatDriver, IWombatPortableDriver, ISupportedDriver
    {
        private const string GetCalPlaqueSerialCommand = "12XD";
        private const string GetCalPlaqueValuesCommand = "06XD"; // This is in the Low Level Serial Commands Document and the Comm library SDK doc so is considered public API
        private const string GetVersionInfoCommand = "SV"; // This is the Version Info Command, returns model, serial, firmware version
        private const string GetBootVersionCommand = "BV"; // This is the Boot Version Command
        /// <summary>
        /// The {0} placeholder takes the sample index. GetSampleTimeStamp fills it with the 1-based
        /// stored index, or with 0 for a fresh measurement.
        /// </summary>
        private const string GetSampleInformation = "{0}02GM"; // This queries the specified sample information (timestamp)
        /// <summary>
        /// This option name is used for both reading and writing. Reading its options through
        /// GetSettingOptions gives the ';'-separated list of candidate ports, and writing it
        /// through SetOption selects the port that Connect will use.
        /// </summary>
        private const string ConnectionMethodSetting = "Connection_Method";
        /// <summary>
        /// Every reflectance-to-XYZ and XYZ-to-Lab conversion in this driver uses this
        /// illuminant/observer pair, whether the data is live, stored or from the plaque. It is
        /// also stored in each InstrumentMeasurement.
        /// </summary>
        private const EIllumObs CalibrationPlaqueIlluminantObserver = EIllumObs.D50_2;
        /// <summary>
        /// A cancel request is noticed at most one interval after the readiness check that is
        /// already in progress returns.
        /// </summary>
        private const int MeasurementPollingInterval = 250; // this is the amount of time in milliseconds to delay between polls when asking the driver if data is ready
        /// <summary>
        /// Stored-sample indices above this value are never read. It is also the default count for
        /// RetrievedStoredSamples.
        /// </summary>
        private const int MaximumNumberOfSamples = 4000;

        /// <summary>
        /// All device traffic goes through this object. Whether the device is actually connected is
        /// asked of it, not tracked here.
        /// </summary>
        private readonly XDS4Driver _mr552XDS4;
        private readonly IColorLib _colorLib;
        private readonly ISleep _sleep;
        private readonly IInstrumentDriverSettings _settings;

        // connection information
        private bool _isConnectionCreated;
        /// <summary>
        /// CancelCurrentMeasurement sets this, possibly from another thread, and the
        /// PollForMeasurement loop reads it. Both measurement entry points reset it to false when
        /// they start, so a cancel only takes effect if it arrives after the call has begun.
        /// </summary>
        private bool _isMeasCancelled;
        private static readonly ILog Log = LogManager.GetLogger(typeof(MR552Driver));
        /// <summary>
        /// The field is static, so one lock is shared by every driver instance. It keeps a
        /// readiness poll from running at the same time as a disconnect, a connection check or the
        /// measurement-mode commands.
        /// </summary>
        private static readonly object PollingLock = new object();

        /// <summary>
        /// There are 21 entries, matching the count that GetCalibrationPlaqueValues expects from
        /// the plaque command. SynthesizeCalPlaqueValuesTo31Point reads its input in this order.
        /// </summary>
        private readonly String[] _calibrationWavelengths = new[]
        {
            "390", "400", "410", "420", "430", "440", "450", "460", "480",  "500", "520", "540", "560", "580", "600", "620", "640", "660", "680", "700", "710"
        };

        /// <summary>
        /// Builds the concrete device object, colour library and sleeper, then hands them to the
        /// full constructor.
        /// </summary>
        internal MR552Driver(IInstrumentDriverSettings settings)
            : this(new XDS4Driver("552.dll"), new ColorLib(), new ThreadSleep(), settings)
        {
        }

        /// <summary>
        /// Takes every collaborator from the caller. The connection flag starts false, so the
        /// driver counts as not set up until one of the Create* methods succeeds.
        /// </summary>
        internal MR552Driver(XDS4Driver mr552, IColorLib colorLib, ISleep sleep, IInstrumentDriverSettings settings)
        {
            _mr552XDS4 = mr552;
            _colorLib = colorLib;
            _sleep = sleep;
            _settings = settings;
            LastInstrumentError = null;
            _isConnectionCreated = false;
            _isMeasCancelled = false;
        }

        #region IWombatDriver interface methods and event declarations

        public int MaximumSamplesToRetrieve { get { return 1; } }
        
        public void SetOption(string setting, string option)
        {
            // A false return from the device is turned into an exception that carries the device's
            // error text and its hex error code. That exception is also stored in
            // LastInstrumentError.
            if (!_mr552XDS4.SetOption(setting, option))
                throw CreateAndLogException(_mr552XDS4.GetLastErrorString(), GetErrorCodeHex(), "Set Option");
        }

        public string GetAvailableSettings()
        {
            return _mr552XDS4.GetAvailableSettings();
        }

        public string GetSettingOptions(string param)
        {
            return _mr552XDS4.GetSettingOptions(param);
        }

        private IEnumerable<String> GetAvailableComPorts()
        {
            var availablePorts = GetSettingOptions(ConnectionMethodSetting).Split(';');    // the port names are separated by ';'
            // Empty entries are not removed. An empty options string therefore yields a single
            // empty port name, which CreateAutoConnection will still try.
            return availablePorts;
        }

        // spot measurement events
        public event CalibrationComplete CalibrateSuccess;
        /// <summary>
        /// CalibrateSuccess and CalibrateException are raised on the thread that called
        /// PerformSpotCalibration, after the device has been disconnected.
        /// </summary>
        public event CalibrationComplete CalibrateFail;
        public event CalibrationError CalibrateException;

        /// <summary>
        /// VerifyComplete is not raised by any code shown here, because VerifyCalibration always
        /// throws.
        /// </summary>
        public event VerifyComplete VerifyComplete;

        /// <summary>
        /// The measurement events are invoked without a null check, so handlers must be attached
        /// before PerformMeasurement or PollForMeasurement is called.
        /// </summary>
        public event MeasurementSuccess MeasurementSuccess;
        public event MeasurementError MeasurementError;
        public event Action MeasurementCancelled;
        /// <summary>
        /// Holds the exception most recently built by CreateAndLogException or
        /// CreateAndLogConnectionException. The constructor clears it, and nothing else resets it.
        /// </summary>
        public Exception LastInstrumentError { get; private set; }

        #endregion

        #region IWombatDeviceHandler interface methods

        /// <summary>
        /// Returns the List of Supported Spot Devices
        /// </summary>
        /// <returns>List(InstrumentType)</returns>
        public IEnumerable<InstrumentType> GetSupportedSpotDevices()
        {
            // The only model listed is the 552.
            return new List<InstrumentType> { InstrumentType.MR552 };
        }

        /// <summary>
        /// Returns the List of Supported Portable Devices
        /// </summary>
        /// <returns>List(InstrumentType)</returns>
        public IEnumerable<InstrumentType> GetSupportedPortableDevices()
        {
            return new List<InstrumentType> { InstrumentType.MR552 };
        }

        /// <summary>
        /// Returns the Class to handle Spot Devices
        /// </summary>
        /// <returns>IWombatDeviceHandler</returns>
        public IWombatDriver GetSpotMeasurementDriver()
        {
            // The spot driver and the portable driver are the same instance, so the connection
            // flag, the cancel flag and the device object are shared between both roles.
            return this;
        }

        /// <summary>
        /// Returns the Class to handle Portable Devices
        /// </summary>
        /// <returns>IWombatDeviceHandler</returns>
        public IWombatPortableDriver GetPortableDriver()
        {
            return this;
        }

        /// <summary>
        /// Whether the Connection is Created
        /// </summary>
        /// <returns>bool</returns>
        public bool IsConnectionCreated()
        {
            // True means a port was found that accepted a connection. It does not mean a
            // connection is open, because both Create* methods disconnect again before returning;
            // use IsConnected for the live state.
            return _isConnectionCreated;
        }

        /// <summary>
        /// Create a Connection Using the Previously Used Address.
        /// </summary>
        public void CreateLastKnownConnectionFor(InstrumentType instrumentType)
        {
            // check for last known connection setting
            if (StringUtils.IsEmpty(_settings.ConnectionMethod552))
            {
                // With no saved port there is nothing to try, so the method fails before any
                // device call is made.
                Log.Error(
                    string.Format("User attempted to recreate a known connection for a device [{0}] that they had no connection settings for", instrumentType));
                throw new ConnectionFailedException("INSTRUMENT_ERROR_DRIVER_CREATE_CONNECTION_FAILURE");
            }

            // set the connection setting and connect, if that fails, destroy the connection
            Log.Info(string.Format("Attempting to connect using serial port '{0}'", _settings.ConnectionMethod552));
            // The result of SetOption is ignored; only a failed Connect is reported.
            _mr552XDS4.SetOption(ConnectionMethodSetting, _settings.ConnectionMethod552);
            if (!_mr552XDS4.Connect())
            {
                Log.Error(
                    string.Format(
                        "Failed to recreate spot device connection with driver error [{0}] and error code [{1}] using serial port [{2}]", _mr552XDS4.GetLastErrorString(), _mr552XDS4.GetLastErrorCode(), _settings.ConnectionMethod552));
                // No DestroyConnection is called on this path, so any earlier device state is left
                // as it was.
                _isConnectionCreated = false;
                throw new ConnectionFailedException("INSTRUMENT_ERROR_DRIVER_CREATE_CONNECTION_FAILURE");
            }

            // The port has been proven to work, so the flag is set and the connection is closed.
            // Later Connect calls reuse the port option that SetOption set.
            _isConnectionCreated = true;
            Disconnect();
        }

        /// <summary>
        /// Create A Serial Connection Using the First COM port that allows creating a connection to a Device.
        /// </summary>
        /// <param name="instrumentType"></param>
        public void CreateAutoConnection(InstrumentType instrumentType)
        {
            // Only the 552 is accepted. Any other type is logged and rejected before any device
            // call is made.
            if (instrumentType != InstrumentType.MR552)
            {
                var msg = string.Format("Attempted to create a connection for an instrument [{0}] not supported by the 552 Driver", instrumentType);
                Log.Error(msg);
                throw new ApplicationException(msg);
            }

            // Explicitly disconnect first in case there are ever multiple connection methods on the 552 XDS COM object
            _mr552XDS4.Disconnect();

            // The ports are tried in the order the device object lists them, and the first one
            // that connects wins.
            var availablePorts = GetAvailableComPorts();

            var portNameFound = false;
            // Loop through the available ports until one can create a connection, this allows us to still
            // find a device that is connected, even when other devices are also connect, but not
            // accepting connections

            foreach (var portName in availablePorts)
            {
                Log.Info(string.Format("Attempting to connect using serial port '{0}'", portName));
                // Each attempt overwrites the port option, so after a complete failure the option
                // holds the last port that was tried.
                _mr552XDS4.SetOption(ConnectionMethodSetting, portName);
                if (_mr552XDS4.Connect())
                {
                    portNameFound = true;
                    // The winning port is saved so that CreateLastKnownConnectionFor can reconnect
                    // to it later without scanning again.
                    _settings.ConnectionMethod552 = portName;
                    break;
                }
                else
                {
                    Log.Warn(string.Format("Failed to connect using serial port '{0}'", portName));
                }
            }

            // The error text and code logged here belong to the last port attempt only.
            if (!portNameFound)
            {
                var msg = String.Format("Failed to connect using 552 driver with driver error [{0}] and error code [{1}]", _mr552XDS4.GetLastErrorString(), _mr552XDS4.GetLastErrorCode());
                Log.Error(msg);
                // Clears the connection flag and issues a Disconnect under the lock before the
                // exception is thrown.
                DestroyConnection();
                throw new ConnectionFailedException("INSTRUMENT_ERROR_DRIVER_CREATE_CONNECTION_FAILURE");
            }

            // Same outcome as a successful CreateLastKnownConnectionFor: the port is known to work
            // and the connection is closed again.
            _isConnectionCreated = true;
            Disconnect();
        }

        public void ConnectPortable()
        {
            ConnectAndVerify();
        }

        public void DisconnectPortable()
        {
            Disconnect();
        }

        /// <summary>
        /// Destroy the Device Handle
        /// </summary>
        public void DestroyConnection()
        {
            // After disconnecting, the flag is cleared, so callers must run a Create* method again
            // before relying on IsConnectionCreated.
            if (_mr552XDS4 != null)
                Disconnect();
            _isConnectionCreated = false;
        }

        /// <summary>
        /// The stored data will be from startSampleIndex to endSampleIndex inclusively
        /// </summary>
        /// <param name="startSampleIndex">As to where to start retrieving stored data, 1 based inclusive</param>
        /// <param name="endSampleIndex">As to where to end retrieving stored data, 1 based inclusive</param>
        /// <returns>List of stored samples</returns>
        public IEnumerable<IStoredSample> RetrievedStoredSamplesRanged(int startSampleIndex, int endSampleIndex)
        {
            // The timing trace covers the whole ranged retrieval and is written out at the end.
            TimeTracer.Reset();

            // The caller must already be connected through one of the Connect* methods, because
            // this method never connects by itself.
            if (!IsConnected())
            {
                Log.Error("You must first connect to instrument prior to retrieving stored samples.");
                throw new Exception("You must first connect to instrument prior to retrieving stored samples.");
            }

            var storedSamples = new List<StoredSample>();
            // GetNumberOfStoredMeasurements checks the connection a second time and returns the
            // device's sample count.
            var numStoredMeasurements = GetNumberOfStoredMeasurements();
            Console.WriteLine(string.Format("Device has {0} stored samples from device", numStoredMeasurements));
            // Indices are 1-based. The start is raised to 1 and the end lowered to
            // numStoredMeasurements and MaximumNumberOfSamples.
            startSampleIndex = Math.Max(startSampleIndex, 1);
            // For example, a start of 0, an end of 5000 and 120 stored samples give the range
            // 1..120. A start of 50 and an end of 10 give an empty list, because the loop never
            // runs.
            endSampleIndex = Math.Min(endSampleIndex, Math.Min(numStoredMeasurements, MaximumNumberOfSamples));
            Console.WriteLine(string.Format("Retrieving Samples {0} to {1}", startSampleIndex, endSampleIndex));
            for (var sampleIndex = startSampleIndex; sampleIndex <= endSampleIndex; sampleIndex++)
            {
                // Each sample costs separate device calls: one command for the timestamp, a
                // select, and one read per wavelength.
                var ts = GetSampleTimeStamp(sampleIndex);
                // Reads angle 0 only, for the sample just selected with SetCurrentSample.
                var refls = GetReflectancesForSampleIndex(sampleIndex);
                // The 552 is a D50 2 degree device
                var xyz = _colorLib.ReflToXYZ(refls, CalibrationPlaqueIlluminantObserver);
                var color = _colorLib.XYZtoRGB(xyz);
                storedSamples.Add(new StoredSample
                    {
                        DateOfMeasurement = ts,
                        SampleIndex = sampleIndex,
                        Color = color
                    });
            }
            // Sort in place by newest timestamps first
            storedSamples.Sort((a, b) => a.DateOfMeasurement.CompareTo(b.DateOfMeasurement));
            // Sort orders oldest first, so Reverse leaves the newest first. Samples whose
            // timestamp could not be read carry the fallback 1970 value and end up last. List.Sort
            // is not stable, so samples with equal timestamps can come out in any order.
            storedSamples.Reverse();

            TimeTracer.Trace(string.Format("Retrieved {0} samples", storedSamples.Count));
            return storedSamples;
        }

        /// <summary>
        /// Check to see if the device is connected.
        /// </summary>
        /// <returns>True if connected</returns>
        public bool IsConnected()
        {
            // Taking the shared lock keeps this check from running alongside a readiness poll or a
            // disconnect on another thread.
            lock (PollingLock)
            {
                return _mr552XDS4.IsConnected();
            }
        }

        /// <summary>
        /// The number of stored measurements on the device.
        /// </summary>
        /// <returns>Number of stored measurements</returns>
        public int GetNumberOfStoredMeasurements()
        {
            // Throws rather than returning 0 when the device is not connected.
            if (!IsConnected())
            {
                Log.Error("You must first connect to instrument prior to retrieving stored samples.");
                throw new Exception("You must first connect to instrument prior to retrieving stored samples.");
            }
            // The count is used as the highest 1-based index by the retrieval methods.
            return _mr552XDS4.GetSampleCount();
        }

        /// <summary>
        /// Get the data for the stored samples.
        /// </summary>
        /// <param name="maxNumberToRetrieve">The maximum number of samples to retrieve.</param>
        /// <returns>List of stored samples.</returns>
        public IEnumerable<IStoredSample> RetrievedStoredSamples(int maxNumberToRetrieve = MaximumNumberOfSamples)
        {
            TimeTracer.Reset();

            if (!IsConnected())
            {
                Log.Error("You must first connect to instrument prior to retrieving stored samples.");
                throw new Exception("You must first connect to instrument prior to retrieving stored samples.");
            }
            
            var storedSamples = new List<StoredSample>();
            var numStoredMeasurements = GetNumberOfStoredMeasurements();
            Console.WriteLine(string.Format("Device has {0} stored samples from device", numStoredMeasurements));
            // This value is used only in the log message. The loop bounds come from the next line.
            var numToRetrieve = Math.Min(numStoredMeasurements, maxNumberToRetrieve);
            Console.WriteLine(string.Format("Retrieving {0} stored samples from device", numToRetrieve));
            // Walks back from the newest index. For example, with 100 stored samples and a maximum
            // of 10, the end index is 91 and indices 100 down to 91 are read, 10 samples in all. A
            // maximum at or above the count reads everything down to 1.
            var endSampleIndex = Math.Max(1, numStoredMeasurements - maxNumberToRetrieve + 1);
            // A maximum of 0 makes the end index one past the count, so no sample is read.
            for (var sampleIndex = numStoredMeasurements; sampleIndex >= endSampleIndex; sampleIndex--)
            {
                var ts = GetSampleTimeStamp(sampleIndex);
                var refls = GetReflectancesForSampleIndex(sampleIndex);
                // The 552 is a D50 2 degree device
                var xyz = _colorLib.ReflToXYZ(refls, CalibrationPlaqueIlluminantObserver);
                var color = _colorLib.XYZtoRGB(xyz);
                storedSamples.Add(new StoredSample
                {
                    DateOfMeasurement = ts,
                    SampleIndex = sampleIndex,
                    Color = color
                });
            }
            // Sort in place by newest timestamps first
            storedSamples.Sort((a, b) => a.DateOfMeasurement.CompareTo(b.DateOfMeasurement));
            storedSamples.Reverse();

            TimeTracer.Trace(string.Format("Retrieved {0} samples", storedSamples.Count));
            return storedSamples;
        }

        public IMeasurement RetrieveStoredMeasurement(int sampleIndex)
        {
            if (!IsConnected())
            {
                Log.Error("You must first connect to instrument prior to retrieving stored measurement.");
                throw new Exception("You must first connect to instrument prior to retrieving stored measurement.");
            }

            // The device metadata is read before the sample is selected. GetCalPlaqueSerialNumber
            // throws on an empty reply, while the boot and firmware lookups fall back to an empty
            // string.
            var serialNumber = GetSerialNumber();
            var calPlaqueSerialNumber = GetCalPlaqueSerialNumber();
            var bootVersion = GetBootVersion();
            var firmwareVersion = GetFirmwareVersion();

            // Selecting the sample must happen immediately before GetCurrentSampleMeasurement,
            // which reads spectral data from whichever sample is currently selected.
            _mr552XDS4.SetCurrentSample(sampleIndex);
            return GetCurrentSampleMeasurement(sampleIndex, serialNumber, calPlaqueSerialNumber, bootVersion, firmwareVersion);
        }

        public IEnumerable<IMeasurement> RetrieveStoredMeasurements()
        {
            if (!IsConnected())
            {
                Log.Error("You must first connect to instrument prior to retrieving stored measurements.");
                throw new Exception("You must first connect to instrument prior to retrieving stored measurements.");
            }
            var measurements = new List<IMeasurement>();
            // Unlike the stored-sample methods, this one reads every stored sample and ignores
            // MaximumNumberOfSamples.
            var numStoredMeasurements = GetNumberOfStoredMeasurements();
            Console.WriteLine(string.Format("Retrieving {0} stored samples from device", numStoredMeasurements));
            // The metadata is fetched once and reused for every sample, instead of costing four
            // device commands per sample.
            var serialNumber = GetSerialNumber();
            var calPlaqueSerialNumber = GetCalPlaqueSerialNumber();
            var bootVersion = GetBootVersion();
            var firmwareVersion = GetFirmwareVersion();
            // The index is 1-based, and each iteration selects the sample before reading it
            // because the read depends on the current selection.
            for (var sampleIndex = 1; sampleIndex <= numStoredMeasurements; sampleIndex++)
            {
                _mr552XDS4.SetCurrentSample(sampleIndex);
                measurements.Add(GetCurrentSampleMeasurement(sampleIndex, serialNumber, calPlaqueSerialNumber, bootVersion, firmwareVersion));
            }

            // Same ordering as the stored-sample lists: oldest first after the sort, then reversed
            // so the newest comes first.
            measurements.Sort((a, b) => a.DateOfMeasurement.CompareTo(b.DateOfMeasurement));
            measurements.Reverse();

            return measurements;
        }

        public List<IDiagnosticResult> RunDiagnostics()
        {
            // Always empty, which matches IsDiagnosticsSupported returning false.
            return new List<IDiagnosticResult>();
        }

        /// <summary>
        /// Whether the Instrument can support the Diagnostics
        /// </summary>
        /// <returns>bool</returns>
        public bool IsDiagnosticsSupported()
        {
            return false;
        }

        /// <summary>
        /// Connect to the Instrument
        /// </summary>
        public void ConnectForCalibration()
        {
            ConnectAndVerify();
        }

        /// <summary>
        /// Disconnect from the Instrument
        /// </summary>
        public void DisconnectCalibration()
        {
            Disconnect();
        }

        /// <summary>
        /// Cancel the current Calibration
        /// </summary>
        public void CancelCurrentCalibration()
        {
            // If the device is not connected this does nothing and raises no error.
            if (!_mr552XDS4.IsConnected()) return;

            _mr552XDS4.AbortCalibration();
        }

        /// <summary>
        /// Poll for the Calibration
        /// </summary>
        public void PollForCalibration(ECalibrationType calibrationType)
        {
            // The calibration is synchronous so we should nothing to do here
        }

        /// <summary>
        /// Is Calibration Type Supported
        /// </summary>
        /// <param name="calibrationType">Calibration type to be checked for support</param>
        /// <returns>Returns boolean</returns>
        public bool IsCalibrationSupported(ECalibrationType calibrationType)
        {
            // The device reports its calibration step names as one ';'-separated string.
            var supportedCalSteps = _mr552XDS4.GetCalSteps().Split(';');
            // Matches the enum member name exactly, with case and spelling mattering. That same
            // name is what CalibrateStep receives.
            return supportedCalSteps.Any(calStep => calibrationType.ToString() == calStep);
        }

        public void PerformSpotCalibration(ECalibrationType calibrationType)
        {
            try
            {
                // An unsupported type raises CalibrateException without ever connecting, so no
                // disconnect is needed on this path.
                if (!IsCalibrationSupported(calibrationType))
                {
                    CalibrateException(calibrationType, new ApplicationException(String.Format("Calibration type [{0}] not supported", calibrationType)));
                    return;
                }

                // A connection failure throws ConnectionFailedException. The catch below handles
                // it by disconnecting and raising CalibrateException.
                ConnectForCalibration();

                // This call blocks until the step finishes. That is why PollForCalibration has
                // nothing to do.
                var success = _mr552XDS4.CalibrateStep(calibrationType.ToString());

                if (!success)
                {
                    // Only the side effect is used here: the exception is logged and stored in
                    // LastInstrumentError, which is then passed to the handlers.
                    CreateAndLogException(_mr552XDS4.GetLastErrorString(), GetErrorCodeHex(), "Calibrate");
                    // The device is disconnected before any handler runs, so handlers always see a
                    // closed connection.
                    DisconnectCalibration();
                    CalibrateException(calibrationType, LastInstrumentError);
                    return;
                }

                // On success the order is the same: disconnect first, then raise the event.
                DisconnectCalibration();

                // the device calibration calls are synchronous
                CalibrateSuccess(calibrationType);
            }
            catch (Exception e)
            {
                // Covers connection failures, device exceptions and exceptions thrown by a
                // CalibrateSuccess handler. In every case the handlers receive the exception after
                // a disconnect.
                DisconnectCalibration();
                CalibrateException(calibrationType, e);
            }

        }

        /// <summary>
        /// Is the calibration required for this instrument?
        /// </summary>
        public bool IsCalibrationRequired()
        {
            // The connect happens outside the try, so a failed connect throws without running the
            // Disconnect in the finally block.
            ConnectAndVerify();
            try
            {
                // The finally block closes the connection even if the status query throws.
                return IsCalibrationRequiredAlreadyConnected();
            }
            finally
            {
                Disconnect();
            }
        }

        /// <summary>
        /// Is the calibration required for this instrument already connected?
        /// </summary>
        public bool IsCalibrationRequiredAlreadyConnected()
        {
            // Assumes an open connection; IsCalibrationRequired is the variant that opens and
            // closes one itself.
            return _mr552XDS4.GetCalStatus();
        }

        /// <summary>
        /// Get the calibration activation type
        /// </summary>
        public EInstrumentActivationType GetCalibrationActivationType()
        {
            // 552 uses the display screen for calibration but WTAppliation implements the procedure
            return EInstrumentActivationType.InstrumentDisplay;
        }

        /// <summary>
        /// Is Verify Instrument Calibration Supported by the device?
        /// </summary>
        public bool IsVerifyInstrumentCalibrationSupported()
        {
            // False here is consistent with VerifyCalibration always throwing.
            return false;
        }

        public void VerifyCalibration()
        {
            throw new ApplicationException("Verify calibration is not supported for 552 Driver devices");
        }

        #endregion

        #region ISpotMeasurementDevice interface methods

        public EInstrumentActivationType GetMeasurementActivationType()
        {
            // The user triggers each measurement on the instrument. PollForMeasurement is the path
            // that waits for it.
            return EInstrumentActivationType.User;
        }

        /// <summary>
        /// Connect to the Instrument
        /// </summary>
        public void ConnectForMeasurement()
        {
            // If the connect fails, ConnectionFailedException is thrown before any
            // measurement-mode command is sent.
            ConnectAndVerify();
            SetInstrumentToMeasurementMode();   // Used to resolve issue where laser is pointing down on setup screens between measurements (which took measurement reading slightly high)
        }

        /// <summary>
        /// Disconnect the Instrument
        /// </summary>
        public void DisconnectMeasurement()
        {
            Disconnect();
        }

        /// <summary>
        /// Cancel the Current Measurement
        /// </summary>
        public void CancelCurrentMeasurement()
        {
            // Only PollForMeasurement checks this flag. PerformMeasurement resets it when it
            // starts and never reads it again.
            _isMeasCancelled = true;
        }

        /// <summary>
        /// Perform Measurement with Texture Verification
        /// </summary>
        public void PerformMeasurementWithTextureVerify()
        {
            // HasTextureVerify-style support is reported as false by
            // IsPerformMeasurementWithTextureVerifySupported, matching this exception.
            throw new ApplicationException("Measurement with Texture Verify is not supported for 552 devices");
        }

        public void PerformMeasurement()
        {
            // we reset this between measurements unless the UI is already cancelling calibrations at the time this might get called
            _isMeasCancelled = false;

            try
            {
                // Measure blocks until the device finishes. Its false return is turned into an
                // exception that is passed to MeasurementError instead of being thrown.
                if (!_mr552XDS4.Measure())
                {
                    MeasurementError(CreateAndLogException(_mr552XDS4.GetLastErrorString(), GetErrorCodeHex(), "Measure"));
                    return;
                }

                // Reads the fresh result, including its metadata commands. Any failure while doing
                // so reaches MeasurementError through the catch below.
                MeasurementSuccess(GetMeasurementResult());
            }
            catch (Exception ex)
            {
                MeasurementError(ex);
            }
        }

        public void PollForMeasurement()
        {
            // Resetting here means only a cancel issued while this loop is running will stop it.
            _isMeasCancelled = false;

            try
            {
                // Each readiness check takes the shared lock. Sleeping happens outside the lock,
                // so a disconnect or cancel can run between polls.
                while (!_isMeasCancelled && !IsMeasurementDataReady())
                {
                    _sleep.SleepMS(MeasurementPollingInterval);
                }

                // Cancellation is checked before the device error code, so a cancelled wait always
                // ends in MeasurementCancelled.
                if (_isMeasCancelled)
                {
                    MeasurementCancelled();
                    return;
                }

                // A nonzero code after readiness means the device reported data ready together
                // with an error. That case is sent to MeasurementError without reading any data.
                if (_mr552XDS4.GetLastErrorCode() != 0)
                {
                    MeasurementError(CreateAndLogException(_mr552XDS4.GetLastErrorString(), GetErrorCodeHex(), "Measure"));
                    return;
                }

                MeasurementSuccess(GetMeasurementResult());
            }
            catch (Exception ex)
            {
                MeasurementError(ex);
            }
        }

        private bool IsMeasurementDataReady()
        {
            // Uses the same shared lock as Disconnect, so a poll never runs during a disconnect.
            lock (PollingLock)
            {
                return _mr552XDS4.IsDataReady();
            }
        }

        private void Disconnect()
        {
            // Every disconnect path in this class goes through here, except the one at the start
            // of CreateAutoConnection.
            lock (PollingLock)
            {
                _mr552XDS4.Disconnect();
            }
        }

        #endregion

        private void ConnectAndVerify()
        {
            // Connects with whatever port option was last set on the device object; no port is
            // passed here.
            if (!_mr552XDS4.Connect())
                throw CreateAndLogConnectionException(_mr552XDS4.GetLastErrorString(), GetErrorCodeHex(), "Connect");
        }

        /// <summary>
        /// Creates (and returns) an exception using the arguments, logs it, and binds it to LastInstrumentError.
        /// </summary>
        /// <param name="msg">The string message that the exception will hold.</param>
        /// <param name="statusCode">The status code of the error.</param>
        /// <param name="cmd">The command related to the error</param>
        /// <returns>The exception</returns>
        private Exception CreateAndLogException(String msg, String statusCode, String cmd)
        {
            // The log line records the command name, the hex status and the device's error text.
            Log.Error(string.Format("Error While Performing Command [{0}]: StatusCode[{1}]  Description[{2}]", cmd, statusCode, msg));
            // The status code becomes the message of the inner exception, for example "0x1A", and
            // the device text becomes the outer message.
            LastInstrumentError = new Exception(msg, new Exception(statusCode));
            return LastInstrumentError;
        }

        private ConnectionFailedException CreateAndLogConnectionException(String msg, String statusCode, String cmd)
        {
            Log.Error(string.Format("Error While Performing Command [{0}]: StatusCode[{1}]  Description[{2}]", cmd, statusCode, msg));
            // Same layout as CreateAndLogException. The ConnectionFailedException type lets
            // callers tell connection failures apart from other errors.
            var connectEx = new ConnectionFailedException(msg, new Exception(statusCode));
            LastInstrumentError = connectEx;
            return connectEx;
        }

        private string GetErrorCodeHex()
        {
            // Formats the device code as uppercase hex with a prefix. For example, 255 gives
            // "0xFF" and 0 gives "0x0".
            return "0x" + _mr552XDS4.GetLastErrorCode().ToString("X");
        }

        public string GetSerialNumber()
        {
            // Calls the device object directly, so this does not go through the empty-reply check
            // in Execute.
            return _mr552XDS4.GetSerialNum();
        }

        private string GetCalPlaqueSerialNumber()
        {
            // Goes through Execute, so an empty reply throws and sets LastInstrumentError.
            return Execute(GetCalPlaqueSerialCommand);
        }

        private string GetBootVersion()
        {
            try
            {
                // Takes the third space-separated token of the reply. A reply with fewer tokens,
                // or any failure in Execute, ends up in the catch.
                var boot = Execute(GetBootVersionCommand).Split(' ')[2];
                return boot;
            }
            catch (Exception exception)
            {
                Log.Error(string.Format("Error [{0}] getting Boot Version for 552 device", exception.Message), exception);
                // Errors are swallowed, so measurements still get built with an empty boot
                // version.
                return "";
            }
        }

        public string GetFirmwareVersion()
        {
            try
            {
                // Same token position and the same fallback as GetBootVersion, but applied to the
                // version-info reply.
                var fw = Execute(GetVersionInfoCommand).Split(' ')[2];
                return fw;
            }
            catch (Exception exception)
            {
                Log.Error(string.Format("Error [{0}] getting Firmware Version for 552 device", exception.Message), exception);
                return "";
            }
        }

        public string GetModelNumber()
        {
            // Takes the second token of the same reply that GetFirmwareVersion reads. There is no
            // fallback here, so a short or empty reply throws to the caller.
            return Execute(GetVersionInfoCommand).Split(' ')[1];
        }

        public void ConnectForInstrumentInformation()
        {
            ConnectAndVerify();
        }

        public void DisconnectInstrumentInformation()
        {
            Disconnect();
        }

        public double[] GetCalibrationPlaqueValues()
        {
            // Opens its own connection. The finally block below closes it whether the read
            // succeeds or throws.
            ConnectForInstrumentInformation();
            try
            {
                var commandResult = Execute(GetCalPlaqueValuesCommand);
                var cvalues = ConvertCommaDelimitedDoublesToDoubleArray(commandResult);
                // A wrong count is only logged and the values are still returned. A later
                // SynthesizeCalPlaqueValuesTo31Point call needs at least 20 of them.
                if (cvalues.Length != 21)
                {
                    Log.Error(
                        String.Format(
                            "The get calibration plaque values command has returned an invalid number of results.  Expecting 21 values, got {0} values.",
                            cvalues.Length));
                }
                return cvalues;
            }
            finally
            {
                DisconnectInstrumentInformation();
            }
        }

        /// <summary>
        /// Convert the values to a double array
        /// </summary>
        /// <param name="valueList">Comma Delimited List in a String</param>
        /// <returns>Double Array</returns>
        private double[] ConvertCommaDelimitedDoublesToDoubleArray(string valueList)
        {
            var valueStrings = valueList.Split(',');
            var parsedValues = valueStrings.Select(value => StringUtils.ToDoubleEnglish(value.Trim())).ToList();
            return parsedValues.ToArray();
        }

        /// <summary>
        /// Get the Calibration Plaque XYZLAB Values
        /// </summary>
        /// <returns>XYZLAB</returns>
        public XYZLAB GetCalibrationPlaqueXYZLAB()
        {
            var originalValues = GetCalibrationPlaqueValues();
            // The plaque's 21 values are first reshaped into the 31-point layout and only then
            // handed to ReflToXYZ.
            var calibrationPlaqueRefls = SynthesizeCalPlaqueValuesTo31Point(originalValues);
            var xyz = _colorLib.ReflToXYZ(calibrationPlaqueRefls, CalibrationPlaqueIlluminantObserver);
            var lab = _colorLib.XYZtoCIELab(xyz, CalibrationPlaqueIlluminantObserver);
            return new XYZLAB(xyz, lab);
        }

        /// <summary>
        /// Synthesize the Calibration Plaque Values to 31 Points
        /// </summary>
        ///<param name="calPlaqueRefls"> 21 point cal plaque reflectance values</param>
        /// <returns>Returns 31 Calibratio Plaque Reflectance Values</returns>
        private double[] SynthesizeCalPlaqueValuesTo31Point(double[] calPlaqueRefls)
        {
            // The output has 31 slots. The input needs at least 20 elements, because indices 1
            // through 19 are read, while input indices 0 and 20 are never used.
            var synthecalPlaqueRef = new double[31];
            // Output slots 0 to 6 copy input values 1 to 7. Following _calibrationWavelengths,
            // those are the 400 to 460 entries, which drops the 390 entry.
            Array.Copy(calPlaqueRefls, 1, synthecalPlaqueRef, 0, 7);
            // From this point on, every even output slot copies an input value and every odd slot
            // is the average of its neighbours. For example, inputs 0.80 at 460 and 0.84 at 480
            // give 0.82 in slot 7, between them.
            synthecalPlaqueRef[7] = ((calPlaqueRefls[7] + calPlaqueRefls[8]) / 2.0f);
            synthecalPlaqueRef[8] = calPlaqueRefls[8];
            synthecalPlaqueRef[9] = ((calPlaqueRefls[8] + calPlaqueRefls[9]) / 2.0f);
            synthecalPlaqueRef[10] = calPlaqueRefls[9];
            synthecalPlaqueRef[11] = ((calPlaqueRefls[9] + calPlaqueRefls[10]) / 2.0f);
            synthecalPlaqueRef[12] = calPlaqueRefls[10];
            synthecalPlaqueRef[13] = ((calPlaqueRefls[10] + calPlaqueRefls[11]) / 2.0f);
            synthecalPlaqueRef[14] = calPlaqueRefls[11];
            synthecalPlaqueRef[15] = ((calPlaqueRefls[11] + calPlaqueRefls[12]) / 2.0f);
            synthecalPlaqueRef[16] = calPlaqueRefls[12];
            synthecalPlaqueRef[17] = ((calPlaqueRefls[12] + calPlaqueRefls[13]) / 2.0f);
            synthecalPlaqueRef[18] = calPlaqueRefls[13];
            synthecalPlaqueRef[19] = ((calPlaqueRefls[13] + calPlaqueRefls[14]) / 2.0f);
            synthecalPlaqueRef[20] = calPlaqueRefls[14];
            synthecalPlaqueRef[21] = ((calPlaqueRefls[14] + calPlaqueRefls[15]) / 2.0f);
            synthecalPlaqueRef[22] = calPlaqueRefls[15];
            synthecalPlaqueRef[23] = ((calPlaqueRefls[15] + calPlaqueRefls[16]) / 2.0f);
            synthecalPlaqueRef[24] = calPlaqueRefls[16];
            synthecalPlaqueRef[25] = ((calPlaqueRefls[16] + calPlaqueRefls[17]) / 2.0f);
            synthecalPlaqueRef[26] = calPlaqueRefls[17];
            synthecalPlaqueRef[27] = ((calPlaqueRefls[17] + calPlaqueRefls[18]) / 2.0f);
            synthecalPlaqueRef[28] = calPlaqueRefls[18];
            synthecalPlaqueRef[29] = ((calPlaqueRefls[18] + calPlaqueRefls[19]) / 2.0f);
            // The last slot copies input 19, the 700 entry, so the 710 entry is not used.
            synthecalPlaqueRef[30] = calPlaqueRefls[19];
            return synthecalPlaqueRef;
        }

        public String[] GetCalibrationWavelengths()
        {
            // This returns the field's own array instance, so a caller that writes into it changes
            // the wavelengths for this driver.
            return _calibrationWavelengths;
        }
        
        public bool IsChangeSpotSizeSupported()
        {
            return false;
        }

        public void SetSmallSpotSize()
        {
            throw new ApplicationException("Spot size adjustment is not supported for 552 devices");
        }

        public void SetLargeSpotSize()
        {
            throw new ApplicationException("Spot size adjustment is not supported for 552 devices");
        }

        public ESpotSize GetCurrentSpotSize()
        {
            throw new ApplicationException("Spot size adjustment is not supported for 552 devices");
        }

        public bool IsInstrumentInNormalPosition()
        {
            return true;
        }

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
            return false;
        }

        private string Execute(string cmd)
        {
            var result = _mr552XDS4.Execute(cmd);   // throws an exception on timeout
            if (StringUtils.IsEmpty(result))    // handles disconnected case
            {
                // The device's last error is logged together with the command text, stored in
                // LastInstrumentError and thrown.
                throw CreateAndLogException(_mr552XDS4.GetLastErrorString(), GetErrorCodeHex(), "Execute : " + cmd);
            }
            return result;
        }

        private DateTime GetSampleTimeStamp(int sampleIndex)
        {
            try
            {
                // Calls the device object directly instead of going through the Execute wrapper,
                // so an empty reply fails inside the parse below and does not set
                // LastInstrumentError.
                var timeStampString = _mr552XDS4.Execute(String.Format(GetSampleInformation, sampleIndex));
                var split = timeStampString.Split(',');
                var hr = Int32.Parse(split[0].Trim());
                var mn = Int32.Parse(split[1].Trim());
                var se = Int32.Parse(split[2].Trim());
                var mo = Int32.Parse(split[3].Trim());
                var dy = Int32.Parse(split[4].Trim());
                // The reply fields are, in order: hour, minute, second, month, day, and a year
                // stored as an offset from 1900.
                var yr = Int32.Parse(split[5].Trim()) + 1900;
                // Out-of-range fields, such as a month of 0, make the DateTime constructor throw,
                // which lands in the catch.
                return new DateTime(yr, mo, dy, hr, mn, se);
            }
            catch (Exception e)
            {
                Log.Warn(string.Format("Failed to parse timestamp for Sample [{0}] with error [{1}].  Returning timestamp of 'Epoch'", sampleIndex, e.Message));
                // Any failure returns the fixed fallback value instead of throwing. A sample whose
                // timestamp cannot be read therefore sorts as the oldest.
                return new DateTime(1970, 1, 1); // if something fails retrieving sample timestamp, return epoch
            }
        }

        private IMeasurement GetMeasurementResult()
        {
            // The counts come from the device. Values are read with GetSpectralData, which here
            // serves the fresh measurement rather than a stored sample.
            var numWavelengths = _mr552XDS4.GetWavelengths();
            var numAngles = _mr552XDS4.GetAngles();

            var spectralCurve = new List<ISpectralCurve>();

            // Every angle is read, but only angles whose reported value is exactly "45" are kept
            // as a Zero45 curve.
            for (var angle = 0; angle < numAngles; angle++)
            {
                var spectralValues = new List<ISpectralValue>();
                for (var wave = 0; wave < numWavelengths; wave++)
                {
                    spectralValues.Add(
                        new SpectralValue(
                            _mr552XDS4.GetWavelengthValue(wave), // this is the wavelength value in floating point
                            _mr552XDS4.GetSpectralData(angle, wave) // angle and index
                            ));
                }

                if (_mr552XDS4.GetAngleValue(angle) == "45")
                {
                    // FYI Only one 45 value for 552
                    spectralCurve.Add(new SpectralCurve(SpectralGeometry.Zero45, spectralValues));
                }
            }

            // If no angle reports "45", the method throws. The caller passes that exception to
            // MeasurementError.
            if (spectralCurve.Count <= 0)
            {
                throw new Exception("No spectral data was found.");
            }

            // Colour values come from the first kept curve only.
            var xyz = _colorLib.ReflToXYZ(spectralCurve[0].Reflectance, CalibrationPlaqueIlluminantObserver);
            var lab = _colorLib.XYZtoCIELab(xyz, CalibrationPlaqueIlluminantObserver);
            var colorSwatch = _colorLib.XYZtoRGB(xyz);

            // Sample index 0 is used for the timestamp of a fresh measurement.
            var timeStamp = GetSampleTimeStamp(0);

            // Each result costs four more device commands for serial, plaque serial, boot version
            // and firmware version. Only the plaque serial lookup throws on an empty reply.
            return new InstrumentMeasurement(
                    spectralCurve,
                    timeStamp,
                    null,
                    0.0f,
                    lab,
                    xyz,
                    InstrumentType.MR552.ToString(),
                    GetSerialNumber(),
                    GetCalPlaqueSerialNumber(),
                    GetBootVersion(),
                    GetFirmwareVersion(),
                    CalibrationPlaqueIlluminantObserver,
                    colorSwatch
                    );
        }

        private double[] GetReflectancesForSampleIndex(int sampleIndex)
        {
            // Selecting the sample must come before the reads, because GetSampleData reads from
            // whichever sample is currently selected.
            _mr552XDS4.SetCurrentSample(sampleIndex);
            var numWavelengths = _mr552XDS4.GetWavelengths();
            var refls = new double[numWavelengths];
            for (var wave = 0; wave < numWavelengths; wave++)
            {
                // Only angle 0 is read, and its angle value is not checked the way
                // GetCurrentSampleMeasurement checks it.
                refls[wave] = _mr552XDS4.GetSampleData(0, wave); //Only 1 angle 
            }
            return refls;
        }

        private IMeasurement GetCurrentSampleMeasurement(int sampleIndex, String serialNumber, String calPlaqueSerialNumber, String bootVersion, String firmwareVersion)
        {
            // Expects the caller to have already selected the sample with SetCurrentSample and to
            // pass metadata that was read beforehand.
            var numWavelengths = _mr552XDS4.GetWavelengths();
            var numAngles = _mr552XDS4.GetAngles();

            var spectralCurve = new List<ISpectralCurve>();

            // Stored data is read through GetSampleData. Otherwise this mirrors
            // GetMeasurementResult, including the filter that keeps only "45" angles.
            for (var angle = 0; angle < numAngles; angle++)
            {
                var spectralValues = new List<ISpectralValue>();
                for (var wave = 0; wave < numWavelengths; wave++)
                {
                    spectralValues.Add(
                        new SpectralValue(
                            _mr552XDS4.GetWavelengthValue(wave), // this is the wavelength value in floating point
                            _mr552XDS4.GetSampleData(angle, wave) // angle and index
                            ));
                }

                if (_mr552XDS4.GetAngleValue(angle) == "45")
                {
                    // FYI Only one 45 value for 552
                    spectralCurve.Add(new SpectralCurve(SpectralGeometry.Zero45, spectralValues));
                }
            }

            if (spectralCurve.Count <= 0)
            {
                throw new Exception("No spectral data was found.");
            }

            // The conversion chain is the same as for live results: XYZ, then Lab and an RGB
            // swatch.
            var xyz = _colorLib.ReflToXYZ(spectralCurve[0].Reflectance, CalibrationPlaqueIlluminantObserver);
            var lab = _colorLib.XYZtoCIELab(xyz, CalibrationPlaqueIlluminantObserver);
            var colorSwatch = _colorLib.XYZtoRGB(xyz);

            // Uses the stored index, unlike a live result, which queries index 0.
            var timeStamp = GetSampleTimeStamp(sampleIndex);
            return new InstrumentMeasurement(
                spectralCurve,
                timeStamp,
                null,
                0.0f,
                lab,
                xyz,
                InstrumentType.MR552.ToString(),
                serialNumber,
                calPlaqueSerialNumber,
                bootVersion,
                firmwareVersion,
                CalibrationPlaqueIlluminantObserver,
                colorSwatch
                );
        }

        private void SetInstrumentToMeasurementMode()
        {
            lock (PollingLock)
            {
                // Both sends are made under the shared lock, so no readiness poll can run between
                // them. An empty reply to either send throws out of ConnectForMeasurement.
                Execute("0101sm");
                Execute("0101sm");
            }
        }
    }
}
