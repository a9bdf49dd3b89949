using System.Runtime.InteropServices;

namespace AlraLio.Retail
{
    /// <summary>
    /// The ActiveX "safe for scripting" interface, in the shape MRPrinter implements.
    /// </summary>
    [ComImport]
    [Guid("CB5BDC81-93C1-11CF-8F20-00805F2CD064")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IObjectSafety
    {
        void GetInterfaceSafetyOptions(int riid, ref int pdwSupportedOptions, ref int pdwEnabledOptions);
        void SetInterfaceSafetyOptions(int riid, int dwOptionsSetMask, int dwEnabledOptions);
    }
}
