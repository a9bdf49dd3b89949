/*
 * Drives a VS205 spectrophotometer through an XDS4Driver wrapper. It opens a device connection,
 * sends short text commands through Execute, checks the status code at the end of each reply, and
 * turns the replies into measurements, calibration outcomes and diagnostic records. Most results
 * are raised through events rather than returned, and failures are also kept in
 * LastInstrumentError. Spot size and targeting-light blink mode are cached in fields so they can
 * be sent again after a reconnect. The Connect* methods open the device and the Disconnect*
 * methods close it, and many public command methods, such as PerformMeasurement and
 * SetSmallSpotSize, expect a connection to be open already.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using ColorLibWrapper;
using ColorLibWrapper.ColorSpace;
using log4net;

using InstrumentDrivers.Measurement;
using SoldaTix.Utility;
using InstrumentDrivers.InstrumentDriverService;

namespace InstrumentDrivers.VS205
{
    class VS205Driver : IWombatDriver, ISupportedDriver
    {
        /// <summary>
        /// Targeting-light modes tracked in _lastBlinkMode; ResetBlinkMode sends a command only for
        /// Slow and Fast, while Continuous and Off are accepted and send nothing.
        /// </summary>
        internal enum EBlinkMode
        {
            Slow,
            Fast,
            Continuous,
            Off
        }

        private static readonly ILog Log = LogManager.GetLogger(typeof(VS205Driver));

        /// <summary>
        /// Set true only after CreateAutoConnection has connected and applied the spot size, and
        /// cleared by DestroyConnection; it does not follow the live link, which IsConnected reads
        /// from the device.
        /// </summary>
        private bool _isConnectionCreated = false;
        /// <summary>
        /// True between ConnectForMeasurement and DisconnectMeasurement; while it is set, spot-size
        /// changes skip the targeting-ring standby command.
        /// </summary>
        private bool _isMeasuring = false;

        /// <summary>
        /// One illuminant/observer pair is used for every XYZ and Lab conversion, both for
        /// measurements and for plaque values, and it is stored in each returned measurement.
        /// </summary>
        private const EIllumObs CalibrationPlaqueIlluminantObserver = EIllumObs.Hunter2dg;

        private readonly XDS4Driver _vs205XDS4;
        private readonly IColorLib _colorLib;
        private readonly ISleep _sleep;
        /// <summary>
        /// Cached spot size, Large by default; SetLastSpecifiedSpotSize sends it again on each
        /// measurement or auto connection, and GetCurrentSpotSize returns it when the device
        /// reports '0'.
        /// </summary>
        private ESpotSize _lastSpotSize;
        /// <summary>
        /// Cached blink mode, Slow by default; the spot-size setters send it again through
        /// ResetBlinkMode after changing the measurement area.
        /// </summary>
        private EBlinkMode _lastBlinkMode;

        /// <summary>
        /// Threshold for the power-on time reply in IsCalibrationRequiredAlreadyConnected;
        /// calibration counts as required only once the parsed reply is 0.33 or more.
        /// </summary>
        private const float TwentyMinutes = .33f;

        /// <summary>
        /// Device command strings are sent verbatim through Execute; each method that uses one
        /// parses the reply format itself.
        /// </summary>
        private const string QueryInstrumentPositionCommand = "00qp";
        private const string GetCurrentSpotSizeCommand = "03ap";
        private const string GetWhiteCalPlaqueValuesCommand = "02cg";
        private const string GetSoftwareVersionCommand = "sv";
        private const string GetBootVersionCommand = "04gi";
        private const string GetCalPlaqueSerialNumberCommand = "01cg";
        private const string GetGlossValueCommand = "03gr";

        private const string SetTargetingRingStandbyCommand = "0ap";
        private const string SetTargetingLightFastBlinkCommand = "3tl";

        private const string SetWhiteReadingLampLowCommand = "0001rl";
        private const string SetReadingLightOffCommand = "00rl";

        private const string SetTargetingLightSlowBlinkCommand = "2tl";
        private const string GetTemperatureOfMeasurementIlluminatorCommand = "02dt";
        private const string GetTemperatureOfGlossIlluminatorCommand = "01dt";
        private const string GetLampEfficiencyCommand = "06ds";
        private const string VerifyWhiteCalibrationLargeOneLampCommand = "2vw";
        private const string VerifyWhiteCalibrationLargeTwoLampsCommand = "1vw";
        private const string GetDiagnosticInformationCommand = "02gi";
        private const string GetPowerOnTimeCommand = "02dg";

        /// <summary>
        /// Option names and values passed to XDS4Driver.SetOption to switch lamp mode and
        /// measurement area.
        /// </summary>
        private const string MeasurementModeOption = "Measurement_Mode";
        private const string MeasurementModeSettingSingle = "Single_Lamp";
        private const string MeasurementModeSettingDual = "Dual_Lamp";

        private const string MeasurementAreaOption = "Measurement_Area";
        private const string MeasurementAreaSettingSmall = "Small";
        private const string MeasurementAreaSettingLarge = "Large";
        /// <summary>
        /// Keys that label each DiagnosticResult built by RunDiagnostics.
        /// </summary>
        private const string MaxTempDiagnostic = "MAX_TEMPERATURE";
        private const string NumMeasurementsDiagnostic = "NUMBER_OF_MEASUREMENTS";
        private const string TempRegSystemDiagnostic = "TEMPERATURE_REGULATION_SYSTEM";
        private const string LampLifeDiagnostic = "LAMP_LIFE";

        /// <summary>
        /// 33 labels from 390 to 710 in steps of 10, the same count GetCalibrationPlaqueValues
        /// expects from the plaque reply.
        /// </summary>
        readonly string[] _calibrationWavelengths =
            {"390", "400", "410", "420", "430", "440", "450", "460", "470", "480", "490", "500", "510", "520", "530", "540", "550", "560", "570", "580", "590", "600", "610", "620", "630", "640", "650", "660", "670", "680", "690", "700", "710"};

        /// <summary>
        /// Set by both CreateAndLogConnectionFailedException and the message/status overload of
        /// CreateAndLogException, and by a failed gray calibration; the overload that takes an
        /// existing exception does not touch it.
        /// </summary>
        public Exception LastInstrumentError { get; private set; }

        /// <summary>
        /// Wires the real device library, color library and thread sleep; the other constructor
        /// accepts these so they can be replaced, for example with test doubles.
        /// </summary>
        internal VS205Driver()
            : this(new XDS4Driver("vs205.dll"), new ColorLib(), new ThreadSleep())
        {
        }

        /// <summary>
        /// Only stores dependencies and resets state; no device traffic happens until a Connect*
        /// method is called.
        /// </summary>
        internal VS205Driver(XDS4Driver vs205XDS4, IColorLib colorLib, ISleep sleep)
        {
            _vs205XDS4 = vs205XDS4;
            _colorLib = colorLib;
            _sleep = sleep;

            _isConnectionCreated = false;
            _isMeasuring = false;
            _lastSpotSize = ESpotSize.Large;
            _lastBlinkMode = EBlinkMode.Slow;
            LastInstrumentError = null;
        }

        /// <summary>
        /// Returns a list supported spot devices, empty list if none supported
        /// </summary>
        /// <returns>
        /// </returns>
        public IEnumerable<InstrumentType> GetSupportedSpotDevices()
        {
            // Only VS205 is reported, matching the check in CreateAutoConnection.
            return new List<InstrumentType>
                       {
                           InstrumentType.VS205
                       };
        }

        public IEnumerable<InstrumentType> GetSupportedPortableDevices()
        {
            // Empty list, consistent with GetPortableDriver throwing.
            return new List<InstrumentType>();
        }

        /// <summary>
        /// Retrieve the Driver for the Measurement phase of the calibration
        /// </summary>
        /// <returns></returns>
        public IWombatDriver GetSpotMeasurementDriver()
        {
            // The same instance serves as the measurement driver, so it shares spot-size and blink
            // caches with calibration and diagnostics.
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
        /// CreateAutoConnection Communication Layer
        /// </summary>
        /// <param name="instrumentType"></param>
        public void CreateAutoConnection(InstrumentType instrumentType)
        {
            // Any other instrument type is logged and rejected before any device traffic.
            if (instrumentType != InstrumentType.VS205)
            {
                Log.Error(string.Format("Attempted to create a connection for a non VS205 instrument"));
                throw new ApplicationException(string.Format("Attempted to create a connection for a non VS205 instrument"));
            }

            // Drops any open link first, so the connect below starts from a closed state.
            Disconnect();

            try
            {
                // Any connect failure, including the ConnectionFailedException from
                // ConnectAndVerify, is logged and replaced with a ConnectionFailedException that
                // carries a resource key.
                ConnectAndVerify();
            }
            catch (Exception e)
            {
                Log.Error("Failed to connect to a VS205 device during CreateAutoConnection", e);
                throw new ConnectionFailedException("INSTRUMENT_ERROR_DRIVER_CREATE_CONNECTION_FAILURE");
            }

            // The cached spot size is applied before the flag is set; if this throws, the flag
            // stays false and the final Disconnect is not reached.
            SetLastSpecifiedSpotSize();
            _isConnectionCreated = true;
            // The link is closed again: a created connection here means the device was reached and
            // configured, not that it stays open.
            Disconnect();
        }

        /// <summary>
        /// CreateLastKnownConnectionFor Communication Layer
        /// </summary>
        /// <param name="instrumentType"></param>
        public void CreateLastKnownConnectionFor(InstrumentType instrumentType)
        {
            // Delegates to the auto connection, so it follows the same connect, configure and
            // disconnect sequence.
            CreateAutoConnection(instrumentType);
        }

        public bool IsConnected()
        {
            return _vs205XDS4.IsConnected();
        }

        public void DestroyConnection()
        {
            Disconnect();
            _isConnectionCreated = false;
        }

        public List<IDiagnosticResult> RunDiagnostics()
        {
            ConnectForInstrumentInformation();

            string results = Execute(GetDiagnosticInformationCommand);
            string[] lines = results.Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                lines[i] = StringUtils.TrimAtCR(lines[i]);
            }

            try
            {
                return new List<IDiagnosticResult>
                       {
                           GetMaxTemperatureDiagnostic(lines[2]),
                           GetNumberOfMeasrementsDiagnostic(lines[0]),
                           GetTemperatureRegulationSystemDiagnostic(),
                           GetLampLifeDiagnostic()
                       };
            }
            finally
            {
                DisconnectInstrumentInformation();
            }
        }

        /// <summary>
        /// Runs the two-lamp and then the one-lamp verify command, waiting 7000 ms after each. It
        /// then reads the lamp efficiency reply and takes its first and last space-separated tokens
        /// as fractions scaled by 100. For example, "0.85 0.78" gives about 85 and 78, and the test
        /// fails because both must be at least 80. A single-token reply gives the same token for
        /// both lamps.
        /// </summary>
        private IDiagnosticResult GetLampLifeDiagnostic()
        {
            Execute(VerifyWhiteCalibrationLargeTwoLampsCommand);
            _sleep.SleepMS(7000);

            Execute(VerifyWhiteCalibrationLargeOneLampCommand);
            _sleep.SleepMS(7000);

            string result = StringUtils.TrimAtCR(Execute(GetLampEfficiencyCommand));
            string lamp1 = result.Split(' ').First();
            string lamp2 = result.Split(' ').Last();

            // The scaled values are stored as text for extendedData and parsed again for the pass
            // check below.
            lamp1 = StringUtils.ToStringEnglish(StringUtils.ToFloatEnglish(lamp1) * 100);
            lamp2 = StringUtils.ToStringEnglish(StringUtils.ToFloatEnglish(lamp2) * 100);

            string[] extendedLampData = { lamp1, lamp2 };

            DiagnosticResultDTO resultDto = new DiagnosticResultDTO
                                            {
                                                extendedData = extendedLampData,
                                                testPassed = (StringUtils.ToFloatEnglish(lamp1) >= 80 &&
                                                              StringUtils.ToFloatEnglish(lamp2) >= 80),
                                                testPassedSpecified = true
                                            };

            return new DiagnosticResult(LampLifeDiagnostic, resultDto);
        }

        /// <summary>
        /// Reports the two illuminator temperatures as raw text. testPassedSpecified is false here,
        /// unlike the lamp-life and maximum-temperature results, which compute a pass or fail.
        /// </summary>
        private IDiagnosticResult GetTemperatureRegulationSystemDiagnostic()
        {
            string glossTemp = StringUtils.TrimAtCR(Execute(GetTemperatureOfGlossIlluminatorCommand));
            string reflectanceTemp = StringUtils.TrimAtCR(Execute(GetTemperatureOfMeasurementIlluminatorCommand));

            string[] extendedTearData = {glossTemp, reflectanceTemp};

            DiagnosticResultDTO resultDto = new DiagnosticResultDTO
                                            {
                                                extendedData = extendedTearData,
                                                testPassed = true,
                                                testPassedSpecified = false
                                            };

            return new DiagnosticResult(TempRegSystemDiagnostic, resultDto);
        }

        /// <summary>
        /// Keeps only the last space-separated token, so "Measurements 1234" is reported as "1234".
        /// </summary>
        private IDiagnosticResult GetNumberOfMeasrementsDiagnostic(string diagnosticInfo)
        {
            diagnosticInfo = diagnosticInfo.Split(' ').Last();

            string[] extendedMeasurementData = { diagnosticInfo };

            DiagnosticResultDTO resultDto = new DiagnosticResultDTO
                                            {
                                                extendedData = extendedMeasurementData,
                                                testPassed = true,
                                                testPassedSpecified = false
                                            };

            return new DiagnosticResult(NumMeasurementsDiagnostic, resultDto);
        }

        /// <summary>
        /// Splits on single spaces and reads tokens 3 and 5 as the gloss and bulb maximum
        /// temperatures. The test passes only if both are at most 70. For example, tokens 65 and 72
        /// fail. A line with fewer than six tokens throws IndexOutOfRangeException out of
        /// RunDiagnostics.
        /// </summary>
        private IDiagnosticResult GetMaxTemperatureDiagnostic(string diagnosticInfo)
        {
            string[] diagInfos = diagnosticInfo.Split(' ');

            string glossMaxTemp = diagInfos[3];
            string bulbMaxTemp = diagInfos[5];

            string[] extendedTempData = {glossMaxTemp, bulbMaxTemp};

            DiagnosticResultDTO resultDto = new DiagnosticResultDTO
                                            {
                                                extendedData = extendedTempData,
                                                testPassed = (StringUtils.ToFloatEnglish(glossMaxTemp) <= 70 &&
                                                              StringUtils.ToFloatEnglish(bulbMaxTemp) <= 70),
                                                testPassedSpecified = true
                                            };

            return new DiagnosticResult(MaxTempDiagnostic, resultDto);
        }

        public bool IsDiagnosticsSupported()
        {
            return true;
        }

        /// <summary>
        /// ConnectForCalibration
        /// This is called right before a calibration begins
        /// </summary>
        public void ConnectForCalibration()
        {
            // Calibration opens the link and leaves it open; DisconnectCalibration closes it.
            ConnectAndVerify();
        }

        /// <summary>
        /// Connect returning false becomes a ConnectionFailedException that carries the driver's
        /// last error text and code; it is also stored in LastInstrumentError.
        /// </summary>
        private void ConnectAndVerify()
        {
            if (!_vs205XDS4.Connect())
            {
                throw CreateAndLogConnectionFailedException(_vs205XDS4.GetLastErrorString(), _vs205XDS4.GetLastErrorCode().ToString(CultureInfo.InvariantCulture), "Connect");
            }
        }

        /// <summary>
        /// Logs the command, status and message, then stores the new exception in
        /// LastInstrumentError and returns it for the caller to throw.
        /// </summary>
        private Exception CreateAndLogConnectionFailedException(string msg, string statusCode, string cmd)
        {
            Log.Error(string.Format("Error While Performing Command [{0}]: StatusCode[{1}]  Description[{2}]", cmd, statusCode, msg));
            LastInstrumentError = new ConnectionFailedException(msg);
            return LastInstrumentError;
        }

        /// <summary>
        /// Like the connection variant, but it wraps the status code as the inner exception of a
        /// plain Exception.
        /// </summary>
        private Exception CreateAndLogException(string msg, string statusCode, string cmd)
        {
            Log.Error(string.Format("Error While Performing Command [{0}]: StatusCode[{1}]  Description[{2}]", cmd, statusCode, msg));
            LastInstrumentError = new Exception(msg, new Exception(statusCode));
            return LastInstrumentError;
        }

        /// <summary>
        /// Logs only and returns the given exception unchanged; LastInstrumentError is not updated
        /// on this path.
        /// </summary>
        private Exception CreateAndLogException(string cmd, Exception ex, string statusCode)
        {
            Log.Error(string.Format("Error While Performing Command [{0}]: StatusCode[{1}]  Description[{2}]", cmd, statusCode, ex.Message));
            return ex;
        }

        /// <summary>
        /// DisconnectCalibration
        /// This is called right after a calibration is done
        /// </summary>
        public void DisconnectCalibration()
        {
            // The slow-blink command is sent only if the link is still up, so a dropped connection
            // does not cause a failing Execute before the disconnect.
            if (IsConnected())
            {
                SetTargetingLightSlowBlink();
            }
            Disconnect();
        }

        private void SetTargetingLightSlowBlink()
        {
            Execute(SetTargetingLightSlowBlinkCommand);
            // The cache is updated only after Execute succeeds, so a rejected command leaves the
            // previous mode recorded.
            _lastBlinkMode = EBlinkMode.Slow;
        }

        private void SetReadingLightOff()
        {
            Execute(SetReadingLightOffCommand);
        }

        public void CancelCurrentCalibration()
        {
        }

        /// <summary>
        /// This performs the calibration
        /// </summary>
        public void PerformSpotCalibration(ECalibrationType calibrationType)
        {
            // Every exception, including unsupported types and device failures, is caught below
            // and reported through CalibrateException; the method itself does not throw.
            try
            {
                if (!IsCalibrationSupported(calibrationType))
                {
                    throw new ApplicationException(string.Format("Calibration type [{0}] not supported", calibrationType));
                }

                if (calibrationType == ECalibrationType.Gray)
                {
                    // Gray calibration sends no CalibrateStep; it is decided only by the delta E
                    // from the verify-white command, which handles its own connect and disconnect.
                    float deltaE = GetDEFromVerifyWhiteCalibration();

                    if (deltaE < .5f)
                    {
                        LastInstrumentError = new Exception(InstrumentErrors.INSTRUMENT_ERROR_VS205_GRAY_CALIBRATION_FAILED);
                        OnCalibrationFailure(calibrationType);
                        return;
                    }

                    OnCalibrationSuccess(calibrationType);
                    return;
                }

                // Every other step connects and asks the device to run the step named by the
                // enum's text.
                ConnectForCalibration();

                // -- Command ---------------------------
                bool bResult = _vs205XDS4.CalibrateStep(calibrationType.ToString());

                if (bResult == false)
                {
                    // The exception is stored in LastInstrumentError before the disconnect, and
                    // then thrown so the catch below reports it.
                    CreateAndLogException(_vs205XDS4.GetLastErrorString(), _vs205XDS4.GetLastErrorCode().ToString(CultureInfo.InvariantCulture), "Calibrate");
                    DisconnectCalibration();
                    throw LastInstrumentError;
                }

                DisconnectCalibration();
                OnCalibrationSuccess(calibrationType);
            }
            catch (Exception e)
            {
                OnCalibrationException(calibrationType, e);
            }
        }

        private void OnCalibrationFailure(ECalibrationType calibrationType)
        {
            Log.Warn(string.Format("{0} Calibration failed", calibrationType));
            CalibrateFail(calibrationType);
        }

        private void OnCalibrationException(ECalibrationType calibrationType, Exception e)
        {
            Log.Warn(string.Format("{0} Calibration failed with Exception[{1}]", calibrationType, e.Message));
            CalibrateException(calibrationType, e);
        }

        private void OnCalibrationSuccess(ECalibrationType calibrationType)
        {
            Log.Info(string.Format("{0} Calibration was successful", calibrationType));
            CalibrateSuccess(calibrationType);
        }

        public void PollForCalibration(ECalibrationType calibrationType)
        {
            // Calibration Polling not implemented
        }

        /// <summary>
        /// Connects, sends the two-lamp verify command and disconnects before parsing. The value is
        /// the last space-separated token after cutting at the carriage return and trimming. For
        /// example, "dE 0.42" gives 0.42.
        /// </summary>
        private float GetDEFromVerifyWhiteCalibration()
        {
            ConnectForCalibration();
            string results = Execute(VerifyWhiteCalibrationLargeTwoLampsCommand);
            DisconnectCalibration();

            results = StringUtils.TrimAtCR(results);
            results = results.Trim();
            results = results.Split(' ').Last();

            float deltaE = StringUtils.ToFloatEnglish(results);
            return deltaE;
        }

        public bool IsCalibrationSupported(ECalibrationType calibrationType)
        {
            // The supported steps come from the driver as a semicolon-separated string and are
            // matched exactly and case-sensitively against the enum name. For example,
            // "White;Black" supports White but not white. Gray is accepted whatever the list says.
            string[] calSteps = _vs205XDS4.GetCalSteps().Split(';');

            return calSteps.Any(calStep => (calibrationType.ToString()) == calStep) || calibrationType == ECalibrationType.Gray;
        }

        public bool IsCalibrationRequired()
        {
            // Connects for the query and disconnects in finally, so callers must not already
            // depend on an open link, which this call closes.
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
            // Both conditions must hold. Because of short-circuit evaluation, the device
            // calibration status is not read while the power-on value is below the threshold.
            return PowerOnTime() >= TwentyMinutes && _vs205XDS4.GetCalStatus();
        }

        private float PowerOnTime()
        {
            // The reply is cut at its carriage return and parsed with English number formatting.
            string powerOnTime = Execute(GetPowerOnTimeCommand);
            return StringUtils.ToFloatEnglish(StringUtils.TrimAtCR(powerOnTime));
        }

        public EInstrumentActivationType GetCalibrationActivationType()
        {
            return EInstrumentActivationType.Direct;
        }

        public event CalibrationComplete CalibrateSuccess;
        public event CalibrationComplete CalibrateFail;
        public event CalibrationError CalibrateException;

        public bool IsVerifyInstrumentCalibrationSupported()
        {
            return true;
        }

        public void VerifyCalibration()
        {
            float deltaE = GetDEFromVerifyWhiteCalibration();

            // Thresholds are checked from the top down. For example, a delta E of 12 reports a
            // missing plaque, 3 reports a dirty plaque or lens, and 0.2 passes. Only
            // VerifyComplete carries the result.
            if (deltaE >= 10)
            {
                Log.Warn(string.Format("VerifyCalibration failed with deltaE: [{0}].  Detected Missing Calibration Plaque", deltaE));

                VerifyComplete(EVerifyCalResult.MissingCalPlaque);
            }
            else if (deltaE >= .5)
            {
                Log.Warn(string.Format("VerifyCalibration failed with deltaE: [{0}].  Detected Dirty Calibration Plaque or Lens", deltaE));
                VerifyComplete(EVerifyCalResult.DirtyCalPlaque);
            }
            else
            {
                Log.Info(string.Format("VerifyCalibration succeeded with deltaE: [{0}].  Proceeding with Calibration", deltaE));
                VerifyComplete(EVerifyCalResult.Pass);
            }
        }

        public event VerifyComplete VerifyComplete;

        public EInstrumentActivationType GetMeasurementActivationType()
        {
            return EInstrumentActivationType.Direct;
        }

        /// <summary>
        /// ConnectForMeasurement - This is called right before
        /// a measurement begins.
        /// </summary>
        public void ConnectForMeasurement()
        {
            // _isMeasuring is set before the spot size is reapplied, so the setter skips the
            // targeting-ring standby command during measurement setup.
            ConnectAndVerify();
            _isMeasuring = true;
            SetLastSpecifiedSpotSize();
            // Lights are set to dual lamps, fast blink and a low reading light; the texture
            // measurement relies on dual lamps being active for its first reading.
            SetLightsReadyForMeasurement();
        }

        private void SetLightsReadyForMeasurement()
        {
            SetTwoMeasurementLamps();
            SetTargetingLightFastBlink();
            SetReadingLightLow();
        }

        private void SetReadingLightLow()
        {
            Execute(SetWhiteReadingLampLowCommand);
        }

        private void SetTargetingLightFastBlink()
        {
            Execute(SetTargetingLightFastBlinkCommand);
            _lastBlinkMode = EBlinkMode.Fast;
        }

        private void SetTwoMeasurementLamps()
        {
            SetOption(MeasurementModeOption, MeasurementModeSettingDual);
        }

        private void SetOption(string setting, string option)
        {
            // A false return from the driver becomes an exception that carries the driver's last
            // error and is stored in LastInstrumentError.
            if (!_vs205XDS4.SetOption(setting, option))
            {
                throw CreateAndLogException(_vs205XDS4.GetLastErrorString(), _vs205XDS4.GetLastErrorCode().ToString(CultureInfo.InvariantCulture), "Set Option");
            }
        }

        private void SetLastSpecifiedSpotSize()
        {
            SetSpotSize(_lastSpotSize);
        }

        private void SetSpotSize(ESpotSize lastSpotSize)
        {
            // Only Small and Large are handled; any other value throws before any command is sent.
            switch (lastSpotSize)
            {
                case ESpotSize.Small:
                    SetSmallSpotSize();
                    break;
                case ESpotSize.Large:
                    SetLargeSpotSize();
                    break;
                default:
                    throw new ArgumentOutOfRangeException("lastSpotSize");
            }
        }

        /// <summary>
        /// DisconnectMeasurement
        /// This is called right after a measurement is done.
        /// </summary>
        public void DisconnectMeasurement()
        {
            // Idle lighting is restored only while the link is up. _isMeasuring is cleared
            // regardless, so later spot-size changes send the standby command again.
            if (IsConnected())
            {
                SetTargetingRingStandby();
                SetTargetingLightSlowBlink();
                SetReadingLightOff();
            }
            _isMeasuring = false;
            Disconnect(); 
        }

        private void Disconnect()
        {
            _vs205XDS4.Disconnect();
        }

        private void SetTargetingRingStandby()
        {
            Execute(SetTargetingRingStandbyCommand);
        }

        public void CancelCurrentMeasurement()
        {
        }

        public void PerformMeasurement()
        {
            try
            {
                // Outside the normal position the spot is forced to small, and that choice is
                // cached, so later connections also reapply small until a large spot is set.
                if (IsInstrumentInNormalPosition())
                {
                    MeasureWithCurrentSpotSizeAndLamps();
                }
                else
                {
                    MeasureWithSmallSpotSize();
                    _lastSpotSize = ESpotSize.Small;
                }
                // Result assembly issues further commands, so a failure there is also reported
                // through MeasurementError rather than thrown.
                MeasurementSuccess(GetMeasurementResult());
            }
            catch (Exception e)
            {
                MeasurementError(e);
            }
        }

        public void PollForMeasurement()
        {
            // Measurement Polling not implemented
        }

        /// <summary>
        /// Builds one Zero45 curve from the device's wavelength count and spectral channel 0. It
        /// then reads gloss and derives XYZ, Lab and RGB with the plaque illuminant. Serial numbers
        /// and versions are read by separate commands, and any of them can throw. The texture value
        /// is 0 here; only the texture-verify path fills it.
        /// </summary>
        private IMeasurement GetMeasurementResult()
        {
            // LatestMeasurement
            List<ISpectralValue> spectralValues = new List<ISpectralValue>();
            // The wavelength count is read once, and indexes 0 to count−1 supply the wavelength
            // and reflectance pairs.
            for (int i = 0, wl = _vs205XDS4.GetWavelengths(); i < wl; i++)
            {
                spectralValues.Add(new SpectralValue(_vs205XDS4.GetWavelengthValue(i), _vs205XDS4.GetSpectralData(0, i)));
            }

            List<ISpectralCurve> spectralCurves = new List<ISpectralCurve> { new SpectralCurve(SpectralGeometry.Zero45, spectralValues) };

            string glossValue = Execute(GetGlossValueCommand);
            // The reply is scaled down by 100; for example, "45.0" is stored as 0.45 with a gloss
            // angle of 45.
            float gloss45 = StringUtils.ToFloatEnglish(StringUtils.TrimAtCR(glossValue)) / 100;
            Log.Info(string.Format("Measure Completed with Gloss Value: [{0}].", gloss45));
            GlossValue gval = new GlossValue(45, gloss45);


            XYZ xyz = _colorLib.ReflToXYZ(spectralCurves[0].Reflectance, CalibrationPlaqueIlluminantObserver);
            Lab lab = _colorLib.XYZtoCIELab(xyz, CalibrationPlaqueIlluminantObserver);
            Color color = _colorLib.XYZtoRGB(xyz);

            return new InstrumentMeasurement(spectralCurves,
                                             DateTime.Now,
                                             gval,
                                             0, // so far so good Dont need txtVerify
                                             lab,
                                             xyz,
                                             InstrumentType.VS205.ToString(),
                                             GetSerialNumber(),
                                             GetCalPlaqueSerialNumber(),
                                             GetBootVersion(),
                                             GetFirmwareVersion(),
                                             CalibrationPlaqueIlluminantObserver,
                                             color);
        }

        private string GetCalPlaqueSerialNumber()
        {
            string calPlaqueNumber = Execute(GetCalPlaqueSerialNumberCommand);
            return StringUtils.TrimAtCR(calPlaqueNumber);
        }

        private string GetBootVersion()
        {
            return StringUtils.TrimAtCR(Execute(GetBootVersionCommand));
        }

        private void MeasureWithCurrentSpotSizeAndLamps()
        {
            // A false return becomes an exception carrying the driver's last error, stored in
            // LastInstrumentError.
            if (_vs205XDS4.Measure() == false)
            {
                throw CreateAndLogException(_vs205XDS4.GetLastErrorString(), _vs205XDS4.GetLastErrorCode().ToString(CultureInfo.InvariantCulture), "Measure");
            }
        }

        private void MeasureWithSmallSpotSize()
        {
            SetSmallSpotSize();
            MeasureWithCurrentSpotSizeAndLamps();
        }

        public void PerformMeasurementWithTextureVerify()
        {
            try
            {
                // Unlike PerformMeasurement, both readings use the small spot when the position is
                // not normal, and SetSmallSpotSize also caches that size.
                if (IsInstrumentInNormalPosition() == false)
                {
                    SetSmallSpotSize();
                }

                MeasureWithCurrentSpotSizeAndLamps();

                IMeasurement firstMeasurement = GetMeasurementResult();
                // The second reading uses one lamp, and dual mode is restored only after it
                // succeeds; an exception in between leaves the device in single-lamp mode.
                SetOneMeasurementLamp();

                MeasureWithCurrentSpotSizeAndLamps();

                IMeasurement secondMeasurement = GetMeasurementResult();
                SetTwoMeasurementLamps();

                // The CIEDE2000 difference between the dual-lamp and single-lamp Lab values
                // becomes the texture value. The call passes 2 and 1 as its extra arguments.
                double deltaE = _colorLib.LabToDE2000(firstMeasurement.Lab, secondMeasurement.Lab, 2, 1);
                Log.Info(string.Format("Texture measurement with textureDE = {0}\r\n", deltaE));

                // Everything except the texture value is taken from the first, dual-lamp
                // measurement.
                MeasurementSuccess(new InstrumentMeasurement(firstMeasurement.SpectralCurves,
                                                             firstMeasurement.DateOfMeasurement,
                                                             firstMeasurement.Gloss,
                                                             Convert.ToSingle(deltaE),
                                                             firstMeasurement.Lab,
                                                             firstMeasurement.Xyz,
                                                             firstMeasurement.InstrumentType,
                                                             firstMeasurement.SerialNumber,
                                                             firstMeasurement.CalPlaqueSerialNumber,
                                                             firstMeasurement.BootVersion,
                                                             firstMeasurement.SoftwareVersion,
                                                             firstMeasurement.IlluminantObserver,
                                                             firstMeasurement.Color));
            }
            catch (Exception e)
            {
                MeasurementError(e);
            }
        }

        public event MeasurementSuccess MeasurementSuccess;
        public event MeasurementError MeasurementError;
        public event Action MeasurementCancelled;

        private void SetOneMeasurementLamp()
        {
            SetOption(MeasurementModeOption, MeasurementModeSettingSingle);
        }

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
            // The serial number comes straight from the driver rather than through Execute, so no
            // status-code check is applied.
            return StringUtils.TrimAtCR(_vs205XDS4.GetSerialNum());
        }

        public string GetFirmwareVersion()
        {
            string firmwareVersion = StringUtils.TrimAtCR(Execute(GetSoftwareVersionCommand));
            // Keeps the text after the last lowercase 'v'; for example, "Version v2.10" becomes
            // "2.10". A reply without 'v' is returned whole.
            return firmwareVersion.Split('v').Last();
        }

        public string GetModelNumber()
        {
            return "VS205";
        }

        public double[] GetCalibrationPlaqueValues()
        {
            // Opens its own connection and disconnects in finally, even when parsing throws.
            ConnectForInstrumentInformation();

            try
            {
                string results = Execute(GetWhiteCalPlaqueValuesCommand);
                string[] splitValues = results.Split(',');
                // A count other than 33 is only logged, and parsing continues with whatever values
                // arrived.
                if (splitValues.Length != 33)
                {
                    Log.Error(string.Format("The get calibration plaque values command has returned an invalid number of results.  Expecting 33 values, got {0} values.", splitValues.Length));
                }

                double[] scaledValues = new double[splitValues.Length];
                for (int i = 0; i < splitValues.Length; i++)
                {
                    // Each value is cut at the carriage return, parsed with the invariant culture
                    // and divided by 100; for example, "85.3" becomes 0.853. A value that does not
                    // parse throws FormatException.
                    scaledValues[i] = (Convert.ToDouble(StringUtils.TrimAtCR(splitValues[i]), CultureInfo.InvariantCulture) / 100);
                }
                return scaledValues;
            }
            finally
            {
                DisconnectInstrumentInformation();
            }
        }

        public XYZLAB GetCalibrationPlaqueXYZLAB()
        {
            double[] refl = GetCalibrationPlaqueValues();
            // Skips the first value and copies the next 31, indices 1 to 31, which line up with
            // the 400 to 700 labels when all 33 values are present. Fewer than 32 values makes
            // Array.Copy throw.
            double[] reflVals = new double[31];
            Array.Copy(refl, 1, reflVals, 0, 31);
            XYZ xyz = _colorLib.ReflToXYZ(reflVals, CalibrationPlaqueIlluminantObserver);
            Lab lab = _colorLib.XYZtoCIELab(xyz, CalibrationPlaqueIlluminantObserver);
            return new XYZLAB(xyz, lab);
        }

        // Sets the calibration wavelengths that will be used by the software
        public string[] GetCalibrationWavelengths()
        {
            // The cached array is returned itself, so callers share and could change its contents.
            return _calibrationWavelengths;
        }

        public bool IsChangeSpotSizeSupported()
        {
            return true;
        }

        public void SetSmallSpotSize()
        {
            // The option is sent first, and the cache is updated only if the device accepts it.
            SetOption(MeasurementAreaOption, MeasurementAreaSettingSmall);
            _lastSpotSize = ESpotSize.Small;
            // Outside a measurement session the targeting ring is put in standby; during one it is
            // left alone.
            if (!_isMeasuring)
            {
                SetTargetingRingStandby();
            }
            // The cached blink mode is sent again after the area change.
            ResetBlinkMode(_lastBlinkMode);
        }

        public void SetLargeSpotSize()
        {
            // Mirrors SetSmallSpotSize with the large area setting.
            SetOption(MeasurementAreaOption, MeasurementAreaSettingLarge);
            _lastSpotSize = ESpotSize.Large;
            if (!_isMeasuring)
            {
                SetTargetingRingStandby();
            }
            ResetBlinkMode(_lastBlinkMode);
        }

        private void ResetBlinkMode(EBlinkMode blinkMode)
        {
            switch (blinkMode)
            {
                case EBlinkMode.Slow:
                    SetTargetingLightSlowBlink();
                    break;
                case EBlinkMode.Fast:
                    SetTargetingLightFastBlink();
                    break;
                case EBlinkMode.Continuous:
                //Not Supported for VS-205
                case EBlinkMode.Off:
                    break;
                default:
                    throw new ArgumentOutOfRangeException("blinkMode");
            }
        }

        public ESpotSize GetCurrentSpotSize()
        {
            // The first character of the reply decides the result. '0' falls back to the cached
            // size, '1' means small and '2' means large. Any other character throws an exception
            // built from the driver's last error.
            switch (Execute(GetCurrentSpotSizeCommand).ElementAt(0))
            {
                case '0':
                    return _lastSpotSize;
                case '1':
                    return ESpotSize.Small;
                case '2':
                    return ESpotSize.Large;
                default:
                    throw CreateAndLogException(_vs205XDS4.GetLastErrorString(), _vs205XDS4.GetLastErrorCode().ToString(CultureInfo.InvariantCulture), "Get Current Spot Size");
            }
        }

        public bool IsInstrumentInNormalPosition()
        {
            // Only a reply starting with '1' counts as the normal position; anything else makes
            // measurements switch to the small spot.
            return Execute(QueryInstrumentPositionCommand).ElementAt(0) == '1';
        }

        public void EnableBackgroundLights()
        {
            // Self-contained: it connects, sets a low reading light and slow blink, then
            // disconnects; if a command throws, the disconnect is skipped.
            ConnectAndVerify();
            SetReadingLightLow();
            SetTargetingLightSlowBlink();
            Disconnect();
        }

        public void DisableBackgroundLights()
        {
            // Same sequence as EnableBackgroundLights, but it turns the reading light off.
            ConnectAndVerify();
            SetReadingLightOff();
            SetTargetingLightSlowBlink();
            Disconnect();
        }

        public bool IsPerformMeasurementWithTextureVerifySupported()
        {
            return true;
        }

        public bool IsGlossSuppliedWithMeasurement()
        {
            return true;
        }

        private string Execute(string cmd)
        {
            // An empty reply is treated as a transport failure and uses the driver's last error.
            // Otherwise the trailing status code decides the outcome: an empty code or "<00>"
            // returns the full reply, including the code. Any other code is mapped to a message
            // and thrown without updating LastInstrumentError.
            string result = _vs205XDS4.Execute(cmd);
            if (StringUtils.IsEmpty(result))
            {
                throw CreateAndLogException(_vs205XDS4.GetLastErrorString(), _vs205XDS4.GetLastErrorCode().ToString(CultureInfo.InvariantCulture), "Execute : " + cmd);
            }

            string statusCode = ParseStatusCode(result);

            if (!StringUtils.IsEmpty(statusCode) && !statusCode.Equals("<00>"))
            {
                Exception statusCodeException = CreateStatusCodeException(statusCode);
                throw CreateAndLogException("Execute : " + cmd, statusCodeException, statusCode);
            }
            return result;
        }

        private Exception CreateStatusCodeException(string statusCode)
        {
            return new Exception(GetMessageForStatusCodeError(statusCode), new Exception(statusCode));
        }

        /// <summary>
        /// Trims the reply and returns everything from its last '&lt;'; for example, "0.42
        /// &lt;00&gt;\r\n" gives "&lt;00&gt;". A reply with no '&lt;' gives "", which Execute
        /// accepts.
        /// </summary>
        private static string ParseStatusCode(string result)
        {
            string trimmedResult = result.Trim();
            int i = trimmedResult.LastIndexOf('<');
            if (i < 0)
            {
                return "";
            }

            return trimmedResult.Substring(i);
        }

        private string GetMessageForStatusCodeError(string statusCode)
        {
            // Several device codes share one message, and any code not listed maps to the
            // unrecognized-status message, so every non-success code still yields an exception
            // message.
            switch (statusCode)
            {
                case "<01>":
                    return InstrumentErrors.INSTRUMENT_ERROR_VS205_UNRECOGNIZED_COMMAND;
                case "<02>":
                case "<03>":
                    return InstrumentErrors.INSTRUMENT_ERROR_VS205_INVALID_COMMAND_ARGUMENT;
                case "<04>":
                    return InstrumentErrors.INSTRUMENT_ERROR_VS205_INSTRUMENT_EVENT_TIMEOUT;
                case "<05>":
                    return InstrumentErrors.INSTRUMENT_ERROR_VS205_INSTRUMENT_BUSY;
                case "<06>":
                    return InstrumentErrors.INSTRUMENT_ERROR_VS205_INSTRUMENT_INTERNAL_ERROR;
                case "<07>":
                case "<5A>":
                    return InstrumentErrors.INSTRUMENT_ERROR_VS205_INSTRUMENT_MEASUREMENT_ERROR;
                case "<08>":
                    return InstrumentErrors.INSTRUMENT_ERROR_VS205_ABORT_ERROR;
                case "<09>":
                    return InstrumentErrors.INSTRUMENT_ERROR_VS205_CALIBRATION_REQUIRED;
                case "<0A>":
                    return InstrumentErrors.INSTRUMENT_ERROR_VS205_BATTERY_LOW;
                case "<0B>":
                    return InstrumentErrors.INSTRUMENT_ERROR_VS205_POWER_INTERRUPTION_ERROR;
                case "<0C>":
                    return InstrumentErrors.INSTRUMENT_ERROR_VS205_BATTERY_FAILURE;
                case "<0D>":
                    return InstrumentErrors.INSTRUMENT_ERROR_VS205_BATTERY_FAILURE;
                case "<0E>":
                    return InstrumentErrors.INSTRUMENT_ERROR_VS205_BATTERY_LOW;
                case "<0F>":
                    return InstrumentErrors.INSTRUMENT_ERROR_VS205_LAMP_WEAK;
                case "<10>":
                    return InstrumentErrors.INSTRUMENT_ERROR_VS205_LAMP_FAILED;
                case "<11>":
                    return InstrumentErrors.INSTRUMENT_ERROR_VS205_INSTRUMENT_TEMPERATURE_ERROR;
                case "<12>":
                case "<20>":
                case "<21>":
                case "<22>":
                case "<23>":
                case "<24>":
                case "<25>":
                case "<55>":
                case "<56>":
                case "<57>":
                case "<58>":
                case "<90>":
                case "<91>":
                case "<92>":
                case "<93>":
                    return InstrumentErrors.INSTRUMENT_ERROR_VS205_INSTRUMENT_INTERNAL_ERROR;
                case "<13>":
                    return InstrumentErrors.INSTRUMENT_ERROR_VS205_INSTRUMENT_FACTORY_INITIALIZATION_ERROR;
                case "<14>":
                    return InstrumentErrors.INSTRUMENT_ERROR_VS205_INSTRUMENT_CONFIGURATION_SET_TO_DEFAULTS;
                case "<15>":
                    return InstrumentErrors.INSTRUMENT_ERROR_VS205_INSTRUMENT_CONFIGURATION_ERROR;
                case "<50>":
                    return InstrumentErrors.INSTRUMENT_ERROR_VS205_INSTRUMENT_LAMP_ERROR;
                case "<51>":
                    return InstrumentErrors.INSTRUMENT_ERROR_VS205_INSTRUMENT_INTERNAL_ERROR;
                case "<52>":
                case "<53>":
                case "<54>":
                    return InstrumentErrors.INSTRUMENT_ERROR_VS205_INSTRUMENT_GAIN_ERROR;
                case "<5C>":
                    return InstrumentErrors.INSTRUMENT_ERROR_VS205_INSTRUMENT_INVALID_CALIBRATION_PLAQUE;
                case "<5B>":
                case "<5D>":
                case "<70>":
                    return InstrumentErrors.INSTRUMENT_ERROR_VS205_INSTRUMENT_HEATER_ERROR;
                case "<94>":
                case "<95>":
                case "<96>":
                case "<97>":
                    return InstrumentErrors.INSTRUMENT_ERROR_VS205_INSTRUMENT_POWER_SUPPLY_ERROR;
                default:
                    return InstrumentErrors.INSTRUMENT_ERROR_VS205_UNRECOGNIZED_STATUS_CODE;
            }
        }
    }
}
