using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using ColorLibWrapper;
using ColorLibWrapper.ColorSpace;
using InstrumentDrivers.Ci6x;
using InstrumentDrivers.Measurement;

namespace InstrumentDrivers.Virtual
{
    /// <summary>
    /// Acts as its own supported-driver catalogue, spot driver and portable driver, so all three
    /// roles share one set of connection flags.
    /// </summary>
    public class VirtualDriver : IWombatDriver, IWombatPortableDriver, ISupportedDriver
    {
        #region Private Variables

        /// <summary>
        /// Set only by CreateConnection and cleared by DestroyConnection; it is independent of
        /// _isConnected.
        /// </summary>
        private bool _isConnectionCreated;
        /// <summary>
        /// One flag serves calibration, measurement, instrument-information and portable sessions,
        /// so disconnecting any of them clears it for all.
        /// </summary>
        private bool _isConnected;
        private readonly IColorLib _colorLib;
        private readonly ISpectralReader _spectralReader;
        private readonly IVirtualInstrumentUtility _instrumentUtility;

        #endregion

        public VirtualDriver() : this(new ColorLib(), new SpectralReader(), new VirtualInstrumentUtility())
        {
        }

        public VirtualDriver(IColorLib colorLib, ISpectralReader spectralReader, IVirtualInstrumentUtility instrumentUtility)
        {
            _colorLib = colorLib;
            _spectralReader = spectralReader;
            _instrumentUtility = instrumentUtility;
        }

        /// <summary>
        /// Always null because nothing here records an instrument error; failures surface as thrown
        /// exceptions instead.
        /// </summary>
        public Exception LastInstrumentError
        {
            get
            {
                return null;
            }
        }

        #region ISupportedDriver implementation

        public IEnumerable<InstrumentType> GetSupportedSpotDevices()
        {
            return new List<InstrumentType>{InstrumentType.Virtual};
        }

        public IEnumerable<InstrumentType> GetSupportedPortableDevices()
        {
            return new List<InstrumentType>{InstrumentType.Virtual};
        }

        #endregion

        public IWombatDriver GetSpotMeasurementDriver()
        {
            return this;
        }

        public IWombatPortableDriver GetPortableDriver()
        {
            return this;
        }

        #region Connections and Disconnections

        /// <summary>
        /// This method returns whether or not the driver connection has been discovered
        /// or created.  Some drivers need to have a slow driver discovery process.  If
        /// the driver has no such discovery process, the driver should create a 
        /// connection object here or within the constructor if not created already.
        /// </summary>
        public bool IsConnectionCreated()
        {
            return _isConnectionCreated;
        }

        /// <summary>
        /// This method associates a connection for this particular instrument type to the 
        /// driver manager's current instance.
        /// 
        /// For instance, in the case of a USB instrument, this could search the USB bus for
        /// the currently passed instrument type connection and upon success save that connection
        /// instance as the driver's current instance.  Upon failure, an exception is thrown
        /// but the driver's current instance is not modified.
        /// 
        /// For simpler instruments with single or no connection options, e.g. a virtual instrument
        /// or a file-based, exporting driver, this method should simply save the connection instance.
        /// 
        /// The virtual instrument driver does nothing but throw an exception if the type does not
        /// match what it expects.
        /// </summary>
        /// <param name="instrumentType">The spot instrument connection that is to be made current.</param>
        public void CreateAutoConnection(InstrumentType instrumentType)
        {
            CreateConnection(instrumentType);
        }

        /// <summary>
        /// Does the same thing as the CreateAutoConnection, but implies that the 
        /// connection should be kept alive as the default measurement connection.
        /// </summary>
        /// <param name="instrumentType">The last known current connection as remembered by <see cref="InstrumentDriverManager"/></param>
        public void CreateLastKnownConnectionFor(InstrumentType instrumentType)
        {
            CreateConnection(instrumentType);
        }

        public void DisconnectPortable()
        {
            Disconnect();
        }

        public int GetNumberOfStoredMeasurements()
        {
            // Reads every portable reading just to count them, so the count costs as much as a
            // full retrieval.
            return GetPortableSpectralCurvesFromVirtualDirectory().Count();
        }

        /// <summary>
        /// This method reads all stored portable spectral readings, calculating the XYZ, Lab
        /// and RGB values for each of them.  A list of IMeasurements will then be returned to the caller. 
        /// </summary>
        /// <returns>A list of measurements.</returns>
        public IEnumerable<IMeasurement> RetrieveStoredMeasurements()
        {
            var measurements = new List<IMeasurement>();

            IEnumerable<IList<ISpectralCurve>> spectralCurvesCollection = GetPortableSpectralCurvesFromVirtualDirectory();

            foreach (var spectralCurves in spectralCurvesCollection)
            {
                // Only the first curve of each reading feeds XYZ, Lab and RGB; an empty reading
                // list throws here.
                var xyz = CalculateXyz(GetRepresentativeSpectralCurve(spectralCurves));

                // Every stored measurement is stamped with the retrieval time, not a time stored
                // with the reading.
                var measurement = new InstrumentMeasurement(spectralCurves, DateTime.Now, null, 0.0f,
                    CalculateLab(GetRepresentativeSpectralCurve(spectralCurves)),
                    xyz, "Virtual", GetSerialNumber(), "0000", "BootVersion", GetFirmwareVersion(), EIllumObs.D50,
                    CalculateRGB(xyz));

                measurements.Add(measurement);
            }

            return measurements;
        }

        public IMeasurement RetrieveStoredMeasurement(int sampleIndex)
        {
            // sampleIndex is one-based: 1 returns the first measurement, and 0 or a value past the
            // count throws.
            return RetrieveStoredMeasurements().ElementAt(sampleIndex - 1);
        }

        public int MaximumSamplesToRetrieve { get { return 50; } }

        public IEnumerable<IStoredSample> RetrievedStoredSamples(int maxNumberValues = 4000)
        {
            var result = new List<IStoredSample>();

            IEnumerable<IList<ISpectralCurve>> spectralCurveCollection = GetPortableSpectralCurvesFromVirtualDirectory();

            // A one-element array keeps a mutable counter next to the query; the lazy Select chain
            // only runs as the loop pulls items.
            var index = new [] { 1 };
            foreach (var storedSample in spectralCurveCollection.Select(spectralCurve => CalculateXyz(GetRepresentativeSpectralCurve(spectralCurve))).Select(xyz => new StoredSample
            {
                Color = CalculateRGB(xyz), DateOfMeasurement = DateTime.Now, SampleIndex = index[0]
            }))
            {
                result.Add(storedSample);
                // The counter starts at 1 and the loop stops once it reaches maxNumberValues, so
                // at most maxNumberValues - 1 samples return; the default 4000 yields 3999.
                index[0]++;

                if (index[0] >= maxNumberValues)
                    break;
            }

            return result;
        }

        /// <summary>
        /// Returns the stored samples whose index lies between the start and end sample index, inclusive.
        /// </summary>
        public IEnumerable<IStoredSample> RetrievedStoredSamplesRanged(int startSampleIndex, int endSampleIndex)
        {
            var result = new List<IStoredSample>();

            IEnumerable<IList<ISpectralCurve>> spectralCurveCollection = GetPortableSpectralCurvesFromVirtualDirectory();

            // Unlike RetrievedStoredSamples, indices here are zero-based, so start 0 and end 2
            // return the first three samples.
            var index = 0;
            foreach (var spectralCurve in spectralCurveCollection)
            {
                if (index < startSampleIndex)
                {
                    index++;
                    continue;
                }

                // The stop test runs before conversion, so an end below the start returns an empty
                // list.
                if (index > endSampleIndex)
                    break;

                var xyz = CalculateXyz(GetRepresentativeSpectralCurve(spectralCurve));

                result.Add(new StoredSample
                {
                    Color = CalculateRGB(xyz),
                    DateOfMeasurement = DateTime.Now,
                    SampleIndex = index
                });

                index++;
            }

            return result;
        }

        #endregion

        #region Connection setup...

        /// <summary>
        /// Either spot or portable data is enough to create a connection; each Connect variant
        /// later checks only its own file.
        /// </summary>
        private void CreateConnection(InstrumentType instrumentType)
        {
            if (instrumentType == InstrumentType.Virtual)
            {
                if (!_instrumentUtility.IsVirtualInstrumentAvailable() && !_instrumentUtility.IsVirtualPortableInstrumentAvailable())
                {
                    throw new ApplicationException(String.Format(
                        "There is no available measurement data for the virtual instrument.  The file [{0}] or Portable file [{1}] must be present to make a virtual instrument connection.",
                        _instrumentUtility.VirtualMeasurementsFile,
                        _instrumentUtility.VirtualPortableMeasurementsFile));
                }
                _isConnectionCreated = true;
                return;
            }
            // Any type other than Virtual is rejected, even though the Virtual check passed
            // nothing else.
            throw new ApplicationException("This InstrumentType is not supported:  " + instrumentType);
        }
        
        private void VerifyVirtualFilesExist()
        {
            if (!_instrumentUtility.IsVirtualInstrumentAvailable())
            {
                throw new ApplicationException(string.Format(
                    "There is no available measurement data for the virtual instrument.  The file [{0}] must be present to make a virtual instrument connection.", 
                    _instrumentUtility.VirtualMeasurementsFile));
            }
        }

        private void VerifyVirtualPortableFilesExist()
        {
            if (!_instrumentUtility.IsVirtualPortableInstrumentAvailable())
            {
                throw new ApplicationException(String.Format(
                    "There is no available portable measurement data for the virtual instrument.  The file [{0}] must be present to make a virtual instrument connection.",
                    _instrumentUtility.VirtualPortableMeasurementsFile));
            }
        }

        #endregion

        /// <summary>
        /// This methods returns whether or not we have recently connected to a measurement device.
        /// </summary>
        public bool IsConnected()
        { 
            return _isConnected;
        }

        /// <summary>
        /// This method marks the driver's connection as no longer created.
        /// </summary>
        public void DestroyConnection()
        {
            _isConnectionCreated = false;
        }

        #region Diagnostics...

        /// <summary>
        /// This implementation of the method returns a completely empty list as there
        /// are no diagnostics for the virtual device.
        /// </summary>
        /// <returns>An empty list.</returns>
        public List<IDiagnosticResult> RunDiagnostics()
        {
            return new List<IDiagnosticResult>();
        }

        /// <summary>
        /// The virtual driver cannot perform diagnostics.
        /// </summary>
        /// <returns>Returns false everytime.</returns>
        public bool IsDiagnosticsSupported()
        {
            return false;
        }

        #endregion

        #region Calibration... 

        /// <summary>
        /// This methood verifies that the measurement files exist.
        /// </summary>
        public void ConnectForCalibration()
        {
            Connect();
        }

        private void Connect()
        {
            // Spot-style connections require the spot measurements file only; the portable file is
            // not consulted.
            VerifyVirtualFilesExist();
            _isConnected = true;
        }

        private void Disconnect()
        {
            _isConnected = false;
        }

        public void ConnectPortable()
        {
            VerifyVirtualPortableFilesExist();
            _isConnected = true;
        }

        public void DisconnectCalibration()
        {
            Disconnect();
        }

        /// <summary>
        /// The user has decided mid-calibration to no longer calibrate the instrument.
        /// </summary>
        public void CancelCurrentCalibration()
        {
        }

        /// <summary>
        /// This method performs the calibration.  The virtual driver assumes the calibration
        /// is always successful and immediately raises the CalibrateSuccess event.
        /// </summary>
        public void PerformSpotCalibration(ECalibrationType calibrationType)
        {
            // Raised synchronously inside this call; with no subscribers the event is null and
            // this line throws.
            CalibrateSuccess(calibrationType);
        }

        public void PollForCalibration(ECalibrationType calibrationType)
        {
        }

        public bool IsCalibrationSupported(ECalibrationType calibrationType)
        {
            // Only white calibration is reported, although PerformSpotCalibration accepts and
            // succeeds for any type.
            switch (calibrationType)
            {
                case ECalibrationType.White: return true;
                default: return false;
            }
        }

        public bool IsCalibrationRequired()
        {
            return false;
        }

        public bool IsCalibrationRequiredAlreadyConnected()
        {
            return false;
        }

        public EInstrumentActivationType GetCalibrationActivationType()
        {
            return EInstrumentActivationType.Direct;
        }

        public event CalibrationComplete CalibrateSuccess;

        public event CalibrationComplete CalibrateFail;

        public event CalibrationError CalibrateException;

        /// <summary>
        /// This method returns whether or not the verification of the instrument calibration
        /// is supported by the computer/instrument/driver combination.
        /// </summary>
        /// <returns>Whether or not the verification of the instrument calibration is supported.</returns>
        public bool IsVerifyInstrumentCalibrationSupported() { return false; }

        /// <summary>
        /// This methods verifies the calibration of the instrument.
        /// </summary>
        public void VerifyCalibration() { throw new ApplicationException("Verify Calibration is not supported for Virtual devices"); }

        public event VerifyComplete VerifyComplete;

        #endregion

        #region Measurement related methods...

        public EInstrumentActivationType GetMeasurementActivationType()
        {
            return EInstrumentActivationType.Direct;
        }

        public void ConnectForMeasurement()
        {
            Connect();
        }

        public void DisconnectMeasurement()
        {
            Disconnect();
        }

        public void CancelCurrentMeasurement()
        {
        }

        /// <summary>
        /// This method performs the actual measuring and derives the XYZ values from the next
        /// spectral curve read from the virtual measurement data.
        /// </summary>
        public void PerformMeasurement()
        {
            // Each call advances the reader by one curve, so successive measurements step through
            // the stored data.
            var spectralCurves = GetSpectralCurvesFromVirtualDirectory();
            var xyz = CalculateXyz(GetRepresentativeSpectralCurve(spectralCurves));

            // Raised synchronously; with no subscriber the null event throws here.
            MeasurementSuccess(new InstrumentMeasurement(spectralCurves,
                DateTime.Now, null, 0.0f,
                CalculateLab(GetRepresentativeSpectralCurve(spectralCurves)),
                xyz, "Virtual",
                GetSerialNumber(), "0000", "BootVersion",
                GetFirmwareVersion(), EIllumObs.D50, CalculateRGB(xyz)));
        }

        public void PollForMeasurement()
        {
        }

        /// <summary>
        /// This method returns the first spectral curve of the passed spectral curves.
        /// </summary>
        /// <returns>The representative spectral curve.</returns>
        private static ISpectralCurve GetRepresentativeSpectralCurve(IList<ISpectralCurve> spectralCurves)
        {
            // Throws when the list is empty; callers always use the first curve as the colour
            // source.
            return spectralCurves[0];
        }

        /// <summary>
        /// This method takes an XYZ and returns an RGB.
        /// </summary>
        /// <param name="xyz">The xyz from which the rgb should be calculated.</param>
        /// <returns>The calculated rgb.</returns>
        private Color CalculateRGB(XYZ xyz)
        {
            return _colorLib.XYZtoRGB(xyz);
        }

        /// <summary>
        /// This method takes a spectalCurve and returns an xyz.
        /// </summary>
        /// <param name="spectralCurve">The spectralCurve from which the xyz should be calculated.</param>
        /// <returns>The calculated xyz.</returns>
        private XYZ CalculateXyz(ISpectralCurve spectralCurve)
        {
            // XYZ and Lab are both computed under D50, matching the illuminant recorded on each
            // measurement.
            return _colorLib.ReflToXYZ(spectralCurve.Reflectance, EIllumObs.D50);
        }

        /// <summary>
        /// This method takes a spectalCurve and returns an lab.
        /// </summary>
        /// <param name="spectralCurve">The spectralCurve from which the lab should be calculated.</param>
        /// <returns>The calculated lab.</returns>
        private Lab CalculateLab(ISpectralCurve spectralCurve)
        {
            return _colorLib.ReflToCIELab(spectralCurve.Reflectance, EIllumObs.D50);
        }

        private IList<ISpectralCurve> GetSpectralCurvesFromVirtualDirectory()
        {
            return new List<ISpectralCurve>{_spectralReader.GetNextSpectralCurve()};
        }

        private IEnumerable<IList<ISpectralCurve>> GetPortableSpectralCurvesFromVirtualDirectory()
        {
            return _spectralReader.GetAllPortableInstrumentSpectralReadings();
        }

        public void PerformMeasurementWithTextureVerify()
        {
            throw new ApplicationException("This aint supported");
        }

        /// <summary>
        /// This event is fired by the driver when we have successfully obtained a reading
        /// from the diver.  We will pass back our compensated Spectrum and XYZ to the
        /// callers of this event.
        /// </summary>
        public event MeasurementSuccess MeasurementSuccess;

        /// <summary>
        /// This event is fired when we have had an error gathering a spectrum from the device.
        /// </summary>
        public event MeasurementError MeasurementError;

        /// <summary>
        /// This event is fired when the user has cancelled the measurement.
        /// </summary>
        public event Action MeasurementCancelled;
        
        #endregion

        #region Instrument data related methods...

        /// <summary>
        /// This method connects to the device so that the device data can be read.
        /// </summary>
        public void ConnectForInstrumentInformation()
        {
            Connect();
        }

        public void DisconnectInstrumentInformation()
        {
            Disconnect();
        }

        public string GetSerialNumber()
        {
            return "1234";
        }

        public string GetFirmwareVersion()
        {
            return "v051112";
        }

        public string GetModelNumber()
        {
            return "Virtual";
        }

        public double[] GetCalibrationPlaqueValues()
        {
            // Thirty-one values, one per wavelength in GetCalibrationWavelengths; keep both lists
            // the same length.
            return new double[] {95.0, 95.0, 95.0, 95.0, 95.0, 95.0, 95.0, 95.0, 95.0, 95.0, 95.0, 95.0, 95.0, 95.0, 95.0, 95.0, 95.0, 95.0, 95.0, 95.0, 95.0, 95.0, 95.0, 95.0, 95.0, 95.0, 95.0, 95.0, 95.0, 95.0, 95.0};
        }

        public XYZLAB GetCalibrationPlaqueXYZLAB()
        {
            return new XYZLAB(81.9, 86.94, 92.15, 94.71, -1.02, 0.78);
        }

        public string[] GetCalibrationWavelengths()
        {
            // 400 to 700 nm in 10 nm steps, giving 31 entries.
            return new []{"400","410","420","430","440","450","460","470","480","490","500","510","520","530","540","550","560","570","580","590","600","610","620","630","640","650","660","670","680","690","700"};
        }

        public bool IsChangeSpotSizeSupported()
        {
            return false;
        }

        public void SetSmallSpotSize()
        {
        }

        public void SetLargeSpotSize()
        {
        }

        public ESpotSize GetCurrentSpotSize()
        {
            return ESpotSize.Large; 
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

        #endregion
    }
}
