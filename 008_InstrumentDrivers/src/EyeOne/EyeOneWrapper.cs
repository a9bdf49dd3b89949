/*
 * Wraps the native EyeOne.dll functions in EyeOneInstrument behind instance methods, turning their
 * EyeOneErrorType codes into bool results or exceptions. Calibrate, TriggerMeasurement,
 * GetMeasurementResults and SetOption send every result to CheckResult. CheckResult logs any code
 * other than NoError and throws EyeOneDeviceErrorException. Spectra come back as a float array
 * whose length is set by the shared static SpectrumSize field.
 */
using System;
using System.Runtime.InteropServices;
using log4net;

namespace InstrumentDrivers.EyeOne
{
    class EyeOneWrapper : IEyeOneWrapper
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(EyeOneWrapper));

        /// <summary>
        /// Read on every GetMeasurementResults call to size the buffer passed to the native code.
        /// Changing it changes how many floats the native side is given to fill.
        /// </summary>
        public static int SpectrumSize = 36;
        public static int StartingWavelength = 380;

        public bool IsConnected()
        {
            // Any code other than NoError, including a device error, reads as not connected rather
            // than throwing.
            return EyeOneInstrument.I1_IsConnected() == EyeOneErrorType.NoError;
        }
        
        public bool IsKeyPressed()
        {
            var result = EyeOneInstrument.I1_KeyPressed();
            // Only NoError and KeyNotPressed are expected here. Any other code falls out of the
            // switch and is thrown.
            switch (result)
            {
                case EyeOneErrorType.NoError:
                    return true;

                case EyeOneErrorType.KeyNotPressed:
                    return false;
            }
            throw new EyeOneDeviceErrorException(result);
        }

        public void Calibrate()
        {
            CheckResult("Calibrate", EyeOneInstrument.I1_Calibrate());
        }

        public void TriggerMeasurement()
        {
            CheckResult("TriggerMeasurement", EyeOneInstrument.I1_TriggerMeasurement());
        }

        public float[] GetMeasurementResults()
        {
            // A new array is allocated on each call, and the native call fills it in place, so
            // callers never share a buffer.
            float[] spectrum = new float[SpectrumSize];
            CheckResult("GetSpectrum", EyeOneInstrument.I1_GetSpectrum(spectrum, 0));
            return spectrum;
        }

        public void SetOption(EyeOneSetOption option, string value)
        {
            // The enum member's name is sent as the key. The description includes both option and
            // value, so a logged failure shows what was being set.
            CheckResult(string.Format("SetOption({0},{1})", option, value), EyeOneInstrument.I1_SetOption(option.ToString(), value));
        }

        public string GetOption(EyeOneOption option)
        {
            var str = EyeOneInstrument.I1_GetOption(option.ToString());
            // The native side returns a pointer to an ANSI string, which is copied into a managed
            // string. A null pointer gives null.
            return Marshal.PtrToStringAnsi(str);
        }

        private static void CheckResult(string commandDescription, EyeOneErrorType result)
        {
            if (result != EyeOneErrorType.NoError)
            {
                Log.Error(string.Format("EyeOne command '{0}' resulted in Error '{1}'", commandDescription, result));
                throw new EyeOneDeviceErrorException(result);
            }
        }
    }

    class EyeOneInstrument
    {
        [DllImport("EyeOne.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern EyeOneErrorType I1_IsConnected();

        [DllImport("EyeOne.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern EyeOneErrorType I1_KeyPressed();

        [DllImport("EyeOne.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern EyeOneErrorType I1_Calibrate();

        [DllImport("EyeOne.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern EyeOneErrorType I1_TriggerMeasurement();

        [DllImport("EyeOne.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern EyeOneErrorType I1_GetSpectrum(float[] spectrum, long index);

        [DllImport("EyeOne.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern EyeOneErrorType I1_SetOption(string key, string value);

        [DllImport("EyeOne.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr I1_GetOption(string key);
    }
}
