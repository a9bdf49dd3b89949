/*
 * Instance-level pass-through to the static VS205XDS4Driver imports. Each method forwards its
 * arguments unchanged and returns the native result without checking it. Every member is virtual,
 * so a subclass can replace any device call, for example to run without vs205.dll present.
 * Failures show up only as false or error values from the DLL. Callers read details through
 * GetLastErrorCode and GetLastErrorString. The wrapper holds no state, so any ordering between
 * calls, such as connecting before measuring, is left to the caller and the native library.
 */
namespace InstrumentDrivers.VS205
{
    public class VS205XDS4DriverWrapper
    {
        public virtual bool Connect()
        {
            return VS205XDS4Driver.Connect();
        }

        public virtual bool Disconnect()
        {
            return VS205XDS4Driver.Disconnect();
        }

        public virtual bool IsConnected()
        {
            return VS205XDS4Driver.IsConnected();
        }

        public virtual string Execute(string command)
        {
            return VS205XDS4Driver.Execute(command);
        }

        public virtual string GetCalSteps()
        {
            return VS205XDS4Driver.GetCalSteps();
        }

        public virtual bool CalibrateStep(string calStep)
        {
            return VS205XDS4Driver.CalibrateStep(calStep);
        }

        public virtual bool GetCalStatus()
        {
            return VS205XDS4Driver.GetCalStatus();
        }

        public virtual int GetLastErrorCode()
        {
            return VS205XDS4Driver.GetLastErrorCode();
        }

        public virtual string GetLastErrorString()
        {
            return VS205XDS4Driver.GetLastErrorString();
        }

        public virtual float GetSpectralData(int angle, int wl)
        {
            return VS205XDS4Driver.GetSpectralData(angle, wl);
        }

        public virtual int GetWavelengths()
        {
            return VS205XDS4Driver.GetWavelengths();
        }

        public virtual int GetWavelengthValue(int wl)
        {
            return VS205XDS4Driver.GetWavelengthValue(wl);
        }

        public virtual string GetSerialNum()
        {
            return VS205XDS4Driver.GetSerialNum();
        }

        public virtual bool Measure()
        {
            return VS205XDS4Driver.Measure();
        }

        /// <summary>
        /// Named GetAvailabeSettings here but forwards to the import GetAvailableSettings. Callers
        /// and overrides must use this spelling.
        /// </summary>
        public virtual string GetAvailabeSettings()
        {
            return VS205XDS4Driver.GetAvailableSettings();
        }

        public virtual string GetOption(string setting)
        {
            return VS205XDS4Driver.GetOption(setting);
        }

        public virtual bool SetOption(string setting, string option)
        {
            // Returns the native success flag. On false, GetLastErrorCode and GetLastErrorString
            // are the way to learn the cause.
            return VS205XDS4Driver.SetOption(setting, option);
        }
    }
}
