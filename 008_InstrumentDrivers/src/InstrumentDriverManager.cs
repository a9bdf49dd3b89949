/*
 * Routes instrument work to one of several driver families, keeping two separate selections: a
 * spot instrument type that picks the active spot driver and a portable instrument type that picks
 * the active portable driver. Most public methods read the matching selector property and pass the
 * call straight through to that driver. Connection methods set the type first and fall back to
 * None when the driver throws, so later calls reach the no-instrument driver. Calibration, verify
 * and measurement events from the active spot driver are re-raised as this manager's own events
 * through the delegate helper, and switching the spot type moves those subscriptions. Static
 * helpers map device names to types, sphere checks and supported geometries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ColorLibWrapper.ColorSpace;
using InstrumentDrivers.Ci4x00;
using InstrumentDrivers.Ci5x;
using InstrumentDrivers.Ci6x;
using InstrumentDrivers.EyeOne;
using InstrumentDrivers.MR552;
using InstrumentDrivers.Virtual;
using InstrumentDrivers.VS205;
using InstrumentDrivers.WebServiceDrivers;
using log4net;
using InstrumentDrivers.Measurement;
using SoldaTix;

namespace InstrumentDrivers
{
  public class InstrumentDriverManager : IInstrumentDriverManager
  {
	/// <summary>
	/// Fallback driver: both selector properties return its drivers for None and for any type they
	/// do not list.
	/// </summary>
	private readonly ISupportedDriver _noInstrumentDriver;
	private readonly ISupportedDriver _webServiceDriver;
	private readonly ISupportedDriver _ci5XDriver;
	private readonly ISupportedDriver _virtualDriver;
	private readonly ISupportedDriver _eyeOneDriver;
	/// <summary>
	/// Consulted on each supported-device query; virtual types are listed only while it reports the
	/// virtual instrument as available.
	/// </summary>
	private readonly IVirtualInstrumentUtility _virtualInstrumentUtility;
	private readonly ISupportedDriver _vs205Driver;
	private readonly ISupportedDriver _ci4X00Driver;
	private readonly ISupportedDriver _ci6XDriver;
	private readonly ISupportedDriver _mr552Driver;
	/// <summary>
	/// Spot measurement, calibration and poll requests, and every forwarded event, are handed to
	/// this helper's BeginInvoke instead of being called directly.
	/// </summary>
	private readonly IDelegateHelper _delegateHelper;
	private static readonly ILog Log = LogManager.GetLogger(typeof(InstrumentDriverManager));
	/// <summary>
	/// These events are raised only by the forwarding handlers below, which are attached to
	/// whichever spot driver the current spot type selects.
	/// </summary>
	public event CalibrationComplete CalibrateSuccess;
	public event CalibrationComplete CalibrateFail;
	public event CalibrationError CalibrateError;
	public event VerifyComplete VerifyComplete;
	public event Action<IMeasurement> MeasurementCompleted;
	public event Action<Exception> MeasurementError;
	public event Action MeasurementCancelled;

	/// <summary>
	/// Selects CurrentDriver; it is changed only through SetSpotMeasurementInstrumentType, so event
	/// subscriptions follow the driver.
	/// </summary>
	public InstrumentType CurrentInstrumentType { get; private set; }
	/// <summary>
	/// Selects CurrentPortableDriver; changing it moves no event subscriptions, because only the
	/// spot driver's events are forwarded.
	/// </summary>
	public InstrumentType CurrentPortableInstrumentType { get; private set; }

    /// <summary>
    /// Builds each driver through the static factory delegates below, read at construction time, so
    /// reassigning a delegate beforehand changes the instances every later manager receives. The
    /// wait timer goes only to the web service driver and the settings only to the MR552 driver.
    /// </summary>
    public InstrumentDriverManager(ICalibrationWaitTimer calibrationWaitTimer, IInstrumentDriverSettings settings)
      : this(CreateNoInstrumentDriver(), CreateWebDriver(calibrationWaitTimer), CreateCi5XDriver(),
             CreateVirtualDriver(), CreateEyeOneDriver(), new VirtualInstrumentUtility(),
             CreateVS205Driver(), CreateCi4X00Driver(), CreateCi6xDriver(), CreateMR552Driver(settings), new DelegateHelper())
	{
	}

		/// <summary>
		/// Takes every collaborator directly, for callers in this assembly that supply their own
		/// drivers. Both types start at None, so the first listeners are attached to the
		/// no-instrument driver's spot driver.
		/// </summary>
		internal InstrumentDriverManager(ISupportedDriver noInstrumentDriver, ISupportedDriver webServiceDriver, ISupportedDriver ci5XDriver,
										 ISupportedDriver virtualDriver, ISupportedDriver eyeOneDriver, 
										 IVirtualInstrumentUtility virtualInstrumentUtility, ISupportedDriver vs205Driver,
										 ISupportedDriver ci4X00Driver, ISupportedDriver ci6XDriver, ISupportedDriver mr552Driver, IDelegateHelper delegateHelper)
		{
			_noInstrumentDriver = noInstrumentDriver;
			_webServiceDriver = webServiceDriver;
			_ci5XDriver = ci5XDriver;
			_virtualDriver = virtualDriver;
			_eyeOneDriver = eyeOneDriver;
			_virtualInstrumentUtility = virtualInstrumentUtility;
			_vs205Driver = vs205Driver;
			_ci4X00Driver = ci4X00Driver;
			_ci6XDriver = ci6XDriver;
			_mr552Driver = mr552Driver;
			_delegateHelper = delegateHelper;
			CurrentInstrumentType = InstrumentType.None;
			CurrentPortableInstrumentType = InstrumentType.None;
			// Must follow the field assignments: attaching reads CurrentDriver, which dereferences
			// the driver fields.
			AttachCalibrationListeners();
			AttachMeasurementListeners();
		}

		/// <summary>
		/// Static and mutable: these factories are shared by all instances and can be swapped
		/// before a manager is constructed.
		/// </summary>
		public static CreateWebServiceDriverDelegate CreateWebDriver = (calibrationWaitTimer) => new ServiceDriver(calibrationWaitTimer);

		public static CreateCi5XDriverDelegate CreateCi5XDriver = () => new Ci5XDriver();

		public static CreateEyeOneDriverDelegate CreateEyeOneDriver = () => new EyeOneDriver();

		public static CreateVS205DriverDelegate CreateVS205Driver = () => new VS205Driver();

		internal static CreateNoInstrumentDriverDelegate CreateNoInstrumentDriver = () => new NoInstrumentDriver();

		public static CreateVirtualDriverDelegate CreateVirtualDriver = () => new VirtualDriver();

		public static CreateCi4X00DriverDelegate CreateCi4X00Driver = () => new Ci4X00Driver();

		internal static CreateCi6XDriverDelegate CreateCi6xDriver = () => new Ci6xDriver();

		internal static CreateMR552DriverDelegate CreateMR552Driver = (settings) => new MR552Driver(settings);

		/// <summary>
		/// Reuses the existing portable connection only when one has been created and the type
		/// matches; otherwise it rebuilds the last known connection for the requested type. For
		/// example, with the portable type at None and a request for Ci6x, the types differ, so the
		/// type becomes Ci6x and the Ci6x portable driver connects. If the rebuild throws, the type
		/// is back at None and ConnectPortable is never reached.
		/// </summary>
		public void ConnectToPortableDevice(InstrumentType instrumentType)
		{
			// The created-check runs against the driver chosen by the old portable type, before
			// any switch.
			if (!CurrentPortableDriver.IsConnectionCreated() || CurrentPortableInstrumentType != instrumentType)
			{
				RecreatePortableDeviceConnection(instrumentType);
			}
			CurrentPortableDriver.ConnectPortable();
		}

		public void DisconnectPortableDevice()
		{
			CurrentPortableDriver.DisconnectPortable();
		}

		public IEnumerable<IMeasurement> RetrieveStoredMeasurementsFromPortableDevice()
		{
			return CurrentPortableDriver.RetrieveStoredMeasurements();
		}

		public IEnumerable<IStoredSample> RetrieveStoredSamplesFromPortableDevice()
		{
			// Requests as many samples as the portable driver's own MaximumSamplesToRetrieve
			// allows.
			return CurrentPortableDriver.RetrievedStoredSamples(CurrentPortableDriver.MaximumSamplesToRetrieve);
		}

		public IEnumerable<IStoredSample> RetrievedStoredSamplesRanged(int startSampleIndex, int endSampleIndex)
		{
			return CurrentPortableDriver.RetrievedStoredSamplesRanged(startSampleIndex, endSampleIndex);
		}

		public IMeasurement RetrieveStoredMeasurementFromPortableDevice(int sampleIndex)
		{
			return CurrentPortableDriver.RetrieveStoredMeasurement(sampleIndex);
		}

		public int GetNumberOfStoredMeasurements()
		{
			return CurrentPortableDriver.GetNumberOfStoredMeasurements();
		}

		public void DestroyPortableConnection()
		{
			CurrentPortableDriver.DestroyConnection();
		}

		public bool IsPortableConnected()
		{
			return CurrentPortableDriver.IsConnected();
		}

		/// <summary>
		/// Assigns no fields and attaches no listeners, so a subclass using it has null drivers and
		/// must not reach members that read CurrentDriver or CurrentPortableDriver.
		/// </summary>
		protected InstrumentDriverManager()
		{
		}

		/// <summary>
		/// Uses the raw message as a resource key in InstrumentErrors. Null returns null; a key
		/// with no entry or an empty one returns the raw message unchanged; a found entry is
		/// returned trimmed.
		/// </summary>
		public static string GetErrorMessageForInstrumentError(string rawMessage)
		{
			if (rawMessage == null)
			{
				return null;
			}

			string message = InstrumentErrors.ResourceManager.GetString(rawMessage);

			if (string.IsNullOrEmpty(message))
			{
				return rawMessage;
			}

			return message.Trim();
		}

		/// <summary>
		/// Performs the same lookup as GetErrorMessageForInstrumentError and is true only for a
		/// non-empty entry; null gives false without a lookup.
		/// </summary>
		public static bool HasErrorMessageForInstrumentError(string errorCode)
		{
			if (errorCode == null)
			{
				return false;
			}

			string message = InstrumentErrors.ResourceManager.GetString(errorCode);

			return !string.IsNullOrEmpty(message);
		}

		public XYZLAB GetCalibrationPlaqueXYZLAB()
		{
			return CurrentDriver.GetCalibrationPlaqueXYZLAB();
		}

		/// <summary>
		/// Five types count as spheres; the string overload below checks the same five names.
		/// </summary>
		public static bool IsInstrumentSphere(InstrumentType instrumentType)
		{
			switch (instrumentType)
			{
				case InstrumentType.CFS57:
				case InstrumentType.Ci4x00:
				case InstrumentType.Ci5x:
				case InstrumentType.Ci6x:
				case InstrumentType.RM61:
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Returns a new list on each call. None yields an empty list; a type with no case here,
		/// such as EyeOne, throws ApplicationException.
		/// </summary>
		public static IEnumerable<EGeometry> GetSupportedGeometriesForDevice(InstrumentType instrumentType)
		{
			switch (instrumentType)
			{
				case InstrumentType.CA22:
				case InstrumentType.CF57:
				case InstrumentType.RM400:
				case InstrumentType.RM425:
				case InstrumentType.VS205:
				case InstrumentType.MR552:
					return new List<EGeometry> { EGeometry.GeometryDegD };
				case InstrumentType.CFS57:
				case InstrumentType.RM61:
					return new List<EGeometry> { EGeometry.Geometry8DeHdSCEc, EGeometry.Geometry8DeHd, EGeometry.Geometry8DeHdSCIc, EGeometry.Geometry8DeHdSCI };
				case InstrumentType.Ci5x:
					return new List<EGeometry> { EGeometry.Geometry8DeHdSCIc };
				case InstrumentType.Ci4x00:
					return new List<EGeometry> { EGeometry.Geometry8DeHdSCIc, EGeometry.Geometry8DeHdSCI };
				case InstrumentType.Ci6x:
					return new List<EGeometry> { EGeometry.Geometry8DeHdSCIc, EGeometry.Geometry8DeHdSCI };
                case InstrumentType.None:
					return new List<EGeometry>();
				case InstrumentType.Virtual:
					return new List<EGeometry> { EGeometry.GeometryDegD };
				default:
					throw new ApplicationException(string.Format("This device [{0}] is not supported", instrumentType));
			}
		}

		/// <summary>
		/// Parses the name first, so an unknown name throws from GetInstrumentType before any
		/// geometry lookup.
		/// </summary>
		public static IEnumerable<EGeometry> GetSupportedGeometriesForDevice(string instrumentType)
		{
			return GetSupportedGeometriesForDevice(GetInstrumentType(instrumentType));
		}

		/// <summary>
		/// Matching ignores case: "CI5X" and "ci5x" both give Ci5x. Names outside the list throw
		/// ApplicationException, and a null name throws on the ToLower call.
		/// </summary>
		public static InstrumentType GetInstrumentType(string device)
		{
			string deviceLower = device.ToLower();
			switch (deviceLower)
			{
				case "ca22":
					return InstrumentType.CA22;
				case "cf57":
					return InstrumentType.CF57;
				case "cfs57":
					return InstrumentType.CFS57;
				case "ci4x00":
					return InstrumentType.Ci4x00;
				case "ci6x":
					return InstrumentType.Ci6x;
				case "ci5x":
					return InstrumentType.Ci5x;
				case "rm400":
					return InstrumentType.RM400;
				case "rm425":
					return InstrumentType.RM425;
				case "none":
					return InstrumentType.None;
				case "rm61":
					return InstrumentType.RM61;
                case "mr552":
					return InstrumentType.MR552;
				case "vs205":
					return InstrumentType.VS205;
				case "virtual":
					return InstrumentType.Virtual;
				default:
					throw new ApplicationException(string.Format("The device [{0}] is not a known device", device));
			}
		}

		/// <summary>
		/// Unlike GetInstrumentType, an unknown name returns false rather than throwing; a null
		/// name still throws on ToLower.
		/// </summary>
		public static bool IsInstrumentSphere(string instrumentType)
		{
			return instrumentType.ToLower().Equals("cfs57") ||
				   instrumentType.ToLower().Equals("rm61") ||
				   instrumentType.ToLower().Equals("ci5x") ||
				   instrumentType.ToLower().Equals("ci4x00") ||
				   instrumentType.ToLower().Equals("ci6x");
		}

		/// <summary>
		/// Appends the six native drivers' lists as they come, so duplicates among them remain. Web
		/// service types are added only when not yet present; because Where is evaluated lazily
		/// during the loop, duplicates inside the web service list are dropped too. Virtual types
		/// are appended only while the virtual instrument is available, then the list is sorted
		/// with InstrumentTypeComparer. For example, if both the Ci5x driver and the web service
		/// report Ci5x, it appears once.
		/// </summary>
		public virtual List<InstrumentType> GetSupportedSpotDevices()
		{
			var instrumentTypes = new List<InstrumentType>();
			instrumentTypes.AddRange(_ci5XDriver.GetSupportedSpotDevices());
			instrumentTypes.AddRange(_eyeOneDriver.GetSupportedSpotDevices());
			instrumentTypes.AddRange(_vs205Driver.GetSupportedSpotDevices());
			instrumentTypes.AddRange(_ci4X00Driver.GetSupportedSpotDevices());
			instrumentTypes.AddRange(_ci6XDriver.GetSupportedSpotDevices());
			instrumentTypes.AddRange(_mr552Driver.GetSupportedSpotDevices());
			foreach (var instrumentType in _webServiceDriver.GetSupportedSpotDevices().Where(instrumentType => !instrumentTypes.Contains(instrumentType)))
			{
				instrumentTypes.Add(instrumentType);
			}

			if (_virtualInstrumentUtility.IsVirtualInstrumentAvailable())
			{
				instrumentTypes.AddRange(_virtualDriver.GetSupportedSpotDevices());
			}
			instrumentTypes.Sort(new InstrumentTypeComparer());
			return instrumentTypes;
		}

		/// <summary>
		/// Builds the portable list by the same steps as GetSupportedSpotDevices, asking each
		/// driver for its portable types instead.
		/// </summary>
		public List<InstrumentType> GetSupportedPortableDevices()
		{
			var instrumentTypes = new List<InstrumentType>();
			instrumentTypes.AddRange(_ci5XDriver.GetSupportedPortableDevices());
			instrumentTypes.AddRange(_eyeOneDriver.GetSupportedPortableDevices());
			instrumentTypes.AddRange(_vs205Driver.GetSupportedPortableDevices());
			instrumentTypes.AddRange(_ci4X00Driver.GetSupportedPortableDevices());
			instrumentTypes.AddRange(_ci6XDriver.GetSupportedPortableDevices());
			instrumentTypes.AddRange(_mr552Driver.GetSupportedPortableDevices());
			foreach (var instrumentType in _webServiceDriver.GetSupportedPortableDevices().Where(instrumentType => !instrumentTypes.Contains(instrumentType)))
			{
				instrumentTypes.Add(instrumentType);
			}

			if (_virtualInstrumentUtility.IsVirtualInstrumentAvailable())
			{
				instrumentTypes.AddRange(_virtualDriver.GetSupportedPortableDevices());
			}
			instrumentTypes.Sort(new InstrumentTypeComparer());
			return instrumentTypes;
		}

		public virtual bool IsConnectionCreated()
		{
			return CurrentDriver.IsConnectionCreated();
		}

		public virtual bool IsPortableConnectionCreated()
		{
			return CurrentPortableDriver.IsConnectionCreated();
		}

		/// <summary>
		/// The type is set before the call so CurrentPortableDriver resolves to the requested
		/// driver; on failure it is reset to None, the error is logged, and the original exception
		/// is rethrown with its stack.
		/// </summary>
		public void CreatePortableDeviceConnection(InstrumentType instrumentType)
		{
			try
			{
				SetPortableInstrumentType(instrumentType);
				CurrentPortableDriver.CreateAutoConnection(instrumentType);
			}
			catch (Exception exception)
			{
				SetPortableInstrumentType(InstrumentType.None);
				Log.Error(string.Format("Error Creating Connection to portable device {0}", instrumentType), exception);
				throw;
			}
		}

		/// <summary>
		/// Same set, reset and rethrow pattern as CreatePortableDeviceConnection, but asks the
		/// driver for the last known connection instead of an automatic one.
		/// </summary>
		public virtual void RecreatePortableDeviceConnection(InstrumentType instrumentType)
		{
			try
			{
				SetPortableInstrumentType(instrumentType);
				CurrentPortableDriver.CreateLastKnownConnectionFor(instrumentType);
			}
			catch (Exception exception)
			{
				SetPortableInstrumentType(InstrumentType.None);
				Log.Error(string.Format("Error recreating connection to device {0}", instrumentType), exception);
				throw;
			}
		}

		/// <summary>
		/// Setting the spot type also moves the event listeners to the new driver before
		/// connecting; on failure the type and listeners go back to the no-instrument driver before
		/// the exception is rethrown.
		/// </summary>
		public virtual void GetSpotDeviceAutoConnection(InstrumentType instrumentDesc)
		{
			try
			{
				SetSpotMeasurementInstrumentType(instrumentDesc);
				// CurrentInstrumentType equals instrumentDesc here, having just been set.
				CurrentDriver.CreateAutoConnection(CurrentInstrumentType);
			}
			catch (Exception exception)
			{
				SetSpotMeasurementInstrumentType(InstrumentType.None);
				Log.Error(string.Format("Error Creating Auto Connection to device {0}", instrumentDesc), exception);
				throw;
			}
		}

		/// <summary>
		/// Spot counterpart of RecreatePortableDeviceConnection, using the last known connection
		/// and the same reset to None on failure.
		/// </summary>
		public virtual void RecreateInstrumentConnection(InstrumentType instrumentDescription)
		{
			try
			{
				SetSpotMeasurementInstrumentType(instrumentDescription);
				CurrentDriver.CreateLastKnownConnectionFor(CurrentInstrumentType);
			}
			catch (Exception exception)
			{
				SetSpotMeasurementInstrumentType(InstrumentType.None);
				Log.Error(string.Format("Error recreating connection to device {0}", instrumentDescription), exception);
				throw;
			}
		}

		/// <summary>
		/// Gives the same answer as IsConnectionCreated.
		/// </summary>
		public virtual bool VerifyConnectionCreated()
		{
			return CurrentDriver.IsConnectionCreated();
		}

		public virtual bool IsConnected()
		{
			// Short-circuits, so the driver's IsConnected is asked only once a connection exists.
			return CurrentDriver.IsConnectionCreated() && CurrentDriver.IsConnected();
		}
		public void DestroyConnection()
		{
			CurrentDriver.DestroyConnection();
		}

		public virtual List<IDiagnosticResult> RunDiagnostics()
		{
			return CurrentDriver.RunDiagnostics();
		}

		public virtual bool IsDiagnosticsSupportedForConnectedInstrument()
		{
			return CurrentDriver.IsDiagnosticsSupported();
		}

		public virtual void PerformSpotCalibration(ECalibrationType calibrationType)
		{
			// Returns nothing itself; the call is handed to the delegate helper, and CurrentDriver
			// is read when the lambda runs, not when this method is called.
			_delegateHelper.BeginInvoke(() => CurrentDriver.PerformSpotCalibration(calibrationType));
		}

		public bool IsCalibrationSupported(ECalibrationType calibrationType)
		{
			return CurrentDriver.IsCalibrationSupported(calibrationType);
		}

		public virtual bool IsCalibrationRequired()
		{
			return CurrentDriver.IsCalibrationRequired();
		}

		/// <summary>
		/// Maps to the driver's already-connected variant of the calibration check.
		/// </summary>
		public virtual bool IsCalibrationRequiredNoConnect()
		{
			return CurrentDriver.IsCalibrationRequiredAlreadyConnected();
		}

		/// <summary>
		/// Returns the driver's last error as an Exception object, not a code.
		/// </summary>
		public Exception GetLastInstrumentErrorCode()
		{
			return CurrentDriver.LastInstrumentError;
		}

		public virtual EInstrumentActivationType GetCalibrationActivationType()
		{
			return CurrentDriver.GetCalibrationActivationType();
		}

		/// <summary>
		/// Reports Direct without asking the driver while no connection exists; since
		/// IsConnectionCreated is virtual, an override changes this test too.
		/// </summary>
		public virtual EInstrumentActivationType GetMeasurementActivationType()
		{
			if (!IsConnectionCreated())
			{
				return EInstrumentActivationType.Direct;
			}
			return CurrentDriver.GetMeasurementActivationType();
		}

		public string GetInstrumentInformationSerialNumber()
		{
			return CurrentDriver.GetSerialNumber();
		}

		public string GetInstrumentFirmwareVersion()
		{
			return CurrentDriver.GetFirmwareVersion();
		}

		public string GetInstrumentPartNumber()
		{
			return CurrentDriver.GetModelNumber();
		}

		/// <summary>
		/// Portable counterparts of the three information getters above, answered by the current
		/// portable driver.
		/// </summary>
		public string GetPortableInstrumentInformationSerialNumber()
		{
			return CurrentPortableDriver.GetSerialNumber();
		}

		public string GetPortableInstrumentFirmwareVersion()
		{
			return CurrentPortableDriver.GetFirmwareVersion();
		}

		public string GetPortableInstrumentPartNumber()
		{
			return CurrentPortableDriver.GetModelNumber();
		}

		public bool IsVerifyInstrumentCalibration()
		{
			return CurrentDriver.IsVerifyInstrumentCalibrationSupported();
		}

		public void PerformVerifyCalibration()
		{
			CurrentDriver.VerifyCalibration();
		}

		public virtual void ConnectForSpotMeasurement()
		{
			CurrentDriver.ConnectForMeasurement();
		}

		public virtual void DisconnectSpotMeasurement()
		{
			CurrentDriver.DisconnectMeasurement();
		}

		public virtual void CancelSpotMeasurement()
		{
			CurrentDriver.CancelCurrentMeasurement();
		}

		/// <summary>
		/// As with calibration, CurrentDriver is read when the helper runs the lambda, so a spot
		/// type change in between sends the request to the new driver.
		/// </summary>
		public virtual void PerformSpotMeasurement()
		{
			_delegateHelper.BeginInvoke(() => CurrentDriver.PerformMeasurement());
		}

		public virtual void PerformSpotMeasurementWithTextureVerify()
		{
			_delegateHelper.BeginInvoke(() => CurrentDriver.PerformMeasurementWithTextureVerify());
		}

		public void PollForSpotMeasurement()
		{
			_delegateHelper.BeginInvoke(() => CurrentDriver.PollForMeasurement());
		}

		/// <summary>
		/// Only opens the calibration connection; no calibration is performed.
		/// </summary>
		public virtual void EnableSpotCalibrationNoPerform()
		{
			CurrentDriver.ConnectForCalibration();
		}

		public virtual void DisableSpotCalibration()
		{
			CurrentDriver.DisconnectCalibration();
		}

		public void AbortSpotCalibration()
		{
			CurrentDriver.CancelCurrentCalibration();
		}

		public virtual void EnableInstrumentConnectionInformation()
		{
			CurrentDriver.ConnectForInstrumentInformation();
		}

		public virtual void DisableInstrumentConnectionInformation()
		{
			CurrentDriver.DisconnectInstrumentInformation();
		}

		/// <summary>
		/// Plaque values and wavelengths come from the spot driver here and from the portable
		/// driver in the Portable variants.
		/// </summary>
		public double[] GetCalPlaqueValues()
		{
			return CurrentDriver.GetCalibrationPlaqueValues();
		}

		public double[] GetPortableCalPlaqueValues()
		{
			return CurrentPortableDriver.GetCalibrationPlaqueValues();
		}

		public void EnablePortableInstrumentConnectionInformation()
		{
			CurrentPortableDriver.ConnectForInstrumentInformation();
		}
		public void DisablePortableInstrumentConnectionInformation()
		{
			CurrentPortableDriver.DisconnectInstrumentInformation();
		}
		public string[] GetCalWavelengths()
		{
			return CurrentDriver.GetCalibrationWavelengths();
		}
		public string[] GetPortableCalWavelengths()
		{
			return CurrentPortableDriver.GetCalibrationWavelengths();
		}

		public virtual bool IsChangeSpotSizeSupported()
		{
			return CurrentDriver.IsChangeSpotSizeSupported();
		}

		public virtual void SetSmallSpotSize()
		{
			CurrentDriver.SetSmallSpotSize();
		}

		public virtual void SetLargeSpotSize()
		{
			CurrentDriver.SetLargeSpotSize();
		}

		public virtual ESpotSize GetCurrentSpotSize()
		{
			return CurrentDriver.GetCurrentSpotSize();
		}

		public virtual bool IsInstrumentPositionNormal()
		{
			return CurrentDriver.IsInstrumentInNormalPosition();
		}

		/// <summary>
		/// Only Virtual, Ci6x and MR552 have their own portable drivers; every other type resolves
		/// to the no-instrument driver's portable driver. Re-evaluated on every access, so each
		/// call follows the latest portable type.
		/// </summary>
		private IWombatPortableDriver CurrentPortableDriver
		{
			get
			{
				switch (CurrentPortableInstrumentType)
				{
					case InstrumentType.Virtual:
						return _virtualDriver.GetPortableDriver();
					case InstrumentType.Ci6x:
						return _ci6XDriver.GetPortableDriver();
					case InstrumentType.MR552:
						return _mr552Driver.GetPortableDriver();
					case InstrumentType.None:
						return _noInstrumentDriver.GetPortableDriver();
					default:
						return _noInstrumentDriver.GetPortableDriver();
				}
			}
		}

		/// <summary>
		/// The six web service instrument types share one spot driver; None and any unlisted type
		/// fall back to the no-instrument driver. Re-evaluated on every access.
		/// </summary>
		private IWombatDriver CurrentDriver
		{
			get
			{
				switch (CurrentInstrumentType)
				{
					case InstrumentType.CA22:
					case InstrumentType.CF57:
					case InstrumentType.CFS57:
					case InstrumentType.RM400:
					case InstrumentType.RM425:
					case InstrumentType.RM61:
						{
							return _webServiceDriver.GetSpotMeasurementDriver();
						}
					case InstrumentType.VS205:
						{
							return _vs205Driver.GetSpotMeasurementDriver();
						}
					case InstrumentType.Ci4x00:
						{
							return _ci4X00Driver.GetSpotMeasurementDriver();
						}
					case InstrumentType.Ci6x:
						{
							return _ci6XDriver.GetSpotMeasurementDriver();
						}
					case InstrumentType.Ci5x:
						{
							return _ci5XDriver.GetSpotMeasurementDriver();
						}
                    case InstrumentType.MR552:
						{
							return _mr552Driver.GetSpotMeasurementDriver();
						}
					case InstrumentType.None:
						{
							return _noInstrumentDriver.GetSpotMeasurementDriver();
						}
					case InstrumentType.Virtual:
						{
							return _virtualDriver.GetSpotMeasurementDriver();
						}
					case InstrumentType.EyeOne:
						{
							return _eyeOneDriver.GetSpotMeasurementDriver();
						}
					default:
						{
							return _noInstrumentDriver.GetSpotMeasurementDriver();
						}
				}
			}
		}

		/// <summary>
		/// Order matters: detaching while the old type is still set removes the handlers from the
		/// old driver, whereas switching first would leave them on the old driver and attach a
		/// second set to the new one. Switching between two types served by the same driver, such
		/// as CA22 to RM61, detaches and reattaches once each, so no handler is doubled.
		/// </summary>
		private void SetSpotMeasurementInstrumentType(InstrumentType instrumentType)
		{
			DetachCalibrationListeners();
			DetachMeasurementListeners();
			CurrentInstrumentType = instrumentType;
			AttachCalibrationListeners();
			AttachMeasurementListeners();
		}

		/// <summary>
		/// Only the field changes; no listeners are moved.
		/// </summary>
		private void SetPortableInstrumentType(InstrumentType instrumentType)
		{
			CurrentPortableInstrumentType = instrumentType;
		}

		private void DetachCalibrationListeners()
		{
			CurrentDriver.CalibrateSuccess -= OnCurrentDriverOnCalibrateSuccess;
			CurrentDriver.CalibrateFail -= OnCurrentDriverOnCalibrateFail;
			CurrentDriver.CalibrateException -= OnCurrentDriverOnCalibrateException;
			CurrentDriver.VerifyComplete -= OnCurrentDriverOnVerifyComplete;
		}

		private void AttachCalibrationListeners()
		{
			CurrentDriver.CalibrateSuccess += OnCurrentDriverOnCalibrateSuccess;
			CurrentDriver.CalibrateFail += OnCurrentDriverOnCalibrateFail;
			CurrentDriver.CalibrateException += OnCurrentDriverOnCalibrateException;
			CurrentDriver.VerifyComplete += OnCurrentDriverOnVerifyComplete;
		}

		private void AttachMeasurementListeners()
		{
			CurrentDriver.MeasurementSuccess += CurrentDriverOnMeasurementSuccess;
			CurrentDriver.MeasurementError += CurrentDriverOnMeasurementError;
			CurrentDriver.MeasurementCancelled += CurrentDriverOnMeasurementCancelled;
		}

		private void DetachMeasurementListeners()
		{
			CurrentDriver.MeasurementSuccess -= CurrentDriverOnMeasurementSuccess;
			CurrentDriver.MeasurementError -= CurrentDriverOnMeasurementError;
			CurrentDriver.MeasurementCancelled -= CurrentDriverOnMeasurementCancelled;
		}

		/// <summary>
		/// Each forwarder checks for subscribers when the driver raises its event and then passes
		/// the re-raise to the delegate helper; with no subscribers the driver event is dropped.
		/// </summary>
		private void CurrentDriverOnMeasurementCancelled()
		{
			if (MeasurementCancelled != null)
			{
				_delegateHelper.BeginInvoke(() => MeasurementCancelled());
			}
		}

		private void CurrentDriverOnMeasurementError(Exception exception)
		{
			if (MeasurementError != null)
			{
				// The exception is captured by the lambda and passed on unchanged.
				_delegateHelper.BeginInvoke(() => MeasurementError(exception));
			}
		}

		private void CurrentDriverOnMeasurementSuccess(IMeasurement measurement)
		{
			if (MeasurementCompleted != null)
			{
				_delegateHelper.BeginInvoke(() => MeasurementCompleted(measurement));
			}
		}

		private void OnCurrentDriverOnVerifyComplete(EVerifyCalResult result)
		{
			if (VerifyComplete != null)
			{
				_delegateHelper.BeginInvoke(() => VerifyComplete(result));
			}
		}

		private void OnCurrentDriverOnCalibrateException(ECalibrationType calibrationType, Exception error)
		{
			if (CalibrateError != null)
			{
				_delegateHelper.BeginInvoke(() => CalibrateError(calibrationType, error));
			}
		}

		private void OnCurrentDriverOnCalibrateFail(ECalibrationType calibrationType)
		{
			if (CalibrateFail != null)
			{
				_delegateHelper.BeginInvoke(() => CalibrateFail(calibrationType));
			}
		}

		private void OnCurrentDriverOnCalibrateSuccess(ECalibrationType calibrationType)
		{
			if (CalibrateSuccess != null)
			{
				_delegateHelper.BeginInvoke(() => CalibrateSuccess(calibrationType));
			}
		}

		/// <summary>
		/// Background light control goes only to the spot driver.
		/// </summary>
		public void EnableBackgroundLights()
		{
			CurrentDriver.EnableBackgroundLights();
		}

		public void DisableBackgroundLights()
		{
			CurrentDriver.DisableBackgroundLights();
		}

		/// <summary>
		/// Like PerformSpotCalibration, the driver is resolved when the helper runs the lambda.
		/// </summary>
		public void PollForCalibration(ECalibrationType calType)
		{
			_delegateHelper.BeginInvoke(() => CurrentDriver.PollForCalibration(calType));
		}

		/// <summary>
		/// An existing connection answers true without being touched. Otherwise it opens an
		/// information connection, reads IsConnected, and the finally block always disconnects it,
		/// even when connecting throws; that exception then propagates instead of returning false.
		/// </summary>
		public bool CanConnect()
		{
			if (CurrentDriver.IsConnected())
			{
				return true;
			}

			try
			{
				CurrentDriver.ConnectForInstrumentInformation();
				return (CurrentDriver.IsConnected());
			}
			finally
			{
				CurrentDriver.DisconnectInstrumentInformation();
			}
		}

		/// <summary>
		/// Conditional averaging support is answered by the driver's texture-verify measurement
		/// support.
		/// </summary>
		public bool IsConditionalAveragingSupported()
		{
			return CurrentDriver.IsPerformMeasurementWithTextureVerifySupported();
		}

		/// <summary>
		/// Auto sheen support is answered by whether the driver supplies gloss with its
		/// measurements.
		/// </summary>
		public bool IsAutoSheenSupported()
		{
			return CurrentDriver.IsGlossSuppliedWithMeasurement();
		}
  }
}
