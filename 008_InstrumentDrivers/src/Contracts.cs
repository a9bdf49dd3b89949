// The enums, delegates and interfaces that the drivers and InstrumentDriverManager are written
// against; each shape is taken from its implementers and callers.
using System;
using System.Collections.Generic;
using System.Drawing;
using ColorLibWrapper.ColorSpace;
using InstrumentDrivers.InstrumentDriverService;
using InstrumentDrivers.Measurement;

namespace InstrumentDrivers
{
    /// <summary>
    /// The instrument models. The names are the web service's device strings (Enum.TryParse)
    /// and, lower-cased, the names GetInstrumentType accepts.
    /// </summary>
    public enum InstrumentType
    {
        None,
        CA22,
        CF57,
        CFS57,
        RM400,
        RM425,
        RM61,
        Ci4x00,
        Ci5x,
        Ci6x,
        MR552,
        VS205,
        EyeOne,
        Virtual
    }

    /// <summary>
    /// The names are compared with the calibration steps an instrument library reports.
    /// </summary>
    public enum ECalibrationType
    {
        White,
        Black,
        Gray
    }

    /// <summary>
    /// How a calibration or measurement is started: by the software, by the user at the
    /// instrument, by either, by both, or from the instrument's own display.
    /// </summary>
    public enum EInstrumentActivationType
    {
        Direct,
        User,
        UserAndDirect,
        UserOrDirect,
        InstrumentDisplay
    }

    public enum ESpotSize
    {
        Small,
        Large
    }

    public enum EVerifyCalResult
    {
        Pass,
        DirtyCalPlaque,
        MissingCalPlaque
    }

    public enum EInstrumentSupportedGeometry
    {
        All,
        Zero45,
        AllSphere,
        AlraLioSphere
    }

    /// <summary>
    /// The values an instrument library's GetCalProgress returns.
    /// </summary>
    public enum CalibrateProgressionResult
    {
        Complete = 0,
        Calibrating = 1
    }

    public delegate void CalibrationComplete(ECalibrationType calibrationType);

    public delegate void CalibrationError(ECalibrationType calibrationType, Exception exception);

    public delegate void VerifyComplete(EVerifyCalResult result);

    public delegate void MeasurementSuccess(IMeasurement measurement);

    public delegate void MeasurementError(Exception exception);

    public delegate ISupportedDriver CreateWebServiceDriverDelegate(ICalibrationWaitTimer calibrationWaitTimer);

    public delegate ISupportedDriver CreateMR552DriverDelegate(IInstrumentDriverSettings settings);

    public delegate ISupportedDriver CreateCi5XDriverDelegate();

    public delegate ISupportedDriver CreateEyeOneDriverDelegate();

    public delegate ISupportedDriver CreateVS205DriverDelegate();

    public delegate ISupportedDriver CreateNoInstrumentDriverDelegate();

    public delegate ISupportedDriver CreateVirtualDriverDelegate();

    public delegate ISupportedDriver CreateCi4X00DriverDelegate();

    public delegate ISupportedDriver CreateCi6XDriverDelegate();

    /// <summary>
    /// A driver as the manager holds it: the types it offers and its spot and portable faces.
    /// </summary>
    public interface ISupportedDriver
    {
        IEnumerable<InstrumentType> GetSupportedSpotDevices();
        IEnumerable<InstrumentType> GetSupportedPortableDevices();
        IWombatDriver GetSpotMeasurementDriver();
        IWombatPortableDriver GetPortableDriver();
    }

    public interface IWombatDriver
    {
        Exception LastInstrumentError { get; }

        bool IsConnectionCreated();
        void CreateAutoConnection(InstrumentType instrumentType);
        void CreateLastKnownConnectionFor(InstrumentType instrumentType);
        bool IsConnected();
        void DestroyConnection();

        List<IDiagnosticResult> RunDiagnostics();
        bool IsDiagnosticsSupported();

        void ConnectForCalibration();
        void DisconnectCalibration();
        void CancelCurrentCalibration();
        void PerformSpotCalibration(ECalibrationType calibrationType);
        void PollForCalibration(ECalibrationType calibrationType);
        bool IsCalibrationSupported(ECalibrationType calibrationType);
        bool IsCalibrationRequired();
        bool IsCalibrationRequiredAlreadyConnected();
        EInstrumentActivationType GetCalibrationActivationType();
        event CalibrationComplete CalibrateSuccess;
        event CalibrationComplete CalibrateFail;
        event CalibrationError CalibrateException;

        bool IsVerifyInstrumentCalibrationSupported();
        void VerifyCalibration();
        event VerifyComplete VerifyComplete;

        EInstrumentActivationType GetMeasurementActivationType();
        void ConnectForMeasurement();
        void DisconnectMeasurement();
        void CancelCurrentMeasurement();
        void PerformMeasurement();
        void PollForMeasurement();
        void PerformMeasurementWithTextureVerify();
        event MeasurementSuccess MeasurementSuccess;
        event MeasurementError MeasurementError;
        event Action MeasurementCancelled;

        void ConnectForInstrumentInformation();
        void DisconnectInstrumentInformation();
        string GetSerialNumber();
        string GetFirmwareVersion();
        string GetModelNumber();
        double[] GetCalibrationPlaqueValues();
        XYZLAB GetCalibrationPlaqueXYZLAB();
        string[] GetCalibrationWavelengths();

        bool IsChangeSpotSizeSupported();
        void SetSmallSpotSize();
        void SetLargeSpotSize();
        ESpotSize GetCurrentSpotSize();
        bool IsInstrumentInNormalPosition();
        void EnableBackgroundLights();
        void DisableBackgroundLights();
        bool IsPerformMeasurementWithTextureVerifySupported();
        bool IsGlossSuppliedWithMeasurement();
    }

    public interface IWombatPortableDriver
    {
        bool IsConnectionCreated();
        void CreateAutoConnection(InstrumentType instrumentType);
        void CreateLastKnownConnectionFor(InstrumentType instrumentType);
        void ConnectPortable();
        void DisconnectPortable();
        bool IsConnected();
        void DestroyConnection();

        IEnumerable<IMeasurement> RetrieveStoredMeasurements();
        IMeasurement RetrieveStoredMeasurement(int sampleIndex);
        int MaximumSamplesToRetrieve { get; }
        int GetNumberOfStoredMeasurements();
        IEnumerable<IStoredSample> RetrievedStoredSamples(int maxValues = 4000);
        IEnumerable<IStoredSample> RetrievedStoredSamplesRanged(int startSampleIndex, int endSampleIndex);

        string GetSerialNumber();
        string GetFirmwareVersion();
        string GetModelNumber();
        double[] GetCalibrationPlaqueValues();
        string[] GetCalibrationWavelengths();
        void ConnectForInstrumentInformation();
        void DisconnectInstrumentInformation();
    }

    /// <summary>
    /// A stored sample as listed cheaply from a portable instrument.
    /// </summary>
    public interface IStoredSample
    {
        Color Color { get; }
        DateTime DateOfMeasurement { get; }
        string ReadableDateTime { get; }
        int SampleIndex { get; }
        string HexColor { get; }
    }

    public interface IDiagnosticResult
    {
        string DiagnosticName { get; }
        DiagnosticResultDTO ResultDto { get; }
    }

    /// <summary>
    /// Supplied by the host: started while the instrument service calibrates.
    /// </summary>
    public interface ICalibrationWaitTimer
    {
        void StartWaitTimer();
    }

    /// <summary>
    /// Supplied by the host: where the serial port that last reached an MR552 is kept.
    /// </summary>
    public interface IInstrumentDriverSettings
    {
        string ConnectionMethod552 { get; set; }
    }

    public interface IInstrumentDriverManager
    {
        event CalibrationComplete CalibrateSuccess;
        event CalibrationComplete CalibrateFail;
        event CalibrationError CalibrateError;
        event VerifyComplete VerifyComplete;
        event Action<IMeasurement> MeasurementCompleted;
        event Action<Exception> MeasurementError;
        event Action MeasurementCancelled;
        InstrumentType CurrentInstrumentType { get; }
        InstrumentType CurrentPortableInstrumentType { get; }
    }
}

namespace InstrumentDrivers.Measurement
{
    public interface ISpectralValue
    {
        int WaveLength { get; }
        float Value { get; }
    }

    public interface ISpectralCurve
    {
        SpectralGeometry SpectralType { get; }
        IList<ISpectralValue> Values { get; }
        int ReflectanceValuesCount { get; }
        ISpectralValue GetSpectralValueAt(int index);
        double[] Reflectance { get; }
    }

    public interface IMeasurement
    {
        IList<ISpectralCurve> SpectralCurves { get; }
        DateTime DateOfMeasurement { get; }
        GlossValue Gloss { get; }
        float TextureDE { get; }
        EIllumObs IlluminantObserver { get; }
        Lab Lab { get; }
        XYZ Xyz { get; }
        string InstrumentType { get; }
        string SerialNumber { get; }
        string CalPlaqueSerialNumber { get; }
        string BootVersion { get; }
        string SoftwareVersion { get; }
        Color Color { get; }
        string ReadableDateTime { get; }
        string HexColor { get; }
    }

    /// <summary>
    /// A gloss reading and the angle it was taken at.
    /// </summary>
    public class GlossValue
    {
        public GlossValue(float angle, float value)
        {
            Angle = angle;
            Value = value;
        }

        public float Angle { get; private set; }

        public float Value { get; private set; }
    }
}

namespace InstrumentDrivers.EyeOne
{
    /// <summary>
    /// The result codes of the EyeOne library's calls.
    /// </summary>
    public enum EyeOneErrorType
    {
        NoError = 0,
        DeviceNotReady,
        DeviceNotConnected,
        DeviceNotCalibrated,
        KeyNotPressed,
        NoSubstrateWhite,
        WrongMeasureMode,
        StripRecognitionFailed,
        NoDataAvailable,
        Exception,
        InvalidArgument,
        UnknownError
    }

    /// <summary>
    /// Option keys read from the library; the names are sent as the key strings.
    /// </summary>
    public enum EyeOneOption
    {
        LastError,
        SerialNumber,
        Version,
        LastCalibrationTime
    }

    /// <summary>
    /// Option keys written to the library; the names are sent as the key strings.
    /// </summary>
    public enum EyeOneSetOption
    {
        Reset,
        MeasurementMode
    }

    public interface IEyeOneWrapper
    {
        bool IsConnected();
        bool IsKeyPressed();
        void Calibrate();
        void TriggerMeasurement();
        float[] GetMeasurementResults();
        void SetOption(EyeOneSetOption option, string value);
        string GetOption(EyeOneOption option);
    }
}
