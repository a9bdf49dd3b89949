/*
 * Exposes the vs205.dll entry points as static P/Invoke calls, covering connection, raw command
 * execution, stepwise calibration, error reporting, measurement, spectral readout and settings
 * access. The class is internal, so other assemblies reach these calls through
 * VS205XDS4DriverWrapper. The DLL is loaded on the first call, and a missing DLL or entry point
 * surfaces then as an exception. No CharSet or CallingConvention is set, so strings marshal as
 * ANSI and the platform's default convention applies.
 */
using System.Runtime.InteropServices;

namespace InstrumentDrivers.VS205
{
    class VS205XDS4Driver
    {
        [DllImport("vs205.dll")]
        public static extern bool Connect();

        [DllImport("vs205.dll")]
        public static extern bool Disconnect();

        [DllImport("vs205.dll")]
        public static extern bool IsConnected();

        /// <summary>
        /// String parameters and returns go through default marshaling. Every string-returning
        /// import here depends on how the native side allocates the returned text.
        /// </summary>
        [DllImport("vs205.dll")]
        public static extern string Execute(string cmdString);

        [DllImport("vs205.dll")]
        public static extern string GetCalSteps();

        [DllImport("vs205.dll")]
        public static extern bool CalibrateStep(string calStep);

        [DllImport("vs205.dll")]
        public static extern bool GetCalStatus();

        [DllImport("vs205.dll")]
        public static extern int GetLastErrorCode();

        [DllImport("vs205.dll")]
        public static extern string GetLastErrorString();

        /// <summary>
        /// Takes two integer indices and returns one float. The meaning of the indices is defined
        /// by vs205.dll.
        /// </summary>
        [DllImport("vs205.dll")]
        public static extern float GetSpectralData(int angle, int wl);

        [DllImport("vs205.dll")]
        public static extern int GetWavelengthValue(int wl);

        [DllImport("vs205.dll")]
        public static extern int GetWavelengths();

        [DllImport("vs205.dll")]
        public static extern string GetSerialNum();

        [DllImport("vs205.dll")]
        public static extern bool Measure();

        [DllImport("vs205.dll")]
        public static extern string GetAvailableSettings();

        [DllImport("vs205.dll")]
        public static extern string GetOption(string setting);

        [DllImport("vs205.dll")]
        public static extern bool SetOption(string setting, string option);
    }
}
