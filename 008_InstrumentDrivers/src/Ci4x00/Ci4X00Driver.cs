/*
 * Drives a Ci4x00 spectrophotometer through one of two XDS4 wrappers, keeping whichever connects
 * first, and serves calibration, measurement and instrument-information requests for the Wombat
 * driver interfaces. CreateAutoConnection must succeed first: it selects _currentDriver, marks the
 * connection as created and then disconnects, so each later group of operations opens its own
 * session through a ConnectFor method and closes it afterwards. Calibration and measurement report
 * outcomes through events rather than return values. Failures are logged, stored in
 * LastInstrumentError and handed to CalibrateException or MeasurementError. Poll variants use
 * button reading mode and sleep between status checks, while Perform variants use software mode
 * and a single driver call. Measurements become spectral curves plus gloss, XYZ, Lab and RGB under
 * D50/2.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using SoldaTix.Utility;
using InstrumentDrivers;
using ColorLibWrapper;
using ColorLibWrapper.ColorSpace;
using System.Drawing;
using InstrumentDrivers.Measurement;
using log4net;

namespace InstrumentDrivers.Ci4x00
{
    /// <summary>
    /// Acts both as the ISupportedDriver that advertises Ci4x00 as its only spot device and, via
    /// GetSpotMeasurementDriver, as the IWombatDriver itself; it offers no portable devices.
    /// </summary>
    internal class Ci4X00Driver : IWombatDriver, ISupportedDriver
    {
        /// <summary>
        /// Wrapper loaded over Ci4100.dll; CreateAutoConnection tries it first.
        /// </summary>
        private readonly XDS4Driver _ci4100XDS4;
        /// <summary>
        /// Wrapper loaded over Ci4200.dll; used only when the Ci4100 wrapper fails to connect.
        /// </summary>
        private readonly XDS4Driver _ci4200XDS4;
        private readonly IColorLib _colorLib;
        /// <summary>
        /// Injected sleeper used by both polling loops, so tests can replace the real delay.
        /// </summary>
        private readonly ISleep _sleep;

        /// <summary>
        /// Wrapper chosen by the last successful CreateAutoConnection. It is null until then, and
        /// every method that talks to the instrument dereferences it, so that call must succeed
        /// first.
        /// </summary>
        private XDS4Driver _currentDriver;

        /// <summary>
        /// Illuminant/observer pair used when turning calibration plaque reflectance into XYZ and
        /// Lab.
        /// </summary>
        private const EIllumObs CalibrationPlaqueIlluminantObserver = EIllumObs.D50_2;

        private const string ReadingModeOption = "Reading_Mode";
        private const string ReadingModeSettingSoftware = "Software";
        private const float GlossAngle = 45f;
        /// <summary>
        /// Milliseconds slept between IsDataReady checks in PollForMeasurement.
        /// </summary>
        private const int MeasurementPollingInterval = 250;
        /// <summary>
        /// Milliseconds slept between GetCalProgress checks in PollForCalibration.
        /// </summary>
        private const int CalibrationPollingInterval = 250;

        private bool _isConnectionCreated;
        /// <summary>
        /// Set by CancelCurrentCalibration and cleared at the start of each calibration;
        /// PollForCalibration tests it on every loop pass.
        /// </summary>
        private bool _isCalCancelled;
        /// <summary>
        /// Set by CancelCurrentMeasurement and cleared at the start of each measurement; only
        /// PollForMeasurement tests it.
        /// </summary>
        private bool _isMeasCancelled;

        /// <summary>
        /// Default wiring: two XDS4 wrappers over different native libraries, the real color
        /// library and a real thread sleeper.
        /// </summary>
        internal Ci4X00Driver() : this(new XDS4Driver("Ci4100.dll"), new XDS4Driver("Ci4200.dll"), new ColorLib(), new ThreadSleep()) { }

        /// <summary>
        /// No connection is attempted here, so the instance starts with no selected driver and no
        /// recorded error.
        /// </summary>
        internal Ci4X00Driver(XDS4Driver ci4100XDS4, XDS4Driver ci4200XDS4, IColorLib colorLib, ISleep sleep)
        {
            _ci4100XDS4 = ci4100XDS4;
            _ci4200XDS4 = ci4200XDS4;
            _colorLib = colorLib;
            _sleep = sleep;
            _currentDriver = null;
            LastInstrumentError = null;

            _isConnectionCreated = false;
            _isCalCancelled = false;
            _isMeasCancelled = false;
        }

        #region XDS4 commands

        private const string GetVersionInfoCommand = "version get";
        private const string GetCalPlaqueSerialCommand = "calplaque get serial";
        private const string GetMeasurementGlossCommand = "meas get gloss";
        private const string GetCalPlaqueSpinValuesCommand = "calplaque get spin";

        #endregion // XDS4 commands

        #region Static utility methods

        private static readonly log4net.ILog Log = LogManager.GetLogger(typeof(Ci4X00Driver));

        #endregion // Static utility methods

        /// <summary>
        /// Holds the exception built by the most recent CreateAndLogException call. It is never
        /// cleared on success, so it may describe an older failure.
        /// </summary>
        public Exception LastInstrumentError
        {
            get;
            private set;
        }

        /// <summary>
        /// Ci4x00 is the only spot device this driver claims.
        /// </summary>
        public IEnumerable<InstrumentType> GetSupportedSpotDevices()
        {
            return new List<InstrumentType>()
                       {
                           InstrumentType.Ci4x00
                       };
        }

        public IEnumerable<InstrumentType> GetSupportedPortableDevices()
        {
            // this driver does not support portable devices
            return new List<InstrumentType>();
        }

        public IWombatDriver GetSpotMeasurementDriver()
        {
            return this;
        }

        public IWombatPortableDriver GetPortableDriver()
        {
            throw new NotSupportedException("This driver does not support Portable devices");
        }

        public bool IsConnectionCreated()
        {
            return _isConnectionCreated;
        }

        /// <summary>
        /// Rejects any type other than Ci4x00. It then disconnects both wrappers so each Connect
        /// starts fresh, tries the Ci4100 wrapper and falls back to the Ci4200 one.
        /// </summary>
        public void CreateAutoConnection(InstrumentType instrumentType)
        {
            if (instrumentType != InstrumentType.Ci4x00)
            {
                Log.Error(string.Format("Attempted to create a connection for an instrument not supported by the Ci4X00 Driver"));
                throw new ApplicationException(string.Format("Attempted to create a connection for an instrument not supported by the Ci4X00 Driver"));
            }

            _ci4100XDS4.Disconnect();
            _ci4200XDS4.Disconnect();

            if (_ci4100XDS4.Connect())
            {
                _currentDriver = _ci4100XDS4;
            }
            else if (_ci4200XDS4.Connect())
            {
                _currentDriver = _ci4200XDS4;
            }
            else
            {
                // Both attempts failed, so each wrapper's own error text and code are logged
                // before state is reset and the exception thrown.
                string errorMessage = string.Format("Failed to connect using Ci4100 driver with driver error [{0}] and error code [{1}]",
                                                    _ci4100XDS4.GetLastErrorString(),
                                                    _ci4100XDS4.GetLastErrorCode());
                Log.Error(errorMessage);

                errorMessage = string.Format("Failed to connect using Ci4200 driver with driver error [{0}] and error code [{1}]",
                                             _ci4200XDS4.GetLastErrorString(),
                                             _ci4200XDS4.GetLastErrorCode());
                Log.Error(errorMessage);

                // Clears _isConnectionCreated; _currentDriver may still refer to a wrapper chosen
                // by an earlier successful call.
                DestroyConnection();
                throw new ConnectionFailedException("INSTRUMENT_ERROR_DRIVER_CREATE_CONNECTION_FAILURE");
            }

            _isConnectionCreated = true;

            // after we have verified the connection was successful, disconnect
            // until a client is ready to use it
            Disconnect();
        }

        /// <summary>
        /// Disconnects only the selected wrapper and dereferences it without a check, which is why
        /// DestroyConnection tests for null first.
        /// </summary>
        private void Disconnect()
        {
            _currentDriver.Disconnect();
            return;
        }

        /// <summary>
        /// Opens the selected wrapper's connection. On failure the driver's message and hex status
        /// code are logged, stored in LastInstrumentError and thrown.
        /// </summary>
        private void ConnectAndVerify()
        {
            if (!_currentDriver.Connect())
            {
                // raise error
                throw CreateAndLogException(_currentDriver.GetLastErrorString(),
                                            GetErrorCodeHex(),
                                            "Connect");
            }
        }

        /// <summary>
        /// Logs and also records the exception; callers either throw the returned value or pass it
        /// to an error event. The status code becomes the inner exception's message.
        /// </summary>
        private Exception CreateAndLogException(string msg, string statusCode, string cmd)
        {
            Log.Error(string.Format("Error While Performing Command [{0}]: StatusCode[{1}]  Description[{2}]",
                cmd, statusCode, msg));

            LastInstrumentError = new Exception(msg, new Exception(statusCode));
            return LastInstrumentError;
        }

        public void CreateLastKnownConnectionFor(InstrumentType instrumentType)
        {
            // We can't just connect to the last known instrument because we don't store the last COM port used.
            // A XDS4 connection attempt will automatically search all COM ports on the machine, so it's easier 
            // just to call the automatic connection method.
            CreateAutoConnection(instrumentType);
        }

        /// <summary>
        /// Reports the selected wrapper's live state, not _isConnectionCreated, which stays true
        /// after CreateAutoConnection disconnects.
        /// </summary>
        public bool IsConnected()
        {
            return _currentDriver.IsConnected();
        }

        public void DestroyConnection()
        {
            // The null check covers a failed CreateAutoConnection that never selected a driver.
            if (_currentDriver != null)
            {
                // Calling disconnect, does not actually disconnect from the instrument.  
                // There is no command to actually disconnect to make sure the right port is closed

                Disconnect();
            }

            _isConnectionCreated = false;
        }

        public List<IDiagnosticResult> RunDiagnostics()
        {
            // Diagnostics are not supported.
            return new List<IDiagnosticResult>();
        }

        public bool IsDiagnosticsSupported()
        {
            return false;
        }

        #region Calibration functions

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
            // The flag is set before the connection test, so the PollForCalibration loop stops
            // even when no connection is open; AbortCalibration is sent only to a connected
            // instrument.
            _isCalCancelled = true;

            if (!_currentDriver.IsConnected())
                return;

            _currentDriver.AbortCalibration();
        }

        /// <summary>
        /// Button-mode calibration: connects, starts the step, then polls progress until it leaves
        /// 1. The outcome arrives only through events, and the finally block disconnects on every
        /// path, including the unsupported-type early return.
        /// </summary>
        public void PollForCalibration(ECalibrationType calibrationType)
        {
            _isCalCancelled = false;

            try
            {
                if (!IsCalibrationSupported(calibrationType))
                {
                    CalibrateException(calibrationType, new ApplicationException(
                                                           string.Format("Calibration type [{0}] not supported",
                                                                         calibrationType)));
                    return;
                }

                ConnectForCalibration();

                SetReadingModeButton();

                // The enum's name is sent as the step name, the same text IsCalibrationSupported
                // matched against the driver's step list.
                _currentDriver.CalibrateStep(calibrationType.ToString());

                // Progress 1 means still running and is re-read every 250 ms. Example: readings 1,
                // 1, 0 give two sleeps and then success; any value other than 0 or 1 ends the loop
                // as a failure.
                int progress = _currentDriver.GetCalProgress();
                while (!_isCalCancelled && progress == 1)
                {
                    _sleep.SleepMS(CalibrationPollingInterval);
                    progress = _currentDriver.GetCalProgress();
                }

                // A cancelled calibration returns without raising any event; only the finally
                // block runs.
                if (_isCalCancelled)
                {
                    return;
                }
                
                if (progress != 0)
                {
                    // The returned exception is not thrown; the event receives the same object
                    // through LastInstrumentError.
                    CreateAndLogException(_currentDriver.GetLastErrorString(), GetErrorCodeHex(), "Calibrate " + calibrationType);
                    CalibrateException(calibrationType, LastInstrumentError);
                    return;
                }

                CalibrateSuccess(calibrationType);
            }
            catch (Exception e)
            {
                // Any exception, including connection or option failures, is reported through the
                // event rather than rethrown.
                CalibrateException(calibrationType, e);
            }
            finally
            {
                DisconnectCalibration();
            }
        }

        // The driver doesn't give us the "0x" that we need when looking up the status code in the manual
        private string GetErrorCodeHex()
        {
            // Example: error code 255 becomes "0xFF" and 4096 becomes "0x1000"; no zero padding is
            // added.
            return "0x" + _currentDriver.GetLastErrorCode().ToString("X");
        }

        /// <summary>
        /// Sends a raw XDS4 command. An empty reply counts as failure and is thrown with the
        /// driver's error text and code, tagged with the command.
        /// </summary>
        private string Execute(string cmd)
        {
            string response = _currentDriver.Execute(cmd);
            if (StringUtils.IsEmpty(response))
            {
                // Raise error
                throw CreateAndLogException(_currentDriver.GetLastErrorString(), GetErrorCodeHex(), "Execute : " + cmd);
            }

            return response;
        }

        // When using Button mode, the IxLite (and sometimes the instrument itself) controls
        // calling the read method.
        //
        // In "software" mode, we call the read command.  Software mode actually uses button
        // mode to determine when to read, but it has its own timeout
        // the other major difference is that button mode generates a response immediately
        // whereas in software mode, you wait until the data is actually available.

        private void SetReadingModeButton()
        {
            SetOption(ReadingModeOption, ReadingModeSettingButton);
        }

        private const string ReadingModeSettingButton = "Button";

        /// <summary>
        /// The arguments go straight through as option name then value. A false return from the
        /// wrapper becomes a logged, recorded exception.
        /// </summary>
        private void SetOption(string setting, string option)
        {
            if (!_currentDriver.SetOption(setting, option))
            {
                // Raise error
                throw CreateAndLogException(_currentDriver.GetLastErrorString(), GetErrorCodeHex(), "Set Option");
            }
        }

        /// <summary>
        /// Software-mode calibration, where one CalibrateStep call decides the outcome. Each path
        /// disconnects before raising its event, so handlers see the instrument already released.
        /// </summary>
        public void PerformSpotCalibration(ECalibrationType calibrationType)
        {
            _isCalCancelled = false;

            try
            {
                if (!IsCalibrationSupported(calibrationType))
                {
                    CalibrateException(calibrationType, new ApplicationException(
                                                           string.Format("Calibration type [{0}] not supported",
                                                                         calibrationType)));
                    return;
                }

                ConnectForCalibration();

                SetReadingModeSoftware();

                // Unlike PollForCalibration, this boolean is the whole outcome: there is no
                // progress polling and no cancellation check.
                bool success = _currentDriver.CalibrateStep(calibrationType.ToString());
                if (!success)
                {
                    CreateAndLogException(_currentDriver.GetLastErrorString(), GetErrorCodeHex(), "Calibrate");
                    DisconnectCalibration();
                    CalibrateException(calibrationType, LastInstrumentError);
                    return;
                }

                DisconnectCalibration();

                CalibrateSuccess(calibrationType);
            }

            catch (Exception e)
            {
                // Disconnect runs before the event here as well; if the disconnect itself throws,
                // that exception leaves this method.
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
            // GetCalSteps returns step names separated by ';', and the enum name must equal one of
            // them exactly, including case. Example: "White;Black" supports a value named White
            // but not one named Gray.
            string[] calSteps = _currentDriver.GetCalSteps().Split(';');

            return calSteps.Any(calStep => calibrationType.ToString() == calStep);
        }

        public bool IsCalibrationRequired()
        {
            // Opens its own connection and disconnects afterwards even if the status query throws.
            // Inside an already open session, use the AlreadyConnected variant instead.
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
            // Returns the wrapper's calibration status flag unchanged; it needs an open
            // connection.
            return _currentDriver.GetCalStatus();
        }

        public EInstrumentActivationType GetCalibrationActivationType()
        {
            return EInstrumentActivationType.UserOrDirect;
        }

        #region Wombat interface members

        /// <summary>
        /// Outcome events for both calibration methods. The success path raises CalibrateSuccess,
        /// and unsupported types, driver failures and exceptions raise CalibrateException.
        /// </summary>
        public event CalibrationComplete CalibrateSuccess;
        public event CalibrationComplete CalibrateFail;
        public event CalibrationError CalibrateException;

        #endregion

        public bool IsVerifyInstrumentCalibrationSupported()
        {
            return false;
        }

        public void VerifyCalibration()
        {
            throw new ApplicationException("Verify calibration is not supported for Ci4x00 Driver devices");
        }

        public event VerifyComplete VerifyComplete;

        #endregion // Calibration functions

        #region Measurement functions

        public EInstrumentActivationType GetMeasurementActivationType()
        {
            return EInstrumentActivationType.UserOrDirect;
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
            // Only sets the flag. PollForMeasurement notices it on its next loop pass, while
            // PerformMeasurement never checks it.
            _isMeasCancelled = true;
        }

        // Software mode measurement reads data after Measure command has returned
        // In software mode, all necessary validation is done immediately upon a call to the Read command
        // and the Read command itself waits until data is ready before returning.

        public void PerformMeasurement()
        {
            // Does not connect or disconnect itself; it expects a session already opened, for
            // example by ConnectForMeasurement.
            _isMeasCancelled = false;
            
            try
            {
                //make sure that the instrument is in software mode
                SetReadingModeSoftware();

                // A false return is reported through MeasurementError with the driver's last
                // error. Otherwise the data is read and converted in one step.
                if (!_currentDriver.Measure())
                {
                    MeasurementError(CreateAndLogException(_currentDriver.GetLastErrorString(),
                                                           GetErrorCodeHex(), "Measure"));
                    return;
                }

                // Errors while building the result, such as no usable spectra or an empty gloss
                // reply, are caught below and sent to MeasurementError.
                MeasurementSuccess(GetMeasurementResult());
            }
            catch (Exception e)
            {
                MeasurementError(e);
            }
        }

        // Button mode measurements
        // In contrast to software mode, in this mode you poll for the measurement and the driver does _not_ wait.
        // As a result, we continually call the IsDataReady command and check for cancellations until data is ready, then
        // call the Read command.

        public void PollForMeasurement()
        {
            // Like PerformMeasurement, this needs an already open session. Because the flag is
            // reset here, a cancel issued before this call is ignored.
            _isMeasCancelled = false;

            try
            {
                SetReadingModeButton();

                // IsDataReady is checked before each 250 ms sleep, so data that is already ready
                // is read without delay, and a cancel is noticed within one interval.
                while (!_isMeasCancelled && !_currentDriver.IsDataReady())
                {
                    _sleep.SleepMS(MeasurementPollingInterval);
                }

                if (_isMeasCancelled)
                {
                    // Unlike a cancelled calibration, a cancelled measurement raises its own
                    // event.
                    MeasurementCancelled();
                    return;
                }

                // Ready data alone is not success: a nonzero driver error code after the wait is
                // reported as a failed measurement.
                if (_currentDriver.GetLastErrorCode() != 0)
                {
                    MeasurementError(CreateAndLogException(_currentDriver.GetLastErrorString(),
                                                           GetErrorCodeHex(), "Measure"));
                    return;
                }

                MeasurementSuccess(GetMeasurementResult());
            }
            catch (Exception e)
            {
                MeasurementError(e);
            }
        }

        // retrieve the data from the instrument, and format it as an IMeasurement.
        private IMeasurement GetMeasurementResult()
        {
            // Spectral data is indexed by angle, then wavelength, and each angle yields one curve
            // pairing wavelength values with readings. Example: 2 angles and 31 wavelengths make
            // 62 GetSpectralData calls.
            int cntWavelengths = _currentDriver.GetWavelengths();
            int cntAngles = _currentDriver.GetAngles();

            List<ISpectralCurve> spectraCurve = new List<ISpectralCurve>();

            // get the included and excluded spectral curves
            for (int rAngleIdx = 0; rAngleIdx < cntAngles; rAngleIdx++)
            {
                var spectralValues = new List<ISpectralValue>();

                for (int wIdx = 0; wIdx < cntWavelengths; wIdx++)
                {
                    spectralValues.Add(new SpectralValue(_currentDriver.GetWavelengthValue(wIdx), _currentDriver.GetSpectralData(rAngleIdx, wIdx)));
                }

                // Only angles labelled SPIN (included) or SPEX (excluded) are kept; any other
                // label is read and then dropped.
                if (_currentDriver.GetAngleValue(rAngleIdx) == "SPIN")
                {
                    spectraCurve.Add(new SpectralCurve(SpectralGeometry.Included, spectralValues));
                }
                else if (_currentDriver.GetAngleValue(rAngleIdx) == "SPEX")
                {
                    spectraCurve.Add(new SpectralCurve(SpectralGeometry.Excluded, spectralValues));
                }
            }

            // If no angle carried a recognised label, the measurement fails rather than returning
            // an empty curve list.
            if (spectraCurve.Count <= 0) throw new Exception("No spectral data was found.");

            // collect gloss from instrument
            string glossStr = Execute(GetMeasurementGlossCommand).Trim();
            // Gloss is recorded at a fixed 45 degree angle, and the trimmed reply is parsed with
            // English number formatting.
            float glossReading = StringUtils.ToFloatEnglish(glossStr);
            GlossValue glossValue = new GlossValue(GlossAngle, glossReading);

            Log.Info(string.Format("Measure Completed with Gloss Value: [{0}].", glossReading));

            //Convert reflectance curve to L,a,b values and so that we set the instrument measurement return value thus avoiding needing to perform this calculation whenever we need to display L,a,b values
            XYZ xyz = _colorLib.ReflToXYZ(spectraCurve[0].Reflectance, EIllumObs.D50_2);
            Lab lab = _colorLib.XYZtoCIELab(xyz, EIllumObs.D50_2);
            Color rgbColor = _colorLib.XYZtoRGB(xyz);

            // The record is built while still connected. The serial number, plaque serial, boot
            // version and firmware version each query the instrument, so the version command is
            // sent twice. A fixed 0f is passed after the gloss value.
            IMeasurement measurment = new InstrumentMeasurement(spectraCurve, DateTime.Now, glossValue, 0f, lab, xyz, InstrumentType.Ci4x00.ToString(), GetSerialNumber(), GetCalPlaqueSerialNumber(), GetBootVersion(), GetFirmwareVersion(), EIllumObs.D50_2, rgbColor);

            return measurment;
        }

        /// <summary>
        /// A version reply with fewer than four space-separated tokens throws
        /// IndexOutOfRangeException here.
        /// </summary>
        private string GetBootVersion()
        {
            string result = Execute(GetVersionInfoCommand);
            //response is in the format:
            // Model x-xx64 DSPBoot r2344 DSPFloashImage r2344 CMPU rM23453453
            string[] tokens = result.Split(' ');
            // The fields are split on single spaces; index 3 is the value after DSPBoot in the
            // version reply shown above.
            return tokens[3];
        }

        private string GetCalPlaqueSerialNumber()
        {
            // The raw reply is returned untrimmed.
            string result = Execute(GetCalPlaqueSerialCommand);
            return result;
        }

        public void PerformMeasurementWithTextureVerify()
        {
            throw new ApplicationException("Measurement with Texture Verify is not supported for Ci4x00Driver devices");
        }

        public event MeasurementSuccess MeasurementSuccess;
        public event MeasurementError MeasurementError;
        public event Action MeasurementCancelled;

        #endregion // Measurement functions

        #region Instrument Information functions

        public void ConnectForInstrumentInformation()
        {
            // The serial, firmware and model getters do not connect themselves, so this must run
            // before them.
            ConnectAndVerify();
        }

        public void DisconnectInstrumentInformation()
        {
            Disconnect();
        }

        public string GetSerialNumber()
        {
            // Asks the wrapper directly instead of going through Execute, so an empty serial is
            // returned rather than raising an error.
            var serialNumber = _currentDriver.GetSerialNum();
            return serialNumber;
        }

        public string GetFirmwareVersion()
        {
            string result = Execute(GetVersionInfoCommand);
            //response is in the format:
            // Model x-xx64 DSPBoot r2344 DSPFloashImage r2344 CMPU rM23453453
            string[] tokens = result.Split(' ');
            // Index 5 is the value after DSPFloashImage in the sample reply.
            return tokens[5];
        }

        public string GetModelNumber()
        {
            string result = Execute(GetVersionInfoCommand);
            //response is in the format:
            // Model x-xx64 DSPBoot r2344 DSPFloashImage r2344 CMPU rM23453453
            string[] tokens = result.Split(' ');
            // Index 1 is the token right after Model.
            return tokens[1];
        }

        /// <summary>
        /// Each value in the array stands for the spectral reflectance factor (or the reflectance) 
        /// at the wavelength.
        /// </summary>
        /// <returns></returns>
        public double[] GetCalibrationPlaqueValues()
        {
            // Unlike the other information getters, this opens and closes its own connection; the
            // finally block releases it even if parsing throws.
            ConnectForInstrumentInformation();
            try
            {
                String result = Execute(GetCalPlaqueSpinValuesCommand);
                String[] tokens = result.Split(' ');
                // A count other than 33 is only logged. The array is still built from however many
                // tokens arrived, and GetCalibrationPlaqueXYZLAB then fails if fewer than 32
                // exist.
                if (tokens.Length != 33)
                {
                    Log.Error(
                        string.Format("The get calibration plaque values command has returned an invalid number of results.  Expecting 33 values, got {0} values.",
                                      tokens.Length));
                }

                var calibrationPlaqueValues = new double[tokens.Length];
                for (int i = 0; i < tokens.Length; i++)
                {
                    // Invariant culture makes a decimal point parse the same under every system
                    // locale; a non-numeric token throws FormatException.
                    calibrationPlaqueValues[i] = Convert.ToDouble(tokens[i], CultureInfo.InvariantCulture);
                }
                return calibrationPlaqueValues;
            }
            finally
            {
                DisconnectInstrumentInformation();
            }
        }

        // API for calibration plaque values through a standard way
        public ColorLibWrapper.ColorSpace.XYZLAB GetCalibrationPlaqueXYZLAB()
        {
            // Indices 1 through 31 of this array line up with "400" through "700" in
            // _calibrationWavelengths, which are the 31 slots copied below.
            var spectralValues = GetCalibrationPlaqueValues();

            // only the values from 400 to 700 nm are used for the tristimulus values
            var calibrationPlaqueValues = new double[31];

            // first value is the indicator - ignore it for color calculations
            Array.Copy(spectralValues, 1, calibrationPlaqueValues, 0, 31);

            // Uses D50/2 through the constant, the same pair GetMeasurementResult uses for
            // measurements.
            var reflXyz = _colorLib.ReflToXYZ(calibrationPlaqueValues, CalibrationPlaqueIlluminantObserver);
            var reflLab = _colorLib.XYZtoCIELab(reflXyz, CalibrationPlaqueIlluminantObserver);

            return new ColorLibWrapper.ColorSpace.XYZLAB(reflXyz, reflLab);
        }

        /// <summary>
        /// 33 labels from 390 to 710 nm in 10 nm steps, one per expected plaque value.
        /// </summary>
        private readonly string[] _calibrationWavelengths = { "390", "400", "410", "420", "430", "440", "450", "460", "470", "480", "490", "500", "510", "520", "530", "540", "550", "560", "570", "580", "590", "600", "610", "620", "630", "640", "650", "660", "670", "680", "690", "700", "710" };

        public string[] GetCalibrationWavelengths()
        {
            // Returns the shared array itself, so a caller that changes an entry changes what
            // later calls see.
            return _calibrationWavelengths;
        }

        #endregion // Instrument Information functions

        #region Change Spot Size functions

        public bool IsChangeSpotSizeSupported()
        {
            return false;
        }

        public void SetSmallSpotSize()
        {
            throw new ApplicationException("Spot size adjustment is not supported for Ci4x00Driver devices");
        }

        public void SetLargeSpotSize()
        {
            throw new ApplicationException("Spot size adjustment is not supported for Ci4x00Driver devices");
        }

        public ESpotSize GetCurrentSpotSize()
        {
            throw new ApplicationException("Spot size adjustment is not supported for Ci4x00Driver devices");
        }

        #endregion // Change Spot Size functions

        #region Miscellaneous functions
        /// <summary>
        /// Always true, because this instrument offers no position detection.
        /// </summary>
        public bool IsInstrumentInNormalPosition()
        {
            // no position detection possible
            return true;
        }

        public void EnableBackgroundLights()
        {
            // NOP
        }

        public void DisableBackgroundLights()
        {
            // NOP
        }

        public bool IsPerformMeasurementWithTextureVerifySupported()
        {
            return false;
        }

        /// <summary>
        /// True because GetMeasurementResult reads gloss for every measurement.
        /// </summary>
        public bool IsGlossSuppliedWithMeasurement()
        {
            return true;
        }

        #endregion // Miscellaneous functions
    }
}
