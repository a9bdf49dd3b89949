/*
 * Adapts an HTTP service proxy for spot colour instruments to the driver interfaces used by the
 * rest of the program, so that every driver call becomes one or more remote calls on a single
 * shared proxy. Most methods pass straight through, but several wrap the remote call between an
 * enable and a disable call that switches the service into calibration, measurement, diagnostics
 * or information mode. Long operations raise the proxy's Timeout for the call and then put the old
 * value back. Calibration and measurement report their outcome through events rather than return
 * values or thrown exceptions. A white calibration also starts an injected wait timer once it has
 * been attempted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using ColorLibWrapper.ColorSpace;
using InstrumentDrivers.InstrumentDriverService;
using log4net;
using SoldaTix.Utility;
using System.Threading;

namespace InstrumentDrivers.WebServiceDrivers
{
    /// <summary>
    /// One object serves as both the supported-driver entry point and the spot measurement driver;
    /// GetSpotMeasurementDriver hands back this same instance, so both roles share the proxy and
    /// its Timeout.
    /// </summary>
    internal class ServiceDriver : IWombatDriver, ISupportedDriver
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(ServiceDriver));
        /// <summary>
        /// Public and assignable: the parameterless-timer constructor calls this delegate once per
        /// new instance, so replacing it changes the proxy that later drivers use. The default
        /// builds a fresh proxy bound to a fixed endpoint.
        /// </summary>
        public static CreateWebServiceDelegate CreateWebService = () => new IInstrumentDriverManagerWebService
                                                                  {
                                                                      Url =
                                                                          "http://localhost:4041/IInstrumentDriverManagerWebService"
                                                                  };

        /// <summary>
        /// All calls go through this one proxy. Several methods change its Timeout and restore it
        /// afterwards, so any new long-running call should follow the same save-and-restore
        /// pattern.
        /// </summary>
        private readonly IInstrumentDriverManagerWebService _service;
        private readonly XMLToMeasurementConverter _measurementConverter;
        /// <summary>
        /// Started only from StartWaitForNextCalibrationTimer, after a white calibration has been
        /// attempted.
        /// </summary>
        private readonly ICalibrationWaitTimer _calibrationWaitTimer;

        /// <summary>
        /// Chains to the full constructor, building the proxy through CreateWebService and creating
        /// a new measurement XML converter.
        /// </summary>
        public ServiceDriver(ICalibrationWaitTimer calibrationWaitTimer) : this(CreateWebService(), new XMLToMeasurementConverter(), calibrationWaitTimer)
        {
        }

        /// <summary>
        /// Stores the collaborators as given, which lets a caller inject its own proxy and
        /// converter.
        /// </summary>
        public ServiceDriver(IInstrumentDriverManagerWebService service, XMLToMeasurementConverter measurementConverter, ICalibrationWaitTimer calibrationWaitTimer)
        {
            _service = service;
            _measurementConverter = measurementConverter;
            _calibrationWaitTimer = calibrationWaitTimer;
        }

        public bool IsConnectionCreated()
        {
            return _service.isConnectionCreated();
        }

        /// <summary>
        /// Written only by the two calibration methods when the service call throws. Nothing in
        /// this class clears it, so it keeps the most recent calibration error.
        /// </summary>
        public Exception LastInstrumentError { get; private set; }

        /// <summary>
        /// Converts each device name the service returns into an InstrumentType with Enum.TryParse.
        /// Any name with no matching member is skipped rather than raising an error, so the result
        /// can be shorter than the service's list, or empty.
        /// </summary>
        public IEnumerable<InstrumentType> GetSupportedSpotDevices()
        {
            var supportedInstruments = new List<InstrumentType>();
            InstrumentType instrumentType;
            foreach (var instrumentName in _service.getSupportedSpotDevices())
            {
                if(Enum.TryParse(instrumentName, out instrumentType))
                {
                    supportedInstruments.Add(instrumentType);
                }
            }
            return supportedInstruments;
        }

        /// <summary>
        /// No portable devices are offered, which matches GetPortableDriver throwing
        /// NotSupportedException.
        /// </summary>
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

        public void ConnectForCalibration()
        {
            _service.enableSpotCalibration();
        }

        public void DisconnectCalibration()
        {
            _service.disableSpotCalibration();
        }

        public void CancelCurrentCalibration()
        {
            _service.abortSpotCalibration();
        }

        /// <summary>
        /// Auto-connection can take a long time, so the timeout is raised to 300000 ms (five
        /// minutes) for this one call. The finally block restores the previous value even when the
        /// connection attempt throws.
        /// </summary>
        public void CreateAutoConnection(InstrumentType instrumentType)
        {
            var oldTimeout = _service.Timeout;
            try
            {
                _service.Timeout = 300000;
                _service.createSpotDeviceAutoConnection(instrumentType.ToString());
            }
            finally
            {
                _service.Timeout = oldTimeout;
            }
        }

        /// <summary>
        /// Only recreates a connection when the service reports stored connection preferences for
        /// the type. Both failure paths throw ConnectionFailedException with the same message key,
        /// but only a failed recreate carries the underlying exception as its inner exception.
        /// </summary>
        public void CreateLastKnownConnectionFor(InstrumentType instrumentType)
        {
            if (_service.isConnectionPreferencesAvailable(instrumentType.ToString()))
            {
                try{
                    _service.recreateSpotDeviceConnection(instrumentType.ToString());
                } catch (Exception e) {
                    Log.Error(string.Format("Failed to recreate spot device connection [{0}]", e.Message));
                    throw new ConnectionFailedException("INSTRUMENT_ERROR_DRIVER_CREATE_CONNECTION_FAILURE", e);
                }
            }
            else
            {
                Log.Error(string.Format("User attempted to recreate a known connection for a device [{0}] that they had no " +
                    "connection settings for", instrumentType));
                throw new ConnectionFailedException("INSTRUMENT_ERROR_DRIVER_CREATE_CONNECTION_FAILURE");
            }
        }

        public bool IsConnected()
        {
            return _service.isSpotDeviceConnected();
        }

        public void DestroyConnection()
        {
            _service.destroySpotDeviceConnection();
        }

        /// <summary>
        /// Runs every test the service names, in its order, while diagnostics mode is on. AddRange
        /// enumerates the lazy Select inside the try block, so all tests finish before the finally
        /// block switches diagnostics off. If any test throws, the exception propagates and the
        /// results gathered so far are discarded.
        /// </summary>
        public List<IDiagnosticResult> RunDiagnostics()
        {
            _service.enableDiagnostics();
            var results = new List<IDiagnosticResult>();
            try
            {
                var testNames = _service.getSupportedDiagnosticTestNames();
                results.AddRange(testNames.Select(diagName => new { diagName, result = _service.doDiagnosticTest(diagName) })
                                            .Select(a => new DiagnosticResult(a.diagName, a.result)));
            }
            finally
            {
                _service.disableDiagnostics();
            }
            return results;
        }

        public bool IsDiagnosticsSupported()
        {
            // Requires both the support flag and at least one test name, which costs two remote
            // calls.
            return _service.isDiagnosticsSupported() && _service.getSupportedDiagnosticTestNames().Length > 0;
        }

        /// <summary>
        /// Software-triggered calibration. A device reporting User activation is rejected with
        /// NotImplementedException, and the outer catch turns that into a CalibrateException event.
        /// If no connection is created, or the type matches no case, nothing is performed and the
        /// result falls through to CalibrateFail.
        /// </summary>
        public void PerformSpotCalibration(ECalibrationType eCalibrationType)
        {
            try
            {
                var instrumentActivationType = GetCalibrationActivationType();

                if (instrumentActivationType == EInstrumentActivationType.User)
                {
                    throw new NotImplementedException("Tried to initiate software calibration on a user calibration device");
                }

                bool wasCalibrationSuccessful = false;

                int oldTimeout = _service.Timeout;
                // Calibration waits on the instrument, so the call must not time out. The saved
                // value is put back in the finally block below.
                _service.Timeout = Timeout.Infinite;

                // Records whether a perform call was actually started; the finally block uses it
                // to decide whether to start the wait timer.
                bool attemptedCalibration = false;

                try
                {
                    if (_service.isConnectionCreated())
                    {
                        // The calibration mode is switched on only around the perform call. The
                        // disable call below is reached only if the perform call returns normally.
                        _service.enableSpotCalibration();
                        switch (eCalibrationType)
                        {
                            case ECalibrationType.White:
                                attemptedCalibration = true;
                                wasCalibrationSuccessful = _service.performWhiteSpotCalibration();
                                break;
                            case ECalibrationType.Black:
                                attemptedCalibration = true;
                                wasCalibrationSuccessful = _service.performBlackSpotCalibration();
                                break;
                            case ECalibrationType.Gray:
                                attemptedCalibration = true;
                                wasCalibrationSuccessful = _service.performGraySpotCalibration();
                                break;
                        }
                        _service.disableSpotCalibration();
                    }
                }
                catch (WebException e)
                {
                    // After a timeout the instrument may still be calibrating, so it is aborted
                    // and calibration mode switched off. Other web errors go straight to the error
                    // report.
                    if (e.Status == WebExceptionStatus.Timeout)
                    {
                        _service.abortSpotCalibration();
                        _service.disableSpotCalibration();
                    }
                    LastInstrumentError = e;
                    CalibrateException(eCalibrationType, e);
                    // Returning here still runs the finally block, so the wait timer and the
                    // timeout restore happen before the method exits.
                    return;
                }
                catch (Exception e)
                {
                    LastInstrumentError = e;
                    CalibrateException(eCalibrationType, e);
                    return;
                }
                finally
                {
                    // The timer starts whenever a perform call began, whether it succeeded, failed
                    // or threw.
                    if(attemptedCalibration)
                    {
                        StartWaitForNextCalibrationTimer(eCalibrationType);
                    }

                    _service.Timeout = oldTimeout;  
                }

                // The boolean from the service picks the event: true raises CalibrateSuccess, and
                // false raises CalibrateFail.
                if (wasCalibrationSuccessful)
                {
                    CalibrateSuccess(eCalibrationType);
                }
                else
                {
                    CalibrateFail(eCalibrationType);
                }
            }
            catch (Exception e)
            {
                CalibrateException(eCalibrationType, e);
            }
        }

        /// <summary>
        /// Calibration for devices that trigger the measurement themselves. Direct activation
        /// returns at once without raising any event. Unlike PerformSpotCalibration, a service
        /// exception here is only stored in LastInstrumentError and then reported as CalibrateFail,
        /// not CalibrateException.
        /// </summary>
        public void PollForCalibration(ECalibrationType eCalibrationType)
        {
            try
            {
                var instrumentActivationType = GetCalibrationActivationType();

                if (instrumentActivationType == EInstrumentActivationType.Direct)
                {
                    return;
                }

                bool wasCalibrationSuccessful = false;

                int oldTimeout = _service.Timeout;
                _service.Timeout = Timeout.Infinite;

                bool attemptedCalibration = false;
                try
                {
                    if (_service.isConnectionCreated())
                    {
                        _service.enableSpotCalibration();
                        switch (eCalibrationType)
                        {
                            case ECalibrationType.White:
                                attemptedCalibration = true;
                                wasCalibrationSuccessful = _service.performWhiteSpotCalibration();
                                break;
                            case ECalibrationType.Black:
                                attemptedCalibration = true;
                                wasCalibrationSuccessful = _service.performBlackSpotCalibration();
                                break;
                            case ECalibrationType.Gray:
                                attemptedCalibration = true;
                                wasCalibrationSuccessful = _service.performGraySpotCalibration();
                                break;
                        }
                        _service.disableSpotCalibration();
                    }
                }
                catch (WebException e)
                {
                    if (e.Status == WebExceptionStatus.Timeout)
                    {
                        _service.abortSpotCalibration();
                        _service.disableSpotCalibration();
                    }
                    LastInstrumentError = e;
                }
                catch (Exception e)
                {
                    LastInstrumentError = e;
                }
                finally
                {
                    if(attemptedCalibration)
                    {
                        StartWaitForNextCalibrationTimer(eCalibrationType);
                    }
                }
            
                // The timeout is restored after the try rather than inside finally. It is still
                // always reached, because the inner catches swallow every exception.
                _service.Timeout = oldTimeout;

                if (wasCalibrationSuccessful)
                {
                    CalibrateSuccess(eCalibrationType);
                }
                else
                {
                    CalibrateFail(eCalibrationType);
                }
            }
            catch(Exception e)
            {
                CalibrateException(eCalibrationType, e);
            }
        }
        
        public event CalibrationError CalibrateException;

        public bool IsVerifyInstrumentCalibrationSupported()
        {
            return false;
        }

        public void VerifyCalibration()
        {
            throw new ApplicationException("Verify Calibration is not supported for WebService devices");
        }

        public event VerifyComplete VerifyComplete;

        /// <summary>
        /// Asks the service about each known type separately; any other type reports false without
        /// a remote call.
        /// </summary>
        public bool IsCalibrationSupported(ECalibrationType calibrationType)
        {
            switch (calibrationType)
            {
                case ECalibrationType.White:
                    return _service.isWhiteSpotCalibrationSupported();
                case ECalibrationType.Black:
                    return _service.isBlackSpotCalibrationSupported();
                case ECalibrationType.Gray:
                    return _service.isGraySpotCalibrationSupported();
                default:
                    return false;
            }
        }

        /// <summary>
        /// Switches calibration mode on just for the query. Callers that already hold calibration
        /// mode should use IsCalibrationRequiredAlreadyConnected, which skips the enable and
        /// disable calls.
        /// </summary>
        public bool IsCalibrationRequired()
        {
            _service.enableSpotCalibration();
            var calibrationRequired = _service.isCalibrationRequired();
            _service.disableSpotCalibration();
            return calibrationRequired;
        }

        public bool IsCalibrationRequiredAlreadyConnected()
        {
            return _service.isCalibrationRequired();
        }

        public EInstrumentActivationType GetCalibrationActivationType()
        {
            // The service returns its own activation value, and the factory maps it onto
            // EInstrumentActivationType. Both calibration entry points branch on the result.
            return InstrumentActivationTypeFactory.CreateActivationType(_service.getCalibrationActivationType());
        }

        public event CalibrationComplete CalibrateSuccess, CalibrateFail;

        public EInstrumentActivationType GetMeasurementActivationType()
        {
            return InstrumentActivationTypeFactory.CreateActivationType(_service.getMeasurementActivationType());
        }

        public void ConnectForMeasurement()
        {
            _service.enableSpotMeasurement();
        }

        public void DisconnectMeasurement()
        {
            _service.disableSpotMeasurement();
        }

        public void CancelCurrentMeasurement()
        {
            _service.abortSpotMeasurement();
        }

        /// <summary>
        /// Software-triggered measurement. User activation is rejected and reported through
        /// MeasurementError. The XML returned by the service becomes a measurement through the
        /// converter before MeasurementSuccess is raised.
        /// </summary>
        public void PerformMeasurement()
        {
            try{
                var instrumentActivationType = GetMeasurementActivationType();

                if(instrumentActivationType == EInstrumentActivationType.User)
                {
                    throw new NotImplementedException("Tried to initiate software measurement on a user measurement device");
                }

                var oldTimeout = _service.Timeout;
                try{
                    _service.Timeout = Timeout.Infinite;
                    string measurementXmlString = _service.performSpotMeasurement();
                    MeasurementSuccess(_measurementConverter.ToMeasurement(measurementXmlString));
                } catch(Exception e) {
                    if (WasMeasurementCancelled(e))
                    {
                        // A user cancellation is reported as success with a null measurement, so
                        // MeasurementSuccess handlers must accept null.
                        MeasurementSuccess(null);
                        return;
                    }
                    // Any other error is rethrown so the outer catch reports it once through
                    // MeasurementError. The finally block restores the timeout first.
                    throw;
                } finally{
                    _service.Timeout = oldTimeout;
                }
            } catch(Exception e) {
                MeasurementError(e);
            }
        }


        /// <summary>
        /// Counterpart for devices that trigger the measurement themselves. Direct activation
        /// returns without any event. Service errors are reported from the inner catch instead of
        /// being rethrown.
        /// </summary>
        public void PollForMeasurement()
        {
            try
            {
                var instrumentActivationType = GetMeasurementActivationType();

                if (instrumentActivationType == EInstrumentActivationType.Direct)
                {
                    return;
                }

                var oldTimeout = _service.Timeout;
                try
                {
                    _service.Timeout = Timeout.Infinite;
                    string measurementXmlString = _service.performSpotMeasurement();
                    MeasurementSuccess(_measurementConverter.ToMeasurement(measurementXmlString));
                }
                catch (Exception e)
                {
                    if (WasMeasurementCancelled(e))
                    {
                        MeasurementSuccess(null);
                        return;
                    }
                    MeasurementError(e);
                }
                finally
                {
                    _service.Timeout = oldTimeout;
                }
            }
            catch (Exception e)
            {
                MeasurementError(e);
            }
        }

        /// <summary>
        /// Makes no activation-type check and calls the texture-verify variant of the measurement.
        /// Cancellation and error handling follow PollForMeasurement.
        /// </summary>
        public void PerformMeasurementWithTextureVerify()
        {
            int oldTimeout = _service.Timeout;
            try
            {
                _service.Timeout = Timeout.Infinite;
                string measurementXmlString = _service.performSpotMeasurementWithTextureVerify();
                MeasurementSuccess(_measurementConverter.ToMeasurement(measurementXmlString));
            }
            catch (Exception e)
            {
                if (WasMeasurementCancelled(e))
                {
                    MeasurementSuccess(null);
                    return;
                }
                MeasurementError(e);
            } 
            finally
            {
                _service.Timeout = oldTimeout;
            }
        }

        public event MeasurementSuccess MeasurementSuccess;
        public event MeasurementError MeasurementError;
        public event Action MeasurementCancelled;

        public void ConnectForInstrumentInformation()
        {
            _service.enableInstrumentConnectionInformation();
        }

        public void DisconnectInstrumentInformation()
        {
            _service.disableInstrumentConnectionInformation();
        }

        public string GetSerialNumber()
        {
            return _service.getInstrumentSerialNumber();
        }

        public string GetFirmwareVersion()
        {
            return _service.getInstrumentFirmwareVersion();
        }

        public string GetModelNumber()
        {
            return _service.getSpotDeviceInstrumentModel();
        }

        /// <summary>
        /// Brackets the plaque query with the instrument-information mode. The disable call is
        /// skipped if the query throws.
        /// </summary>
        public double[] GetCalibrationPlaqueValues()
        {
            _service.enableInstrumentConnectionInformation();
            double[] calibrationValues = _service.getCalibrationPlaqueValues();
            _service.disableInstrumentConnectionInformation();
            return calibrationValues;
        }

        /// <summary>
        /// Reads the plaque reference as measurement XML while measurement mode is on. The finally
        /// block switches measurement mode off whether parsing succeeds or fails.
        /// </summary>
        public XYZLAB GetCalibrationPlaqueXYZLAB()
        {
            _service.enableSpotMeasurement();
            try
            {
                string lastMeasurementXmlString = _service.getCalibrationPlaqueDataAsMeasurement();
                var document = XDocument.Parse(lastMeasurementXmlString);

                // Each value is found by its Type attribute among the Data children of the root's
                // XYZ_Lab element. If XYZ_Lab is absent, Element returns null and the chained call
                // throws. If any Type is missing, First throws InvalidOperationException.
                XElement xValueNode = document.Root.Element("XYZ_Lab").Elements("Data").Where(e => (string)e.Attribute("Type") == "X").First();
                XElement yValueNode = document.Root.Element("XYZ_Lab").Elements("Data").Where(e => (string)e.Attribute("Type") == "Y").First();
                XElement zValueNode = document.Root.Element("XYZ_Lab").Elements("Data").Where(e => (string)e.Attribute("Type") == "Z").First();

                XElement LStarValueNode = document.Root.Element("XYZ_Lab").Elements("Data").Where(e => (string)e.Attribute("Type") == "L*").First();
                XElement aStarValueNode = document.Root.Element("XYZ_Lab").Elements("Data").Where(e => (string)e.Attribute("Type") == "a*").First();
                XElement bStarValueNode = document.Root.Element("XYZ_Lab").Elements("Data").Where(e => (string)e.Attribute("Type") == "b*").First();

                // The six values are passed in X, Y, Z order and L*, a*, b* order, matching the
                // constructor argument order used here.
                var xyz = new XYZ(XElementUtils.DoubleValueEnglish(xValueNode), XElementUtils.DoubleValueEnglish(yValueNode), XElementUtils.DoubleValueEnglish(zValueNode));
                var lab = new Lab(XElementUtils.DoubleValueEnglish(LStarValueNode), XElementUtils.DoubleValueEnglish(aStarValueNode), XElementUtils.DoubleValueEnglish(bStarValueNode));
            
                return new XYZLAB(xyz, lab);
            }
            finally
            {
                _service.disableSpotMeasurement();
            }
        }

        public string[] GetCalibrationWavelengths()
        {
            return _service.getCalibrationWavelengths();
        }
        
        /// <summary>
        /// Changing the spot size counts as supported exactly when the service supports the small
        /// spot.
        /// </summary>
        public bool IsChangeSpotSizeSupported()
        {
            return _service.isSmallMeasurementSpotSizeSupported();
        }

        public void SetSmallSpotSize()
        {
            _service.useSmallMeasurementSpotSize();
        }

        public void SetLargeSpotSize()
        {
            _service.useDefaultMeasurementSpotSize();
        }

        /// <summary>
        /// Only two outcomes: Small when the service reports the small spot, and Large otherwise.
        /// </summary>
        public ESpotSize GetCurrentSpotSize()
        {
            return _service.isInstrumentUsingSmallMeasurementSpotSize() ? ESpotSize.Small : ESpotSize.Large;
        }

        public bool IsInstrumentInNormalPosition()
        {
            return _service.isInstrumentPositionNormal();
        }

        /// <summary>
        /// Background lights are not controlled through this service, so both light methods do
        /// nothing.
        /// </summary>
        public void EnableBackgroundLights()
        {
        }

        public void DisableBackgroundLights()
        {
        }

        /// <summary>
        /// Reports no texture-verify support, even though PerformMeasurementWithTextureVerify
        /// forwards to the service.
        /// </summary>
        public bool IsPerformMeasurementWithTextureVerifySupported()
        {
            return false;
        }

        public bool IsGlossSuppliedWithMeasurement()
        {
            return false;
        }
        
        /// <summary>
        /// Starts the wait timer only after a white calibration, and only when verify is not
        /// supported. Here IsVerifyInstrumentCalibrationSupported always returns false, so the
        /// condition reduces to the white case.
        /// </summary>
        private void StartWaitForNextCalibrationTimer(ECalibrationType eCalibrationType)
        {
            try
            {
                if (eCalibrationType == ECalibrationType.White && !IsVerifyInstrumentCalibrationSupported())
                {
                    _calibrationWaitTimer.StartWaitTimer();
                }
            }
            catch(Exception ex)
            {
                // Exceptions are logged and swallowed. Because this runs inside finally blocks, a
                // timer failure cannot replace the calibration outcome or skip the timeout
                // restore.
                Log.Warn(string.Format("Exception [{0}] while starting wait timer following a calibration", ex.Message));
            }
        }

        /// <summary>
        /// Cancellation is recognised only by an exact, case-sensitive match on the exception
        /// message. A different wording from the service would be reported as a measurement error
        /// instead.
        /// </summary>
        private static bool WasMeasurementCancelled(Exception e)
        {
            return e.Message.Equals("Measurement operation was interrupted by user.");
        }
    }
}
