/*
 * Drives an instrument through a wrapper and exposes it only as a spot-measurement driver;
 * portable devices, diagnostics, spot size and texture verify are reported as unsupported or
 * throw. Measuring takes two steps: ConnectForMeasurement sets single-reflectance mode and arms
 * the driver by resetting the key-press state, then PerformMeasurement blocks, polling every 200
 * ms until the key is pressed or the measurement is cancelled. On a press it triggers a reading,
 * turns the raw spectrum into a 400–700 nm curve in 10 nm steps, converts it to XYZ, Lab and RGB
 * under D50/2°, reports through the MeasurementSuccess or MeasurementError events and re-arms.
 * Calibration is white only and is reported through the calibration events.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using ColorLibWrapper;
using ColorLibWrapper.ColorSpace;
using InstrumentDrivers.Measurement;
using InstrumentDrivers.Utility;
using InstrumentDrivers.Virtual;
using log4net;
using SoldaTix.Utility;

namespace InstrumentDrivers.EyeOne
{
    public class EyeOneDriver : IWombatDriver, ISupportedDriver
    {
        /// <summary>
        /// Threshold for the value the wrapper reports as last calibration time; calibration is
        /// required once that value reaches it.
        /// </summary>
        const int CalibrationTimeOut = 86400;
        /// <summary>
        /// Illuminant and observer used for every color conversion and stored with each
        /// measurement.
        /// </summary>
        const EIllumObs IlluminantObserver = EIllumObs.D50_2;
        static readonly ILog Log = LogManager.GetLogger(typeof (EyeOneDriver));
        readonly IEyeOneWrapper _eyeOneWrapper;
        /// <summary>
        /// Set by PrepareForMeasurement and cleared on disconnect or cancel; PerformMeasurement
        /// refuses to run while it is false.
        /// </summary>
        bool _enableSpotMeasurementCalled;
        /// <summary>
        /// Set by CancelCurrentMeasurement to end the polling loop in PerformMeasurement; reset at
        /// the start of each measurement.
        /// </summary>
        bool _isMeasurementCancelled;

        private readonly SpectralWriter _spectralWriter;

        private readonly IColorLib _colorLib;
        private readonly SupportedEyeOneDevices _supportedEyeOneDevices;
        private readonly ISleep _sleep;

        /// <summary>
        /// Default wiring with the real wrapper, color library and thread sleep; the other
        /// constructor lets callers substitute them.
        /// </summary>
        internal EyeOneDriver() : this(new EyeOneWrapper(), new SpectralWriter(), new ColorLib(),
            new SupportedEyeOneDevices(), new ThreadSleep())
        {
        }

        internal EyeOneDriver(IEyeOneWrapper eyeOneWrapper, SpectralWriter spectralWriter, IColorLib colorLib, SupportedEyeOneDevices supportedEyeOneDevices, ISleep sleep)
        {
            _eyeOneWrapper = eyeOneWrapper;
            _spectralWriter = spectralWriter;
            _colorLib = colorLib;
            _supportedEyeOneDevices = supportedEyeOneDevices;
            _sleep = sleep;
        }

        public Exception LastInstrumentError
        {
            // Builds a new Exception from the wrapper's last-error text on every read; nothing is
            // thrown here.
            get { return new Exception(_eyeOneWrapper.GetOption(EyeOneOption.LastError)); }
        }

        public IEnumerable<InstrumentType> GetSupportedSpotDevices()
        {
            return _supportedEyeOneDevices.GetSupportedEyeOneDevices();
        }

        public IEnumerable<InstrumentType> GetSupportedPortableDevices()
        {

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

        /// <summary>
        /// Always true, because CreateAutoConnection opens nothing.
        /// </summary>
        public bool IsConnectionCreated()
        {
            return true;
        }

        public void CreateAutoConnection(InstrumentType instrumentType)
        {
            // Only validates the type; no connection is opened.
            if (instrumentType != InstrumentType.EyeOne)
            {
                throw new ApplicationException(string.Format("The EyeOneDriver does not support this device [{0}]",
                                                             instrumentType));
            }
        }


        public void CreateLastKnownConnectionFor(InstrumentType instrumentType)
        {
            CreateAutoConnection(instrumentType);
        }

        public bool IsConnected()
        {
            return _eyeOneWrapper.IsConnected();
        }

        public void DestroyConnection()
        {
            // Disconnecting is done by sending a reset option to the wrapper.
            _eyeOneWrapper.SetOption(EyeOneSetOption.Reset, "EyeOne");
        }

        public List<IDiagnosticResult> RunDiagnostics()
        {
            return new List<IDiagnosticResult>();
        }

        public bool IsDiagnosticsSupported()
        {
            return false;
        }

        public void ConnectForCalibration()
        {
        }

        public void DisconnectCalibration()
        {
        }

        public void CancelCurrentCalibration()
        {
        }

        public void PerformSpotCalibration(ECalibrationType calibrationType)
        {
            try
            {
                switch (calibrationType)
                {
                    case ECalibrationType.White:
                        // Uses the same mode that ConnectForMeasurement sets, so calibration and
                        // measurement run in one mode.
                        SetMeasurementModeToSingleReflectance();
                        _eyeOneWrapper.Calibrate();
                        // Success is raised synchronously inside the try, so if a handler throws,
                        // CalibrateException is raised as well.
                        CalibrateSuccess(calibrationType);
                        break;
                    default:
                        throw new ApplicationException(string.Format("Calibration type [{0}] not supported",
                                                                     calibrationType));
                }
            }
            catch (Exception e)
            {
                // All failures, including unsupported calibration types, are reported through this
                // event and are not rethrown.
                CalibrateException(calibrationType, e);
            }
        }

        public void PollForCalibration(ECalibrationType calibrationType)
        {
        }

        public bool IsCalibrationSupported(ECalibrationType calibrationType)
        {
            return calibrationType == ECalibrationType.White;
        }

        public bool IsCalibrationRequired()
        {
            // GetLastCalibrationTime throws on an empty or non-numeric reply, so this can throw
            // instead of returning a value.
            return (GetLastCalibrationTime() >= CalibrationTimeOut);
        }

        public bool IsCalibrationRequiredAlreadyConnected()
        {
            return IsCalibrationRequired();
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
            return false;
        }

        public void VerifyCalibration()
        {
            throw new ApplicationException("Verify Calibration is not supported for EyeOne devices");
        }

        public event VerifyComplete VerifyComplete;

        public EInstrumentActivationType GetMeasurementActivationType()
        {
            return EInstrumentActivationType.User;
        }

        public void ConnectForMeasurement()
        {
            // Order matters: the mode is set first, and arming then sets the flag that
            // PerformMeasurement checks.
            SetMeasurementModeToSingleReflectance();
            PrepareForMeasurement();
        }

        public void DisconnectMeasurement()
        {
            _enableSpotMeasurementCalled = false;
        }

        public void CancelCurrentMeasurement()
        {
            _isMeasurementCancelled = true;
            // Clearing the flag means PerformMeasurement will not start again until
            // ConnectForMeasurement or its own finally block re-arms it.
            _enableSpotMeasurementCalled = false;
        }

        public void PerformMeasurement()
        {
            // Enforces the two-step order: PrepareForMeasurement must have succeeded since the
            // last disconnect or cancel.
            if (!_enableSpotMeasurementCalled)
                throw new ApplicationException("ConnectForMeasurement not called");

            // Clears any earlier cancel, so only a cancel made during this call stops it.
            _isMeasurementCancelled = false;
            try
            {
                try
                {
                    // Checks the key and the cancel flag, then sleeps 200 ms, repeating until one
                    // of them is set.
                    while (!_eyeOneWrapper.IsKeyPressed() && !_isMeasurementCancelled)
                    {
                        try
                        {
                            _sleep.SleepMS(200);
                        }
                        catch (Exception e)
                        {
                            // An exception from the sleep, such as a thread interrupt, ends the
                            // measurement with an error event.
                            Log.Debug("Thread was interupted", e);
                            MeasurementError(e);
                            return;
                        }
                    }
                }
                catch (Exception e)
                {
                    // Errors while reading the key state are reported and not thrown; the finally
                    // block still re-arms.
                    Log.Error("Exception getting keypressed", e);
                    MeasurementError(e);
                    return;
                }

                if (_isMeasurementCancelled)
                {
                    Log.Info("Measurement operation was interrupted by user.");
                    // A cancel is reported as success with a null measurement;
                    // MeasurementCancelled is not raised here.
                    MeasurementSuccess(null);
                    return;
                }
                try
                {
                    IMeasurement measurement = GetMeasurementResultFromSpectrum();
                    MeasurementSuccess(measurement);
                }
                catch (Exception e)
                {
                    Log.Error("Error getting measurements results", e);
                    MeasurementError(e);
                }
            }
            finally
            {
                // Runs on every exit, including the early returns, so the key state is reset and
                // the driver is re-armed for the next PerformMeasurement.
                PrepareForMeasurement();
            }
        }

        public void PollForMeasurement()
        {
        }

        public void PerformMeasurementWithTextureVerify()
        {
            throw new ApplicationException("Measurement with Texture Verify is not supported for EyeOneDriver devices");
        }

        public event MeasurementSuccess MeasurementSuccess;
        public event MeasurementError MeasurementError;
        public event Action MeasurementCancelled;

        public void ConnectForInstrumentInformation()
        {
        }

        public void DisconnectInstrumentInformation()
        {
        }

        public string GetSerialNumber()
        {
            return _eyeOneWrapper.GetOption(EyeOneOption.SerialNumber);
        }

        public string GetFirmwareVersion()
        {
            return _eyeOneWrapper.GetOption(EyeOneOption.Version);
        }

        public string GetModelNumber()
        {
            return "i1Pro";
        }

        public double[] GetCalibrationPlaqueValues()
        {
            return new double[0];
        }

        public XYZLAB GetCalibrationPlaqueXYZLAB()
        {
            return new XYZLAB(0, 0, 0, 0, 0, 0);
        }

        public string[] GetCalibrationWavelengths()
        {
            return new string[0];
        }

        public bool IsChangeSpotSizeSupported()
        {
            return false;
        }

        public void SetSmallSpotSize()
        {
            throw new ApplicationException("Spot size adjustment is not supported for EyeOneDriver devices");
        }

        public void SetLargeSpotSize()
        {
            throw new ApplicationException("Spot size adjustment is not supported for EyeOneDriver devices");
        }

        public ESpotSize GetCurrentSpotSize()
        {
            throw new ApplicationException("Spot size adjustment is not supported for EyeOneDriver devices");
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

        private int GetLastCalibrationTime()
        {
            // The reply is parsed as an integer, so a non-numeric reply makes int.Parse throw a
            // FormatException.
            String lastCalibrationTimeString = _eyeOneWrapper.GetOption(EyeOneOption.LastCalibrationTime);
            // An empty reply is treated as a communications failure, with the message text taken
            // from the resources.
            if (string.IsNullOrEmpty(lastCalibrationTimeString))
                throw new Exception(
                    InstrumentErrors.ResourceManager.GetString("INSTRUMENT_ERROR_COMMUNICATIONS_ERROR"));
            return int.Parse(lastCalibrationTimeString);
        }

        void SetMeasurementModeToSingleReflectance()
        {
            _eyeOneWrapper.SetOption(EyeOneSetOption.MeasurementMode, "SingleReflectance");
        }

        void PrepareForMeasurement()
        {
            try
            {
                // Called only to reset the key-press state; its result is discarded, so a press
                // made before arming does not start the next measurement.
                _eyeOneWrapper.IsKeyPressed();
                _enableSpotMeasurementCalled = true;
            }
            catch (Exception e)
            {
                // On failure the flag keeps its previous value, so after a cancel or disconnect
                // PerformMeasurement refuses to start until a later arm succeeds.
                Log.Warn("Error resetting KeyPressed state (ignoring)", e);
            }
        }

        IMeasurement GetMeasurementResultFromSpectrum()
        {
            // Triggers the reading, then fetches the raw reflectances, which are in the 0–1 range
            // and are scaled by 100 below.
            _eyeOneWrapper.TriggerMeasurement();

            float[] rawRefs = _eyeOneWrapper.GetMeasurementResults();

            List<ISpectralCurve> spectralCurves = CreateSpectralCurves(rawRefs);
            // Spectral data is written only when recording is active, and before the color
            // conversion.
            if (_spectralWriter.RecordDataActive)
            {
                _spectralWriter.WriteSpectralData(spectralCurves);
            }

            // Only the single curve built below is converted; its XYZ feeds both the Lab and the
            // RGB values.
            XYZ xyz = _colorLib.ReflToXYZ(spectralCurves[0].Reflectance, IlluminantObserver);
            Lab lab = _colorLib.XYZtoCIELab(xyz, IlluminantObserver);
            Color color = _colorLib.XYZtoRGB(xyz);

            var instrumentSerialNumber = GetSerialNumber();
            // The instrument serial is also passed as the scanner serial.
            string scannerSerial = GetSerialNumber(); 
            string firmwareVersion = GetFirmwareVersion();

            // The measurement is stamped with the local DateTime.Now.
            return new InstrumentMeasurement(spectralCurves, DateTime.Now, null, 0f, lab, xyz,

                                                InstrumentType.EyeOne.ToString(), instrumentSerialNumber, scannerSerial, "", firmwareVersion, IlluminantObserver,color);
        }

        private List<ISpectralCurve> CreateSpectralCurves(IList<float> rawRefls)
        {
            string msg;
            // Any other length is rejected before indexing; the loop below reads indices offset
            // through offset + 30.
            if (rawRefls.Count != EyeOneWrapper.SpectrumSize)
            {
                msg =
                    string.Format(
                        "Received an unexpected number of reflectances [{0}] from get measurement results command",
                        rawRefls.Count);
                Log.Error(msg);
                throw new Exception(msg);
            }

            int wavelength = 400;
            // Skips readings below 400 nm: for example, a starting wavelength of 380 gives offset
            // (400 - 380) / 10 = 2, so raw index 2 maps to 400 nm.
            int offset = (int)((400 - EyeOneWrapper.StartingWavelength)/10.0);
            var spectralValues = new List<ISpectralValue>();
            // Takes 31 points, 400 to 700 nm in 10 nm steps.
            for (int i = offset; i < 31 + offset; i++)
            {
                /* The instrument returns values as 0 - 1.0, we need 0 - 100 */

                spectralValues.
                    Add(
                        new SpectralValue(wavelength,
                                            rawRefls[i] * 100));
                wavelength = wavelength + 10;
            }

            // Returns a single curve with 0/45 geometry.
            return new List<ISpectralCurve> { new SpectralCurve(SpectralGeometry.Zero45, spectralValues) };
        }
    }
}
