/*
 * Drives a USB spectrophotometer through a text command protocol: commands go out through the USB
 * wrapper and most space-separated replies are checked for a status token before their data items
 * are used. Connect methods open the port by product ID and check the version reply, and auto
 * connect also unlocks command access. Poll methods repeatedly send a done query until the
 * instrument reports that a user-triggered measurement or calibration has finished, then raise the
 * matching event. Cancel, error and started flags are shared between a running poll loop and the
 * callers that cancel or reconnect, and LastInstrumentError holds the latest failure. A
 * measurement becomes one 400–700 nm spectral curve plus XYZ, Lab and RGB under a fixed
 * illuminant/observer.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ColorLibWrapper;
using ColorLibWrapper.ColorSpace;
using SoldaTix.Utility;
using InstrumentDrivers.Measurement;
using InstrumentDrivers.UsbConnect;
using InstrumentDrivers.Virtual;
using log4net;
using ILog = log4net.ILog;

namespace InstrumentDrivers.Ci5x
{
	/// <summary>
	/// Serves as both the spot measurement driver and the driver-discovery entry, returning itself
	/// for spot devices and offering no portable driver.
	/// </summary>
	internal class Ci5XDriver : IWombatDriver, ISupportedDriver
	{
		/// <summary>
		/// USB product ID that GetPid hands to OpenPort; it is the only ID this driver opens.
		/// </summary>
		private const string Ci5XPid = "3020";
		/// <summary>
		/// Milliseconds each command waits for a reply; an empty reply after this long is treated
		/// as a timeout.
		/// </summary>
		private const int DefaultTimeout = 2000;
		/// <summary>
		/// Milliseconds slept between measurement done queries, so one loop pass can take up to
		/// 2250 ms when a query hits the 2000 ms timeout.
		/// </summary>
		private const int MeasurementPollingInterval = 250;
		private const int CalibrationPollingInterval = 250;
		
		/// <summary>
		/// Hex text parsed two characters at a time into the five-byte user key in UnlockDevice; it
		/// must stay ten hex characters, or parsing throws inside UnlockDevice and the unlock
		/// reports failure.
		/// </summary>
		private const string Master = "0000000000";

		private const string AccessGetKey = "access get key";
		/// <summary>
		/// Filled by UnlockDevice with the computed unsigned key as a number.
		/// </summary>
		private const string AccessSetCmdUnlock = "access set cmdunlock {0}";
		private const string GetVersionCmd = "version get";

		private const string CalibrationStatus = "calstatus get";
		private const string PollWhiteCalibration = "calwhite done?";
		private const string PollBlackCalibration = "calblack done?";
		private const string StartWhiteCalibration = "calwhite run";
		private const string StartBlackCalibration = "calblack run";
		private const string AbortWhiteCalibration = "calwhite abort";

		private const string GetInstrumentSerialNumber = "serialnum get inst";
		private const string GetModel = "serialnum get model";
		private const string GetCalPlaqueSerialNumberCmd = "calplaque get serial";
		private const string GetCalPlaquesSpinValues = "calplaque get spin";
		
		
		/// <summary>
		/// The reply must carry 31 or 40 reflectance items; GetMeasurementResult rejects any other
		/// count.
		/// </summary>
		private const string GetMeasurementSpinResults = "meas get spin";
		/// <summary>
		/// Sent on every QuickConnect before any polling; the driver never starts a measurement
		/// itself, since PerformMeasurement throws.
		/// </summary>
		private const string SetMeasurementTriggerPressure = "param set meastriggermode 1";

		/// <summary>
		/// Becomes the message of the inner exception whenever an empty reply is treated as a
		/// timeout.
		/// </summary>
		private const string TimeoutStatusCode = "0x04";
		/// <summary>
		/// Illuminant/observer for every XYZ and Lab conversion here, for measurements and for the
		/// calibration plaque, and reported with each measurement.
		/// </summary>
		private const ColorLibWrapper.ColorSpace.EIllumObs CalibrationPlaqueIlluminantObserver = ColorLibWrapper.ColorSpace.EIllumObs.D65_10;


		/// <summary>
		/// Thirty-three labels, 390 to 710 nm in 10 nm steps, matching the 33 values expected from
		/// the plaque spin command; GetCalibrationWavelengths returns this same array, so callers
		/// share it.
		/// </summary>
		private readonly string[] _calibrationWavelengths = new[] { "390", "400", "410", "420", "430", "440", "450", "460", "470", "480", "490", "500", "510", "520", "530", "540", "550", "560", "570", "580", "590", "600", "610", "620", "630", "640", "650", "660", "670", "680", "690", "700", "710" };
 
        private static readonly ILog Log = LogManager.GetLogger(typeof(Ci5XDriver));
        
        //need a single object to "lock" on for either polling operation
        private static readonly object PollingLock = new object();

		/// <summary>
		/// The single channel for every command; its open state is what IsConnected reports and
		/// what both done queries check before sending.
		/// </summary>
		private readonly AlraLioUsbWrapper _usb;
		private readonly IColorLib _colorLib;
		private readonly ISleep _sleep;
        private readonly SpectralWriter _spectralWriter;
        /// <summary>
        /// Backing delegates for the events; the poll methods invoke them directly without a null
        /// check, so each needs a subscriber before the matching poll runs.
        /// </summary>
        private CalibrationComplete _calibrationSuccessDelegate;
        private CalibrationComplete _calibrationFailureDelegate;
        private CalibrationError _calibrationExceptionDelegate;
        private VerifyComplete _verifyCompleteDelegate;
        private MeasurementSuccess _measurementSuccessDelegate;
        private MeasurementError _measurementErrorDelegate;
        private Action _measurementCancelledDelegate;
        /// <summary>
        /// Set only after CreateAutoConnection finishes every step and cleared by
        /// DestroyConnection; the port is closed in both cases.
        /// </summary>
        private bool _isConnectionCreated;
		/// <summary>
		/// Cancelled or error ends PollForMeasurement's loop; started records that a Busy status
		/// was seen, after which an unknown status counts as an error.
		/// </summary>
		private bool _isMeasurementCancelled;
		private bool _isMeasurementError;
		private bool _hasMeasurementStarted;

		/// <summary>
		/// Calibration counterparts of the measurement flags, used the same way by
		/// PollForCalibration.
		/// </summary>
		private bool _isCalibrationCancelled;
		private bool _isCalibrationError;
		private bool _hasCalibrationStarted;

		/// <summary>
		/// Default wiring with the real USB wrapper, colour library, thread sleep and spectral
		/// writer; the other constructor takes these as arguments.
		/// </summary>
		internal Ci5XDriver() : this(new AlraLioUsbWrapper(), new ColorLib(), new ThreadSleep(), new SpectralWriter())
		{
		}

		/// <summary>
		/// Only stores collaborators; no port is opened until a connect method runs.
		/// </summary>
		internal Ci5XDriver(AlraLioUsbWrapper usb, IColorLib colorLib, ISleep sleep, SpectralWriter spectralWriter)
		{
			_usb = usb;
			_colorLib = colorLib;
			_sleep = sleep;
		    _spectralWriter = spectralWriter;
			LastInstrumentError = null;
			_isConnectionCreated = false;
		}

		#region Connection Methods
		public bool IsConnectionCreated()
		{
			return _isConnectionCreated;
		}

        /// <summary>
        /// Closes any open port, connects and checks the version, unlocks command access and clears
        /// any pending measurement. Unlock and clearing failures close the port and become
        /// ConnectionFailedException. On success the port is closed again, so later work must
        /// reopen it through a Connect method.
        /// </summary>
        public void CreateAutoConnection(InstrumentType instrumentType)
		{
			_usb.ClosePort();

			ConnectAndVerifyModel(instrumentType);

			if (!UnlockDevice())
			{
				Log.Error("Unlock Device failed, terminating auto connect");
				DestroyConnection();
				throw new ConnectionFailedException("INSTRUMENT_ERROR_DRIVER_CREATE_CONNECTION_FAILURE");
			}

			try
			{
				// Only a timeout throws here; the content of the done reply is ignored.
				ClearAnyPendingMeasurement();
			}
			catch
			{
				DestroyConnection();
				throw new ConnectionFailedException("INSTRUMENT_ERROR_DRIVER_CREATE_CONNECTION_FAILURE");
			}

			_isConnectionCreated = true;
			_usb.ClosePort();
		}

        /// <summary>
        /// No earlier connection is remembered, so this behaves exactly like auto connect.
        /// </summary>
        public void CreateLastKnownConnectionFor(InstrumentType instrumentType)
        {
            CreateAutoConnection(instrumentType);
        }

	    /// <summary>
	    /// Reflects the port state rather than _isConnectionCreated, so it is false right after
	    /// CreateAutoConnection until a Connect method reopens the port.
	    /// </summary>
	    public bool IsConnected()
		{
			return _usb.IsOpen();
		}

		public void DestroyConnection()
		{
			_usb.ClosePort();
			_isConnectionCreated = false;
		}

        public List<IDiagnosticResult> RunDiagnostics()
        {
            return new List<IDiagnosticResult>();  // Diagnostics is not supported on this device.
        }

        public bool IsDiagnosticsSupported()
        {
            return false;  // Diagnostics is not supported on this device.
        }
		#endregion


		#region Calibration Methods

		public void ConnectForCalibration()
		{
			QuickConnect();
		}

		/// <summary>
		/// Takes the shared lock so the port is not closed while a done query is in progress.
		/// </summary>
		public void DisconnectCalibration()
		{
			lock (PollingLock)
			{
				_usb.ClosePort();
			}
		}

		/// <summary>
		/// Does nothing if the port is closed; otherwise sets the flag that ends
		/// PollForCalibration's loop and sends the abort command, whose timeout or error status
		/// throws to this caller.
		/// </summary>
		public void CancelCurrentCalibration()
		{
			if(!IsConnected())
			{
				return;
			}

			_isCalibrationCancelled = true;
			SendAbortCalibrationCommand();
		}

		public void PerformSpotCalibration(ECalibrationType calibrationType)
		{
			throw new NotImplementedException("Tried to initiate software calibration on a user calibration device");
		}

        /// <summary>
        /// Opens the port itself, clears flags, flushes any pending done state, sends the start
        /// command, then polls every 250 ms until an error, cancel or done reply. Error and cancel
        /// both reach the failure handler with the port left open; success closes the port before
        /// the success handler runs. Exceptions from connecting or from the command helpers go to
        /// the exception handler instead.
        /// </summary>
        public void PollForCalibration(ECalibrationType calibrationType)
        {
            try
            {
                ConnectForCalibration();
                // Must come after ConnectForCalibration, whose connect step sets the cancel flag;
                // without this reset the loop would end at once as cancelled.
                ResetPendingCalibrationFlags();

                ClearAnyPendingCalibration(calibrationType);
                // A timeout or malformed reply here sets the error flag instead of throwing, so
                // the loop below exits on its first check.
                StartCalibration(calibrationType);


                while (!WasCalibrationError() && !WasCalibrationCancelled() && !IsCalibrationCompleted(calibrationType))
                {
                    _sleep.SleepMS(CalibrationPollingInterval);
                }

                if (WasCalibrationError())
                {
                    ResetPendingCalibrationFlags();
                    _calibrationFailureDelegate(calibrationType);
                }
                else if (WasCalibrationCancelled())
                {
                    ResetPendingCalibrationFlags();
                    _calibrationFailureDelegate(calibrationType);
                }
                else
                {
                    DisconnectCalibration();
                    _calibrationSuccessDelegate(calibrationType);
                }
            }
            catch (Exception err)
            {
                _calibrationExceptionDelegate(calibrationType, err);
            }
        }

        private void SendAbortCalibrationCommand()
	    {
	        SendAndReceive(AbortWhiteCalibration, DefaultTimeout);
	    }

	    /// <summary>
	    /// Gray and any other value are unsupported; the command lookups also throw for them.
	    /// </summary>
	    public bool IsCalibrationSupported(ECalibrationType calibrationType)
	    {
	        switch (calibrationType)
	        {
                case ECalibrationType.Black:
	            case ECalibrationType.White:
                    return true;
                case ECalibrationType.Gray:
                default:
                    return false;
	        }
	    }

	    public bool IsCalibrationRequired()
        {
            ConnectForCalibration();
            try
            {
                return IsCalibrationRequiredAlreadyConnected();
            }
            finally
            {
                DisconnectCalibration();
            }
        }

	    /// <summary>
	    /// Expects an open port. A reply of 1 or 3 items is accepted and only its first item is
	    /// judged: "ok" in any letter case means no calibration is needed, while any other first
	    /// item or any other count means calibration is required.
	    /// </summary>
	    public bool IsCalibrationRequiredAlreadyConnected()
	    {
            var results = SendAndReceive(CalibrationStatus, DefaultTimeout);

	        if (results.Count != 1 && results.Count != 3)
	        {
	            Log.Error("The get calibration status command has returned an invalid number of results");
                return true;
            }

            bool isOk = results[0].ToLower().Equals("ok");
            return !isOk;
	    }

	    public EInstrumentActivationType GetCalibrationActivationType()
		{
            return EInstrumentActivationType.User;
		}

        /// <summary>
        /// Each event adds to and removes from its private delegate field, which the poll methods
        /// invoke directly.
        /// </summary>
        public event CalibrationComplete CalibrateSuccess
        {
            add { _calibrationSuccessDelegate += value; }
            remove { _calibrationSuccessDelegate -= value; }
        }

        public event CalibrationComplete CalibrateFail
        {
            add { _calibrationFailureDelegate += value; }
            remove { _calibrationFailureDelegate -= value; }
        }

        public event CalibrationError CalibrateException
        {
            add { _calibrationExceptionDelegate += value; }
            remove { _calibrationExceptionDelegate -= value; }
        }

        public bool IsVerifyInstrumentCalibrationSupported()
	    {
	        return false;
	    }

	    public void VerifyCalibration()
	    {
            throw new ApplicationException("Verify Calibration is not supported for Ci5xDriver devices");
        }

		public event VerifyComplete VerifyComplete
		{
			add {
				_verifyCompleteDelegate += value;
			}
			remove {
				_verifyCompleteDelegate -= value;
			}
		}

		#endregion

		#region Measurement Methods

		public EInstrumentActivationType GetMeasurementActivationType()
		{
			return EInstrumentActivationType.User;
		}

		public void ConnectForMeasurement()
		{
			QuickConnect();
		}

		public void DisconnectMeasurement()
		{
			lock (PollingLock)
			{
				_usb.ClosePort();
			}
		}

		/// <summary>
		/// Only sets the flag, without telling the instrument; PollForMeasurement sees it at its
		/// next check and raises MeasurementCancelled.
		/// </summary>
		public void CancelCurrentMeasurement()
		{
			_isMeasurementCancelled = true;
		}

		public void PerformMeasurement()
		{
			throw new NotImplementedException("Tried to initiate software measurement on a user measurement device");
		}

        /// <summary>
        /// Unlike PollForCalibration this does not open the port, so ConnectForMeasurement must run
        /// first. A closed port counts as not done, so the loop then ends only on cancel or error.
        /// A status error after Busy throws out of IsMeasurementAvailable and reaches the error
        /// handler through the catch.
        /// </summary>
        public void PollForMeasurement()
        {
            try
            {
                // Clears the cancel flag set during QuickConnect's connect step, so the loop does
                // not end immediately.
                ResetPendingMeasurementFlags();
                // A timeout throws here, and the catch passes it to the error handler.
                ClearAnyPendingMeasurement();

                while (!WasMeasurementError() && !WasMeasurementCancelled() && !IsMeasurementAvailable())
                {
                    _sleep.SleepMS(MeasurementPollingInterval);
                }

                if (WasMeasurementError())
                {
                    ResetPendingMeasurementFlags();
                    // Flags are reset first, but LastInstrumentError still holds the cause
                    // recorded by the poll.
                    _measurementErrorDelegate(LastInstrumentError);
                }
                else if (WasMeasurementCancelled())
                {
                    ResetPendingMeasurementFlags();
                    _measurementCancelledDelegate();
                }
                else
                {
                    // Building the result sends several more commands; any failure there goes to
                    // the error handler, not the success handler.
                    _measurementSuccessDelegate(GetMeasurementResult());
                }
            }
            catch (Exception err)
            {
                _measurementErrorDelegate(err);
            }
        }

		/// <summary>
		/// Reads the spin reflectances, builds the curve, records it when recording is active,
		/// converts it to XYZ, Lab and RGB, then queries serial numbers and versions. The version
		/// command is sent twice, once for the boot and once for the firmware version.
		/// </summary>
		private IMeasurement GetMeasurementResult()
		{
			var measuredSpinReflectances = SendAndReceive(GetMeasurementSpinResults, DefaultTimeout);
            
			// The bad-count error is stored in LastInstrumentError before being thrown, so the
			// handler and later callers see the same exception.
			if (measuredSpinReflectances.Count != 31 && measuredSpinReflectances.Count != 40)
			{
				Log.Error($"Received an unexpected number of reflectances [{measuredSpinReflectances.Count}] from get measurement results command");
				LastInstrumentError = new Exception(InstrumentErrors.INSTRUMENT_ERROR_CI5X_BAD_RESULT_PARAMS);
				throw LastInstrumentError;
			}

			var spectralCurves = GetSpectralCurves(measuredSpinReflectances);

		    if(_spectralWriter.RecordDataActive)
		    {
		        _spectralWriter.WriteSpectralData(spectralCurves);
		    }

			// Only the first curve is converted; GetSpectralCurves returns exactly one.
			var xyz = _colorLib.ReflToXYZ(spectralCurves[0].Reflectance, CalibrationPlaqueIlluminantObserver);
			var lab = _colorLib.XYZtoCIELab(xyz, CalibrationPlaqueIlluminantObserver);
			var color = _colorLib.XYZtoRGB(xyz);

			string serialNumber = GetSerialNumber();
			string calPlaqueSerialNumber = GetCalPlaqueSerialNumber();
			string bootVersion = GetBootVersion();
			string firmwareVersion = GetFirmwareVersion();

			return new InstrumentMeasurement(spectralCurves, DateTime.Now, gloss: null, textureDE: 0f, lab: lab, xyz: xyz, instrumentType: InstrumentType.Ci5x.ToString(), serialNumber: serialNumber, cAlPlaqueSerialNumber: calPlaqueSerialNumber, bootVersion: bootVersion, softwareVersion: firmwareVersion, illumObs: CalibrationPlaqueIlluminantObserver, color: color);
		}
        
	    private static List<ISpectralCurve> GetSpectralCurves(IList<string> measuredSpinReflectances)
	    {
            var values = new List<ISpectralValue>();
            // A 31-item reply is taken as 400–700 nm. A 40-item reply skips its first four items
            // and then reads the next 31. Both shapes yield 31 values from 400 to 700 nm.
            var index = measuredSpinReflectances.Count == 31 ? 0 : 4;
            // Example: with a 40-item reply, items 4 through 34 become 400, 410, … 700 nm, and
            // items 0–3 and 35–39 are not read.
            var wavelength = 400;
            for (var i = index; i < index + 31; i++)
            {
                values.Add(new SpectralValue(wavelength, measuredSpinReflectances[i].ToFloatEnglish()));
                wavelength += 10;
            }
            var returnValue = new List<ISpectralCurve> { new SpectralCurve(SpectralGeometry.Included, values) };

            return returnValue;
        }

        /// <summary>
        /// Holds the shared lock so a disconnect cannot close the port mid-query. It sends the raw
        /// command instead of using SendAndReceive, so the reply must be exactly two
        /// space-separated tokens with the status second. Success means the result is ready, Busy
        /// marks the measurement as started, and Please Wait or any other status before Busy keeps
        /// polling.
        /// </summary>
        private bool IsMeasurementAvailable()
		{
			lock (PollingLock)
			{
				if (!_usb.IsOpen())
				{
					return false;
				}

				var result = _usb.SendCommand("meas done?", DefaultTimeout);
				// A timeout sets the error flag and stores the error instead of throwing, so the
				// loop ends and the error handler receives LastInstrumentError.
				if (result.Length == 0)
				{
					Log.Error("Ci5x timeout while polling for measurement");
					_isMeasurementError = true;
					LastInstrumentError = new Exception(InstrumentErrors.INSTRUMENT_ERROR_CI5X_TIMEOUT);
					return false;
				}

				var rawResults = result.Split(' ');

				if (rawResults.Length != 2)
				{
					_isMeasurementError = true;
					Log.Error($"Received invalid response from measurement polling command. Cmd[{"meas done?"}] Response[{result}]");
					LastInstrumentError = new Exception(InstrumentErrors.INSTRUMENT_ERROR_CI5X_INVALID_RESPONSE);
					return false;
				}

			    switch (rawResults[1])
			    {
			        case StatusCodeErrors.SuccessStatusCode:
			            return true;
			        case StatusCodeErrors.BusyStatusCode:
			            _hasMeasurementStarted = true;
			            return false;
			        case StatusCodeErrors.PleaseWaitStatusCode:
			            return false;
			        // After Busy has been seen, an unknown status is an error: VerifyStatusCode
			        // always throws for a non-success code, so the return below is not reached and
			        // the exception leaves the loop.
			        default:
			            if (!_hasMeasurementStarted)
			            {
			                return false;
			            }
			            Log.Error($"There was a status code error for measurement {rawResults[1]}");
			            _isMeasurementError = true;
			            VerifyStatusCode("meas done?", rawResults[1]);
			            return false;
			    }
			}
		}

	    private bool WasMeasurementError()
	    {
	        return _isMeasurementError;
	    }

        private bool WasMeasurementCancelled()
	    {
	        return _isMeasurementCancelled;
	    }

	    /// <summary>
	    /// Clearing started as well means the next poll again ignores unknown statuses until a Busy
	    /// arrives.
	    /// </summary>
	    private void ResetPendingMeasurementFlags()
	    {
	        _isMeasurementError = false;
	        _isMeasurementCancelled = false;
            _hasMeasurementStarted = false;
	    }

        public void PerformMeasurementWithTextureVerify()
        {
            throw new ApplicationException("Measurement with Texture Verify is not supported for Ci5xDriver devices");
        }

        public event MeasurementSuccess MeasurementSuccess
        {
			add {
				_measurementSuccessDelegate += value;
			}
			remove {
				_measurementSuccessDelegate -= value;
			}
		}

        public event MeasurementError MeasurementError
        {
			add {
				_measurementErrorDelegate += value;
			}
			remove {
				_measurementErrorDelegate -= value;
			}
		}

        public event Action MeasurementCancelled {
			add {
				_measurementCancelledDelegate += value;
			}
			remove {
				_measurementCancelledDelegate -= value;
			}
		}
		#endregion

		#region Instrument Information
		public void ConnectForInstrumentInformation()
		{
			QuickConnect();
		}

		public void DisconnectInstrumentInformation()
		{
			lock (PollingLock)
			{
				_usb.ClosePort();
			}
		}

		/// <summary>
		/// These getters expect an open port; timeouts and status errors throw, while an unexpected
		/// item count is only logged and gives an empty string.
		/// </summary>
		public string GetSerialNumber()
		{
			var results = SendAndReceive(GetInstrumentSerialNumber, DefaultTimeout);
			
			if (results.Count != 1)
			{
				Log.Error("The get serial number command has returned an invalid number of results");
				return "";
			}

			return results[0];
		}

		/// <summary>
		/// Takes the third item of the four-item version reply; GetFirmwareVersion sends the same
		/// command and takes the fourth.
		/// </summary>
		public string GetBootVersion()
		{
			var verResults = SendAndReceive(GetVersionCmd, DefaultTimeout);
			
			if (verResults.Count != 4)
			{
				Log.Error("The get version command has returned an invalid number of results");
				return "";
			}

			return verResults[2];
		}

		public string GetFirmwareVersion()
		{
			var verResults = SendAndReceive(GetVersionCmd, DefaultTimeout);
			
			if (verResults.Count != 4)
			{
				Log.Error("The get version command has returned an invalid number of results");
				return "";
			}

			return verResults[3];
		}

		public string GetModelNumber()
		{
			var results = SendAndReceive(GetModel, DefaultTimeout);
			
			if (results.Count != 1)
			{
				Log.Error("The get model command has returned an invalid number of results");
				return "";
			}

			return results[0];
		}

		/// <summary>
		/// Accepts one or more items and returns the first, unlike the exact-count checks in the
		/// other getters.
		/// </summary>
		public string GetCalPlaqueSerialNumber()
		{
			var results = SendAndReceive(GetCalPlaqueSerialNumberCmd, DefaultTimeout);
			
			if (results.Count < 1)
			{
				Log.Error("The get calplaque serial number command has returned an invalid number of results");
				return "";
			}

			return results[0];
		}

		/// <summary>
		/// Opens its own connection and closes it in finally, so the port ends up closed even when
		/// connecting or reading fails.
		/// </summary>
		public double[] GetCalibrationPlaqueValues()
		{
			try
			{
				ConnectForInstrumentInformation();
				return GetCalibrationPlaqueValuesAlreadyConnected();
			}
			finally
			{
				DisconnectInstrumentInformation();
			}
		}

		/// <summary>
		/// Takes 31 of the 33 plaque values, indexes 1 through 31, so the first and last values are
		/// not used in the XYZ and Lab conversion.
		/// </summary>
		public XYZLAB GetCalibrationPlaqueXYZLAB()
		{
			var values = GetCalibrationPlaqueValues();

			var tristimulus = new double[31];
			Array.Copy(values, 1, tristimulus, 0, 31);
			var xyz = _colorLib.ReflToXYZ(tristimulus, CalibrationPlaqueIlluminantObserver);
			var lab = _colorLib.XYZtoCIELab(xyz, CalibrationPlaqueIlluminantObserver);

			return new XYZLAB(xyz, lab);
		}

		public string[] GetCalibrationWavelengths()
		{
			return _calibrationWavelengths;
		}

		public bool IsChangeSpotSizeSupported()
		{
			return false;
		}

		public void SetSmallSpotSize()
		{
			throw new ApplicationException("Spot size adjustment is not supported for Ci5xDriver devices");
		}

		public void SetLargeSpotSize()
		{
			throw new ApplicationException("Spot size adjustment is not supported for Ci5xDriver devices");
		}

		public ESpotSize GetCurrentSpotSize()
		{
			throw new ApplicationException("Spot size adjustment is not supported for Ci5xDriver devices");
		}

		public bool IsInstrumentInNormalPosition()
		{
			return true;
		}

		/// <summary>
		/// Accepted and ignored, as is DisableBackgroundLights.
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
	        return false;
	    }

	    /// <summary>
	    /// Holds the latest failure recorded by any command or poll; the flag resets leave it
	    /// unchanged, and only the constructor sets it to null.
	    /// </summary>
	    public Exception LastInstrumentError { get; private set; }

        #endregion

        #region ISupportedDriver Implementation

        public IEnumerable<InstrumentType> GetSupportedSpotDevices()
        {
            var result = new List<InstrumentType> { InstrumentType.Ci5x };
            return result;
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
	    /// Only one instrument type maps to a PID; any other throws before the port is opened,
	    /// which stops every connect path.
	    /// </summary>
	    private static string GetPid(InstrumentType device)
	    {
            switch (device)
	        {
                case InstrumentType.Ci5x:
	                return Ci5XPid;
	            default:
	                Log.Error($"Attempted to get the PID for a device [{device}] that is not supported by the Ci5XDriver");
	                throw new ApplicationException($"The Ci5xDriver does not support this device [{device}]");
	        }
	    }

        #endregion


        #region Private Methods
        /// <summary>
        /// Accepts the device only when the version reply has four items and the second,
        /// lowercased, starts with one of the two accepted prefixes. A wrong count returns false; a
        /// timeout or status error throws, and ConnectAndVerifyModel then closes the port.
        /// </summary>
        private bool VerifyVersion()
		{
			var results = SendAndReceive(GetVersionCmd, DefaultTimeout);
			if (results.Count != 4)
			{
				Log.Error("The Verify version command has returned an invalid number of results");
				return false;
			}

            string verResult = results[1].ToLower();

            return verResult.StartsWith("ci51") || verResult.StartsWith("ci52");
		}

		/// <summary>
		/// Builds the user key from Master, reads the device key, combines the two with
		/// CalculatePassword and sends the result in the unlock command. Any exception, including a
		/// failing unlock reply, is logged and reported as false, which CreateAutoConnection turns
		/// into a connection failure.
		/// </summary>
		private bool UnlockDevice()
		{
			try
			{
				var ciKey = new byte[5];
				var userKey = new byte[5];

				for (int c = 0; c < 5; c++)
				{
					// Hex pairs are stored in reverse: the first pair of Master goes to
					// userKey[4], the last to userKey[0].
					var mbyte = Master.Substring(c*2, 2);
					userKey[4-c] = byte.Parse(mbyte, NumberStyles.HexNumber);
				}

				// get the key for unlocking the front access
				var getKeyResult = SendAndReceive(AccessGetKey, DefaultTimeout);
				// Items beyond the fifth are ignored.
				if (getKeyResult.Count < 5)
				{
					Log.Error($"Invalid number of response items ({getKeyResult.Count}) from 'access get key' command");
					return false;
				}
				for (int c = 0; c < 5; c++)
				{
					// Device key items are parsed as decimal bytes, unlike Master's hex; a value
					// above 255 or a non-number throws and the unlock fails.
					ciKey[c] = byte.Parse(getKeyResult[c]);
				}

				uint resultKey = CalculatePassword(userKey, ciKey);

				// the set unlock command
				string setCmd = string.Format(AccessSetCmdUnlock, resultKey);
				SendAndReceive(setCmd, DefaultTimeout);

				return true;
			}
			catch (Exception ex)
			{
				Log.Error("Error while unlocking device", ex);
				return false;
			}
		}

		/// <summary>
		/// XORs the keys byte by byte, then multiplies four terms, with byte 2 counted twice in the
		/// second term. Example: XOR bytes 1, 2, 3, 4, 5 give (1+17)·(3+3+5)·(4+15)·(2+72) =
		/// 18·11·19·74 = 278388. Large bytes push the product past the uint range, and in the
		/// default unchecked context it wraps modulo 2^32.
		/// </summary>
		private static uint CalculatePassword(IList<byte> unlockKey, IList<byte> ciKey)
		{
			var xorResult = new byte[5];
			for (int i = 0; i < 5; i++)
			{
				xorResult[i] = (byte)(ciKey[i] ^ unlockKey[i]);
			}

			uint value = (((uint)xorResult[0] + 17) * ((uint)xorResult[2] + xorResult[2] + xorResult[4]) * ((uint)xorResult[3] + 15) * ((uint)xorResult[1] + 72));
			return value;
		}

        /// <summary>
        /// Sends the done query for the chosen type only to clear a finished state; the reply is
        /// ignored unless it is empty, which throws a stored timeout.
        /// </summary>
        private void ClearAnyPendingCalibration(ECalibrationType calibrationType)
        {
            string calibrationDoneCommand = GetCalibrationDoneCommand(calibrationType);
		    var result = _usb.SendCommand(calibrationDoneCommand, DefaultTimeout);

			if (result.Length == 0)
			{
				LogTimeoutError(calibrationDoneCommand);
				throw CreateandStoreException(InstrumentErrors.INSTRUMENT_ERROR_CI5X_TIMEOUT, TimeoutStatusCode);
			}
		}
	    
		private void ClearAnyPendingMeasurement()
		{
			//If any measurements are pending, they must be cleared before proceedings
			var result = _usb.SendCommand("meas done?", DefaultTimeout);

			if (result.Length == 0)
			{
				LogTimeoutError("meas done?");
				throw CreateandStoreException(InstrumentErrors.INSTRUMENT_ERROR_CI5X_TIMEOUT, TimeoutStatusCode);
			}
		}

		/// <summary>
		/// An empty reply throws a timeout, a reply with fewer than two tokens throws an
		/// invalid-response error, and a non-success status at index 1 throws through
		/// VerifyStatusCode; each error is stored in LastInstrumentError. Tokens from index 2
		/// onward are returned, so a six-token reply yields four items.
		/// </summary>
		private IList<string> SendAndReceive(string cmd, int timeout = DefaultTimeout)
		{
			var response = _usb.SendCommand(cmd, timeout);

			if (response.Length == 0)
			{
				LogTimeoutError(cmd);
				throw CreateandStoreException(InstrumentErrors.INSTRUMENT_ERROR_CI5X_TIMEOUT, TimeoutStatusCode);
			}

			var rawResults = response.Split(' ');

			if (rawResults.Length < 2)
			{
				Log.Error($"Received invalid response from command. Cmd[{cmd}] Response[{response}]");

				throw CreateandStoreException(InstrumentErrors.INSTRUMENT_ERROR_CI5X_INVALID_RESPONSE, response);
			}

			VerifyStatusCode(cmd, rawResults[1]);

			var returnValue = new List<string>();
			for (int i = 2; i < rawResults.Length; i++)
			{
				returnValue.Add(rawResults[i]);
			}

			return returnValue;
		}

		/// <summary>
		/// For any non-success code the message is looked up, logged, stored and thrown, so this
		/// returns normally only for success.
		/// </summary>
		private void VerifyStatusCode(string cmd, string statusCode)
		{
			if (statusCode.Equals(StatusCodeErrors.SuccessStatusCode))
			{
				return;
			}

            string msg = StatusCodeErrors.GetMessageForStatusCode(statusCode);
			LogStatusCodeError(cmd, msg, statusCode);
			throw CreateandStoreException(msg, statusCode);
		}

		/// <summary>
		/// The status code travels as the message of the inner exception; the stored exception is
		/// also returned for the caller to throw.
		/// </summary>
		private Exception CreateandStoreException(string msg, string statusCode)
		{
			LastInstrumentError = new Exception(msg, new Exception(statusCode));
			return LastInstrumentError;
		}

		private static void LogTimeoutError(string cmd)
		{
			Log.Error($"Ci5x timeout sending [{cmd}] command");
		}

		private static void LogStatusCodeError(string cmd, string errorDescription, string statusCode)
		{
            Log.Error($"Status Code Error:  Command [{cmd}]  StatusCode[{statusCode}]  Description[{errorDescription}]");
        }

		/// <summary>
		/// Shared by all three Connect methods: opens and verifies the port, sets the trigger mode,
		/// then clears any pending measurement. A trigger-mode failure becomes
		/// ConnectionFailedException, while a timeout while clearing throws the stored timeout
		/// error unchanged.
		/// </summary>
		private void QuickConnect()
		{
            ConnectAndVerifyModel(InstrumentType.Ci5x);
			
			try
			{
				UpdateTriggerMode();
			}
			catch (Exception err)
			{
				Log.Error($"Failed to set measurement trigger mode Message[{err.Message}]");
				throw new ConnectionFailedException("INSTRUMENT_ERROR_DRIVER_CREATE_CONNECTION_FAILURE");
			}
			
			ClearAnyPendingMeasurement();
		}

		private void UpdateTriggerMode()
		{
			SendAndReceive(SetMeasurementTriggerPressure);
		}

        /// <summary>
        /// Sets both cancel flags first so any running poll loop stops at its next check. If
        /// opening fails the USB error text is logged; if the version check returns false or
        /// throws, the port is closed before the exception propagates.
        /// </summary>
        private void ConnectAndVerifyModel(InstrumentType instrumentType)
        {
            CancelAnyCurrentPollingOperations();

            if (!_usb.OpenPort(GetPid(instrumentType)))
            {
                Log.Error("Failed to open port for " + instrumentType);
                Log.Error("Last Usb Error:  " + _usb.GetLastUsbString());
                throw new ConnectionFailedException("INSTRUMENT_ERROR_DRIVER_CREATE_CONNECTION_FAILURE");
            }

            try
            {
                if (!VerifyVersion())
                {
                    Log.Error("Version verification failed, terminating auto connect");
                    throw new ConnectionFailedException("INSTRUMENT_ERROR_DRIVER_CREATE_CONNECTION_FAILURE");
                }
            }
            catch
            {
                _usb.ClosePort();
                throw;
            }
        }

		private void CancelAnyCurrentPollingOperations()
		{
			_isMeasurementCancelled = true;
			_isCalibrationCancelled = true;
		}

		/// <summary>
		/// Expects an open port. A wrong count is only logged: fewer than 33 items leave the
		/// remaining entries at zero, and more than 33 run past the array's end and throw.
		/// </summary>
		private double[] GetCalibrationPlaqueValuesAlreadyConnected()
		{
			var results = SendAndReceive(GetCalPlaquesSpinValues, DefaultTimeout);

			if (results.Count != 33)
			{
				Log.Error($"The get calibration plaque values command has returned an invalid number of results.  Expecting 33 values, got {results.Count} values.");
			}

			var returnValue = new double[33];
			int index = 0;
			foreach (string result in results)
			{
                returnValue[index] = result.ToDoubleEnglish();
				index++;
			}

			return returnValue;
		}

		/// <summary>
		/// Sends the raw command, so the reply must be exactly two tokens. Problems go into the
		/// error flag and LastInstrumentError rather than exceptions, so the poll loop ends and the
		/// failure handler runs. An unknown status is escalated only after Busy has been seen;
		/// otherwise polling decides.
		/// </summary>
		private void StartCalibration(ECalibrationType calibrationType)
		{
			string calibrationStartCommand = GetCalibrationStartCommand(calibrationType);
			var result = _usb.SendCommand(calibrationStartCommand, DefaultTimeout);
			if (result.Length == 0)
			{
				// Resetting before setting the error flag leaves error as the only flag set.
				ResetPendingCalibrationFlags();
				Log.Error("Ci5x timeout while starting calibration");
				_isCalibrationError = true;
				LastInstrumentError = new Exception(InstrumentErrors.INSTRUMENT_ERROR_CI5X_TIMEOUT);
				return;
			}

			var rawResults = result.Split(' ');

			if (rawResults.Length != 2)
			{
				_isCalibrationError = true;
				Log.Error($"Received invalid response start calibration command. Cmd[{calibrationStartCommand}] Response[{result}]");
				LastInstrumentError = new Exception(InstrumentErrors.INSTRUMENT_ERROR_CI5X_INVALID_RESPONSE);
				return;
			}

		    switch (rawResults[1])
		    {
		        case StatusCodeErrors.SuccessStatusCode:
		        case StatusCodeErrors.PleaseWaitStatusCode:
		            break;
		        case StatusCodeErrors.BusyStatusCode:
		            _hasCalibrationStarted = true;
		            break;
		        default:
		            if (_hasCalibrationStarted)
		            {
		                Log.Error($"There was a status code error for calibration {rawResults[1]}");
		                _isCalibrationError = true;
		                VerifyStatusCode(calibrationStartCommand, rawResults[1]);
		            }
		            break;
		    }
		}

		/// <summary>
		/// Only White and Black have commands; any other type throws, and PollForCalibration passes
		/// that to the exception handler.
		/// </summary>
		private static string GetCalibrationDoneCommand(ECalibrationType calibrationType)
		{
			switch (calibrationType)
			{
				case ECalibrationType.White:
					return PollWhiteCalibration;
				case ECalibrationType.Black:
					return PollBlackCalibration;
				default:
					throw new ApplicationException($"Calibration type [{calibrationType}] not supported");
			}
		}

		private static string GetCalibrationStartCommand(ECalibrationType calibrationType)
		{
			switch (calibrationType)
			{
				case ECalibrationType.White:
					return StartWhiteCalibration;
				case ECalibrationType.Black:
					return StartBlackCalibration;
				default:
					throw new ApplicationException($"Calibration type [{calibrationType}] not supported");
			}
		}

		/// <summary>
		/// Shaped like IsMeasurementAvailable, but an unknown status after Busy is stored through
		/// CreateandStoreException without throwing. The loop therefore ends through the error
		/// flag, and the failure handler runs instead of the exception handler.
		/// </summary>
		private bool IsCalibrationCompleted(ECalibrationType calibrationType)
		{
			lock (PollingLock)
			{
				if (!_usb.IsOpen())
				{
					return false;
				}

				string calibrationDoneCommand = GetCalibrationDoneCommand(calibrationType);

				var result = _usb.SendCommand(calibrationDoneCommand, DefaultTimeout);
				if (result.Length == 0)
				{
					Log.Error("Ci5x timeout while polling for calibration");
					_isCalibrationError = true;
					LastInstrumentError = new Exception(InstrumentErrors.INSTRUMENT_ERROR_CI5X_TIMEOUT);
					return false;
				}

				var rawResults = result.Split(' ');

				if (rawResults.Length != 2)
				{
					_isCalibrationError = true;
					Log.Error($"Received invalid response from calibration polling command. Cmd[{calibrationDoneCommand}] Response[{result}]");
					LastInstrumentError = new Exception(InstrumentErrors.INSTRUMENT_ERROR_CI5X_INVALID_RESPONSE);
					return false;
				}

			    switch (rawResults[1])
			    {
			        case StatusCodeErrors.SuccessStatusCode:
			            return true;
			        case StatusCodeErrors.BusyStatusCode:
			            _hasCalibrationStarted = true;
			            return false;
			        case StatusCodeErrors.PleaseWaitStatusCode:
			            return false;
			        default:
			            if (!_hasCalibrationStarted)
			            {
			                return false;
			            }
			            Log.Error($"There was a status code error for calibration {rawResults[1]}");
			            _isCalibrationError = true;
			            string msg = StatusCodeErrors.GetMessageForStatusCode(rawResults[1]);
			            CreateandStoreException(msg, rawResults[1]);
			            return false;
			    }
			}
		}

        private bool WasCalibrationError()
	    {
	        return _isCalibrationError;
	    }

        private bool WasCalibrationCancelled()
	    {
	        return _isCalibrationCancelled;
	    }

	    private void ResetPendingCalibrationFlags()
	    {
	        _isCalibrationError = false;
	        _isCalibrationCancelled = false;
            _hasCalibrationStarted = false;
	    }

        #endregion

	}
}
