using System;
using System.Collections.Generic;
using InstrumentDrivers.Ci6x;
using InstrumentDrivers.Measurement;

namespace InstrumentDrivers
{
    /// <summary>
    /// This instrument driver is returned when there are no instrument installed.
    /// Most actions on this driver will throw an exception.
    /// </summary>
    public class NoInstrumentDriver : IWombatDriver, IWombatPortableDriver, ISupportedDriver
    {
        /// <summary>
        /// Internal constructor: instances come only from inside this assembly, and no connection
        /// error is ever recorded.
        /// </summary>
        internal NoInstrumentDriver()
        {
            LastInstrumentError = null;
        }

        #region Instrument driver information

        /// <summary>
        /// LastInstrumentError holds the last exception object from creating an instrument connection.
        /// </summary>
        public Exception LastInstrumentError { get; private set; }

        /// <summary>
        /// Get a list of supported devices
        /// </summary>
        /// <returns>List of supported instrument types</returns>
        public IEnumerable<InstrumentType> GetSupportedSpotDevices()
        {
            // Reports only None, so a caller listing devices sees a single 'no instrument' choice.
            return new List<InstrumentType>() { InstrumentType.None };
        }

        /// <summary>
        /// Get a list of supported portable devices
        /// </summary>
        /// <returns>List of supported portable instrument types</returns>
        public IEnumerable<InstrumentType> GetSupportedPortableDevices()
        {
            return new List<InstrumentType>() { InstrumentType.None };
        }

        #endregion
        #region Instrument Access

        /// <summary>
        /// This call returns the non portable spot driver.
        /// </summary>
        /// <returns></returns>
        public IWombatDriver GetSpotMeasurementDriver()
        {
            // The same object serves as both spot and portable driver, so both accessors return
            // this instance.
            return this;
        }

        /// <summary>
        /// This call returns the portable driver that can get measurements from a portable instrument.
        /// </summary>
        /// <returns></returns>
        public IWombatPortableDriver GetPortableDriver()
        {
            return this;
        }

        #endregion
        #region Connect to instrument

        /// <summary>
        /// Always false; callers can test this before attempting any connection call that would
        /// throw.
        /// </summary>
        public bool IsConnectionCreated()
        {
            return false;
        }

        /// <summary>
        /// Create a connection to the specified instrument.
        /// </summary>
        /// <param name="instrumentType"> The type of instrument that should be connected to.</param>
        public void CreateAutoConnection(InstrumentType instrumentType)
        {
            // Every connection attempt throws ApplicationException; the disconnect methods stay
            // empty so cleanup paths can call them without failing.
            throw new ApplicationException("Connection action is not valid for the 'none' device");
        }

        public void CreateLastKnownConnectionFor(InstrumentType instrumentType)
        {
            throw new ApplicationException("Connection action is not valid for the 'none' device");
        }

        /// <summary>
        /// Creates a connection to the portable instrument
        /// </summary>
        public void ConnectPortable()
        {
            throw new ApplicationException("Connection action is not valid for the 'none' device");
        }

        /// <summary>
        /// Disconnect from a portable instrument.
        /// </summary>
        public void DisconnectPortable()
        {
        }

        #endregion
        #region Portable Measurements

        /// <summary>
        /// Retrieve stored measurements from a portable instrument.
        /// The retrieve stored process empties any measurements on the portable instrument.
        /// </summary>
        /// <returns>List of measurements</returns>
        public IEnumerable<IMeasurement> RetrieveStoredMeasurements()
        {
            // Measurement retrieval throws rather than returning an empty list, so callers must
            // check for a connection first.
            throw new ApplicationException("Retrieve Stored Measurements action is not valid for the 'none' device");
        }

        public IMeasurement RetrieveStoredMeasurement(int sampleIndex)
        {
            throw new ApplicationException("Retrieve Stored Measurement action is not valid for the 'none' device");
        }

        public int MaximumSamplesToRetrieve
        {
            // Zero tells callers that nothing can be retrieved, without throwing.
            get { return 0; }
        }

        #endregion
        #region Stored samples

        /// <summary>
        /// Return the number of stored samples available for retrieval.
        /// </summary>
        /// <returns></returns>
        public int GetNumberOfStoredMeasurements()
        {
            // Throws even though MaximumSamplesToRetrieve returns 0, so count queries are not a
            // safe probe on this driver.
            throw new ApplicationException("Get Number of Stored Samples action is not valid for the 'none' device");
        }

        /// <summary>
        /// The maxValues default of 4000 is never used because the call always throws.
        /// </summary>
        public IEnumerable<IStoredSample> RetrievedStoredSamples(int maxValues=4000)
        {
            throw new ApplicationException("Retrieve Stored Samples action is not valid for the 'none' device");
        }

        public IEnumerable<IStoredSample> RetrievedStoredSamplesRanged(int startSampleIndex, int endSampleIndex)
        {
            throw new ApplicationException("Retrieve Stored Samples Ranged action is not valid for the 'none' device");
        }

        #endregion
        #region Instrument Connection State

        /// <summary>
        /// Returns 'true' if there is a valid connection to the instrument.
        /// </summary>
        /// <returns></returns>
        public bool IsConnected()
        {
            // Always false, so connection-state checks never lead callers into the throwing
            // measurement calls.
            return false;
        }

        /// <summary>
        /// Disconnect from the instrument
        /// </summary>
        public void DestroyConnection()
        {
        }

        #endregion
        #region Common Functionality

        /// <summary>
        /// Run diagnostic operation if supported.
        /// </summary>
        /// <returns>
        /// List of diagnostic results objects, in the same order as the internal and user-viewable
        /// representation of the result tests.
        /// </returns>
        public List<IDiagnosticResult> RunDiagnostics()
        {
            // Callers should test IsDiagnosticsSupported, which returns false, before calling
            // this.
            throw new ApplicationException("Measurement device action is not valid for the 'none' device");
        }

        /// <summary>
        /// Returns true if the instrument has a diagnostics capability.
        /// </summary>
        /// <returns></returns>
        public bool IsDiagnosticsSupported()
        {
            // Capability queries return false instead of throwing so that user interfaces can
            // disable features safely.
            return false;
        }

        #endregion
        #region Calibration Measurement

        /// <summary>
        /// Connects the instrument for calibration. This method must be called
        /// before performing a measurement with the instrument.
        /// </summary>
        public void ConnectForCalibration()
        {
            // Calibration actions throw, while DisconnectCalibration and CancelCurrentCalibration
            // stay empty so teardown always succeeds.
            throw new ApplicationException("Measurement device action is not valid for the 'none' device");
        }

        /// <summary>
        /// Disconnects the instrument, if connected. This method may be called at
        /// any point after a measurement is complete.
        /// </summary>
        public void DisconnectCalibration()
        {
        }

        /// <summary>
        /// Left empty because there is never a calibration in progress to cancel.
        /// </summary>
        public void CancelCurrentCalibration()
        {
        }

        /// <summary>
        /// Performs a calibration spot operation on the currently connected instrument using the current
        /// calibration. This operation also takes the current values displayed on the instrument and sets
        /// their values as the reference in Wombat.
        /// </summary>
        /// <param name="calibrationType">the type of calibration to be performed</param>
        public void PerformSpotCalibration(ECalibrationType calibrationType)
        {
            // Callers should check IsCalibrationSupported, which always returns false, before
            // calling this.
            throw new ApplicationException("Measurement device action is not valid for the 'none' device");
        }

        /// <summary>
        /// Poll for measurement completion from the calibration thread. Before and after each attempt
        /// to get the measurement result, the cancellation flag is checked.
        /// If data is acquired, then the complete event is triggered and passed the measured data.
        /// </summary>
        public void PollForCalibration(ECalibrationType calibrationType)
        {
            throw new ApplicationException("Measurement device action is not valid for the 'none' device");
        }

        /// <summary>
        /// False for every calibration type, so no calibration type is ever offered.
        /// </summary>
        public bool IsCalibrationSupported(ECalibrationType calibrationType)
        {
            return false;
        }

        /// <summary>
        /// Returns false, so startup flows skip calibration without touching the throwing members.
        /// </summary>
        public bool IsCalibrationRequired()
        {
            return false;
        }

        /// <summary>
        /// Use this method to verify if the instruments needs calibration with the assumption
        /// that the instrument is already connected.
        /// </summary>
        /// <returns></returns>
        public bool IsCalibrationRequiredAlreadyConnected()
        {
            // Unlike IsCalibrationRequired this throws, since it assumes a connection that cannot
            // exist.
            throw new ApplicationException("Measurement device action is not valid for the 'none' device");
        }

        /// <summary>
        /// What calibration ID is required to be selected to properly Calibrate.
        /// This ID can be String.Format -ed to create a user visible ID. See Wrong Activation screen for usage.
        /// </summary>
        /// <returns></returns>
        public EInstrumentActivationType GetCalibrationActivationType()
        {
            // There is no activation type to report, so this throws instead of returning a default
            // enum value.
            throw new ApplicationException("Measurement device action is not valid for the 'none' device");
        }

        /// <summary>
        /// Event keeping track of successful calibrationtransactions.
        /// NOTE:
        /// It is important that these Events are being observed by driver class, independent of their call states.
        /// </summary>
        public event CalibrationComplete CalibrateSuccess;

        /// <summary>
        /// Event keeping track of unsuccessful calibration transactions.
        /// </summary>
        public event CalibrationComplete CalibrateFail;

        /// <summary>
        /// Event keeping track of calibration exceptions occuring in calibration threa.
        /// NOTE: These exceptions could be related to calibration during calibration polling.
        /// </summary>
        public event CalibrationError CalibrateException;

        /// <summary>
        /// Returns 'true' if the 'PerformVerifyInstrumentCalibration' operation is supporte.
        /// </summary>
        /// <returns></returns>
        public bool IsVerifyInstrumentCalibrationSupported()
        {
            // False, so VerifyCalibration should never be reached through a capability check.
            return false;
        }

        /// <summary>
        /// Performs an instrument that the instrument has been calibrated and are ready to take readings.
        /// </summary>
        public void VerifyCalibration()
        {
            // Throws, and the VerifyComplete event is therefore never raised by this driver.
            throw new ApplicationException("Measurement device action is not valid for the 'none' device");
        }

        /// <summary>
        /// Event occurs upon Verification complete.
        /// </summary>
        public event VerifyComplete VerifyComplete;

        #endregion
        #region General Spot Measurement

        /// <summary>
        /// What calibration ID is required to be selected to properly measure.
        /// This ID can be String.Format -ed to create a user visible ID. See Wrong Activation screen for usage.
        /// </summary>
        /// <returns></returns>
        public EInstrumentActivationType GetMeasurementActivationType()
        {
            // Throws like the calibration variant; no activation type exists without an
            // instrument.
            throw new ApplicationException("Measurement device action is not valid for the 'none' device");
        }

        /// <summary>
        /// Connects the instrument for measurements. This method must be called
        /// before performing a measurement with the instrument.
        /// </summary>
        public void ConnectForMeasurement()
        {
            // Throws, so no measurement sequence can begin on this driver.
            throw new ApplicationException("Measurement device action is not valid for the 'none' device");
        }

        /// <summary>
        /// Disconnects the instrument, if connected. This method may be called at
        /// any point after a measurement is complete.
        /// </summary>
        public void DisconnectMeasurement()
        {
        }

        /// <summary>
        /// Cancel the current measurement operation.
        /// </summary>
        public void CancelCurrentMeasurement()
        {
        }

        /// <summary>
        /// Perfom a measurement on the currently connected instrument. This method should
        /// be called after ConnectForMeasurement. After reading the data from the instrument,
        /// the 'DataAcquired' event will be fired signaling that the data is ready to be
        /// processed in wombat.
        /// </summary>
        public void PerformMeasurement()
        {
            // Throws, and none of the measurement events are ever raised by this class.
            throw new ApplicationException("Measurement device action is not valid for the 'none' device");
        }

        /// <summary>
        /// Poll for completion of the measurement thread that was started by calling 'PerformMeasurement'
        /// </summary>
        public void PollForMeasurement()
        {
            // Throws; there is no measurement thread to poll.
            throw new ApplicationException("Measurement device action is not valid for the 'none' device");
        }

        /// <summary>
        /// Perfom a measurement on the currently connected instrument using the specified texture verification
        /// texture ID.  This method should be called after ConnectForMeasurement. After reading the data from the instrument,
        /// the 'DataAcquired' event will be fired signaling that the data is ready to be processed in wombat.
        /// </summary>
        public void PerformMeasurementWithTextureVerify()
        {
            // Callers should test IsPerformMeasurementWithTextureVerifySupported, which returns
            // false, before calling this.
            throw new ApplicationException("Measurement device action is not valid for the 'none' device");
        }

        /// <summary>
        /// Event keeping track of successful measurement transactions.
        /// </summary>
        public event MeasurementSuccess MeasurementSuccess;

        /// <summary>
        /// Event keeping track of unsuccessful measurement transactions.
        /// </summary>
        public event MeasurementError MeasurementError;

        /// <summary>
        /// Event that is called when the measurement is cancelled while in polling state.
        /// Will not trigger either success or failed event.
        /// </summary>
        public event Action MeasurementCancelled;

        #endregion
        #region Instrument Information

        /// <summary>
        /// This sets up a connection to the driver for instrument data retrieval.
        /// Using this you can't call any measurement method.
        /// </summary>
        public void ConnectForInstrumentInformation()
        {
        }

        /// <summary>
        /// This method disconnects the connection to the driver for instrument data retrieval.
        /// </summary>
        public void DisconnectInstrumentInformation()
        {
        }

        /// <summary>
        /// Returns a string representation of the instrument serial number
        /// </summary>
        /// <returns></returns>
        public string GetSerialNumber()
        {
            // Instrument information returns empty strings instead of throwing, so information
            // screens can render without an instrument.
            return "";
        }

        /// <summary>
        /// Returns a string representation of the firmware version number
        /// </summary>
        /// <returns></returns>
        public string GetFirmwareVersion()
        {
            // Empty string, matching the other information getters.
            return "";
        }

        /// <summary>
        /// Returns a string representation of the model number
        /// </summary>
        /// <returns></returns>
        public string GetModelNumber()
        {
            // Empty string, matching the other information getters.
            return "";
        }

        /// <summary>
        /// Gets the calibration plaque values from the instrument. The calibration plaque values are
        /// the values expected for a reference measurement of the calibration plaque.
        /// The values are in the same wavelength range and sampling interval as returned from measurements.
        /// Note that the same type of value is expected with respect to D50 (i.e. multiplied by the D50 source distribution).
        /// </summary>
        /// <returns>array of values</returns>
        public double[] GetCalibrationPlaqueValues()
        {
            // Throws rather than returning an empty array; there is no plaque data without an
            // instrument.
            throw new ApplicationException("Measurement device action is not valid for the 'none' device");
        }

        /// <summary>
        /// Gets the calibration plaque values in XYZLAB.
        /// </summary>
        /// <returns>Colorspace XYZLAB object</returns>
        public ColorLibWrapper.ColorSpace.XYZLAB GetCalibrationPlaqueXYZLAB()
        {
            // Throws; no plaque colour values are available.
            throw new ApplicationException("Measurement device action is not valid for the 'none' device");
        }

        /// <summary>
        /// Gets the calibration plaque wavelengths for measurement confirmation.
        /// This is used to confirm the acquired calibration plaque wavelengths match
        /// the expected wavelengths in the configuration file.
        /// </summary>
        /// <returns>array of wavelength values as strings</returns>
        public string[] GetCalibrationWavelengths()
        {
            // Throws; there are no wavelengths to confirm against the configuration file.
            throw new ApplicationException("Measurement device action is not valid for the 'none' device");
        }

        /// <summary>
        /// Returns True if the instrument has the capability to change the spot size of the device
        /// </summary>
        public bool IsChangeSpotSizeSupported()
        {
            // False, so the spot size setters below should never be called.
            return false;
        }

        /// <summary>
        /// Sets the spot size to a small spot
        /// </summary>
        public void SetSmallSpotSize()
        {
            // Throws, as do the other spot size operations.
            throw new ApplicationException("Measurement device action is not valid for the 'none' device");
        }

        /// <summary>
        /// Sets the spot size to a large spot
        /// </summary>
        public void SetLargeSpotSize()
        {
            // Throws, as do the other spot size operations.
            throw new ApplicationException("Measurement device action is not valid for the 'none' device");
        }

        /// <summary>
        /// Gets the current spot size on the instrument
        /// </summary>
        public ESpotSize GetCurrentSpotSize()
        {
            // Throws rather than returning a default enum value.
            throw new ApplicationException("Measurement device action is not valid for the 'none' device");
        }

        /// <summary>
        /// Returns True if the instrument is in its normal position
        /// </summary>
        /// <returns></returns>
        public bool IsInstrumentInNormalPosition()
        {
            // Always normal position for no instrument.
            return true;
        }

        /// <summary>
        /// Empty so light toggling can run unconditionally.
        /// </summary>
        public void EnableBackgroundLights()
        {
        }

        /// <summary>
        /// Empty, mirroring EnableBackgroundLights.
        /// </summary>
        public void DisableBackgroundLights()
        {
        }

        #endregion
        #region Optional Verbose functionality

        /// <summary>
        /// This method will determine whether this instrument has the capability to perform texturing verification
        /// during the spot measurement process
        /// </summary>
        /// <returns>True if instrument can verify a texture, false otherwise</returns>
        public bool IsPerformMeasurementWithTextureVerifySupported()
        {
            // False, so the texture-verify measurement path is never chosen.
            return false;
        }

        /// <summary>
        /// This method will determine whether this instrument supplies Gloss data during a read so
        /// that applications can request that data actually be returned during the read or
        /// simply ignored
        /// </summary>
        /// <returns>
        /// True if Gloss is returned along with the spectral reading. If false, the device does not
        /// support Gloss or the device does not support reading Gloss and spectral data during a
        /// single operation
        /// </returns>
        public bool IsGlossSuppliedWithMeasurement()
        {
            // False, so callers never ask for gloss data with this driver.
            return false;
        }

        #endregion
    }
}
