// Binding to an instrument library of the XDS4 family (Ci4100.dll, Ci4200.dll, Ci61.dll,
// Ci62.dll, Ci64.dll, 552.dll, vs205.dll). All of them export the same C entry points; which
// library to use is only known at run time, from the name each driver passes in. The library is
// loaded with LoadLibrary/GetProcAddress on Windows and with dlopen/dlsym elsewhere, where
// "Name.dll" is looked for as libName.so beside this assembly, then on the loader's search path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace InstrumentDrivers
{
    public class XDS4Driver
    {
        /// <summary>
        /// Each delegate name gives the return type, then the argument types; BoolStringStringCall
        /// returns bool and takes two strings. A bool return uses the default marshalling, a 4-byte
        /// Win32 BOOL.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)] private delegate bool BoolCall();
        [UnmanagedFunctionPointer(CallingConvention.StdCall)] private delegate int IntCall();
        [UnmanagedFunctionPointer(CallingConvention.StdCall)] private delegate IntPtr StringCall();
        [UnmanagedFunctionPointer(CallingConvention.StdCall)] private delegate void VoidCall();
        /// <summary>
        /// With CharSet.Ansi each string argument is marshalled as a null-terminated ANSI copy that
        /// lives only for the duration of the call.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Ansi)] private delegate IntPtr StringStringCall(string arg);
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Ansi)] private delegate bool BoolStringCall(string arg);
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Ansi)] private delegate bool BoolStringStringCall(string arg1, string arg2);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)] private delegate int IntIntCall(int arg);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)] private delegate IntPtr StringIntCall(int arg);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)] private delegate void VoidIntCall(int arg);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)] private delegate float FloatIntIntCall(int arg1, int arg2);

        /// <summary>
        /// Passed unchanged to LoadLibrary on Windows; elsewhere only its file name without
        /// extension is used to build the .so name.
        /// </summary>
        private readonly string _libraryName;
        /// <summary>
        /// Export name to resolved delegate, filled lazily by Entry; the dictionary is also the
        /// lock that serialises lookups and the library load.
        /// </summary>
        private readonly Dictionary<string, Delegate> _entryPoints = new Dictionary<string, Delegate>();
        /// <summary>
        /// Zero until the first Entry call loads the library; once set it is reused and never
        /// released here.
        /// </summary>
        private IntPtr _library;

        /// <summary>
        /// Nothing is loaded here, so a missing library only surfaces as DllNotFoundException on
        /// the first method call.
        /// </summary>
        public XDS4Driver(string libraryName)
        {
            _libraryName = libraryName;
        }

        /// <summary>
        /// Each public method resolves its own export on first use, so a library lacking one export
        /// still serves all the others; calling the missing one throws EntryPointNotFoundException.
        /// </summary>
        public bool Connect() { return Entry<BoolCall>("Connect")(); }
        public bool Disconnect() { return Entry<BoolCall>("Disconnect")(); }
        public bool IsConnected() { return Entry<BoolCall>("IsConnected")(); }
        public string GetLastErrorString() { return Text(Entry<StringCall>("GetLastErrorString")()); }
        public int GetLastErrorCode() { return Entry<IntCall>("GetLastErrorCode")(); }
        public string Execute(string command) { return Text(Entry<StringStringCall>("Execute")(command)); }
        public bool SetOption(string setting, string option) { return Entry<BoolStringStringCall>("SetOption")(setting, option); }
        public string GetSerialNum() { return Text(Entry<StringCall>("GetSerialNum")()); }
        public string GetAvailableSettings() { return Text(Entry<StringCall>("GetAvailableSettings")()); }
        public string GetSettingOptions(string setting) { return Text(Entry<StringStringCall>("GetSettingOptions")(setting)); }

        public string GetCalSteps() { return Text(Entry<StringCall>("GetCalSteps")()); }
        public bool CalibrateStep(string calStep) { return Entry<BoolStringCall>("CalibrateStep")(calStep); }
        public bool GetCalStatus() { return Entry<BoolCall>("GetCalStatus")(); }
        public int GetCalProgress() { return Entry<IntCall>("GetCalProgress")(); }
        public void AbortCalibration() { Entry<VoidCall>("AbortCalibration")(); }

        public bool Measure() { return Entry<BoolCall>("Measure")(); }
        public bool IsDataReady() { return Entry<BoolCall>("IsDataReady")(); }
        public int GetWavelengths() { return Entry<IntCall>("GetWavelengths")(); }
        public int GetAngles() { return Entry<IntCall>("GetAngles")(); }
        /// <summary>
        /// Indexes are passed straight through to the library; there is no range check on this
        /// side.
        /// </summary>
        public int GetWavelengthValue(int index) { return Entry<IntIntCall>("GetWavelengthValue")(index); }
        public float GetSpectralData(int angle, int wavelength) { return Entry<FloatIntIntCall>("GetSpectralData")(angle, wavelength); }
        public string GetAngleValue(int angle) { return Text(Entry<StringIntCall>("GetAngleValue")(angle)); }

        public int GetSampleCount() { return Entry<IntCall>("GetSampleCount")(); }
        public void SetCurrentSample(int sampleIndex) { Entry<VoidIntCall>("SetCurrentSample")(sampleIndex); }
        public float GetSampleData(int angle, int wavelength) { return Entry<FloatIntIntCall>("GetSampleData")(angle, wavelength); }

        // The library owns the strings it returns, so they are copied and never freed here.
        private static string Text(IntPtr text)
        {
            return text == IntPtr.Zero ? null : Marshal.PtrToStringAnsi(text);
        }

        /// <summary>
        /// Entry returns the cached delegate for the name, or resolves the symbol, wraps it as T
        /// and caches it. The cache is keyed by name only, which works because each export name is
        /// requested with exactly one delegate type.
        /// </summary>
        private T Entry<T>(string name) where T : class
        {
            lock (_entryPoints)
            {
                Delegate entry;
                if (!_entryPoints.TryGetValue(name, out entry))
                {
                    // Library is read only from here, inside the lock, so concurrent first calls
                    // cannot load the library twice.
                    IntPtr address = IsWindows ? GetProcAddress(Library, name) : dlsym(Library, name);
                    // Nothing is cached on failure, so a later call of the same method retries the
                    // lookup.
                    if (address == IntPtr.Zero)
                    {
                        throw new EntryPointNotFoundException(string.Format("{0} has no entry point {1}", _libraryName, name));
                    }
                    entry = Marshal.GetDelegateForFunctionPointer(address, typeof(T));
                    _entryPoints[name] = entry;
                }
                // Going through object is required, because C# allows no direct conversion from
                // Delegate to a type parameter constrained only to class.
                return (T)(object)entry;
            }
        }

        /// <summary>
        /// Loads the library on first access and caches the handle. For example, "C:\lib\Ci61.dll"
        /// becomes "libCi61.so", since the directory and extension are both dropped.
        /// </summary>
        private IntPtr Library
        {
            get
            {
                if (_library != IntPtr.Zero)
                {
                    return _library;
                }
                if (IsWindows)
                {
                    _library = LoadLibrary(_libraryName);
                }
                else
                {
                    string unixName = "lib" + Path.GetFileNameWithoutExtension(_libraryName) + ".so";
                    // If the assembly has no directory, the ?? fallback makes Path.Combine return
                    // just the bare .so name, so File.Exists then checks the current directory.
                    string beside = Path.Combine(Path.GetDirectoryName(typeof(XDS4Driver).Assembly.Location) ?? "", unixName);
                    _library = dlopen(File.Exists(beside) ? beside : unixName, RtldNow);
                }
                // On failure _library stays zero, so the next call attempts the load again.
                if (_library == IntPtr.Zero)
                {
                    throw new DllNotFoundException(_libraryName);
                }
                return _library;
            }
        }

        private static bool IsWindows
        {
            get { return Environment.OSVersion.Platform == PlatformID.Win32NT; }
        }

        /// <summary>
        /// RTLD_NOW makes dlopen resolve all symbols immediately, so a library with unresolved
        /// dependencies fails at load rather than at the first call.
        /// </summary>
        private const int RtldNow = 2;

        /// <summary>
        /// SetLastError keeps the Win32 error from a failed load readable through
        /// Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("kernel32", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern IntPtr LoadLibrary(string fileName);

        /// <summary>
        /// GetProcAddress exists only in an ANSI form, which is why the export name is marshalled
        /// as ANSI.
        /// </summary>
        [DllImport("kernel32", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern IntPtr GetProcAddress(IntPtr module, string procName);

        [DllImport("libdl.so.2")]
        private static extern IntPtr dlopen(string fileName, int flags);

        [DllImport("libdl.so.2")]
        private static extern IntPtr dlsym(IntPtr handle, string symbol);
    }
}
