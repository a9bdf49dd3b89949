/*
 * Exposes the usbconnect.dll port functions through virtual instance methods that forward each
 * call unchanged, so a subclass can replace the native layer.
 */
using System.Runtime.InteropServices;

namespace InstrumentDrivers.UsbConnect
{
   public class AlraLioUsbWrapper
    {
        /// <summary>
        /// Nothing is thrown here; a false result is passed back to the caller unchanged.
        /// </summary>
        public virtual bool OpenPort(string pid)
        {
            return AlraLioUsb.OpenPort(pid);
        }
        public virtual bool ClosePort()
        {
            return AlraLioUsb.ClosePort();
        }
        public virtual bool IsOpen()
        {
            return AlraLioUsb.IsOpen();
        }
        /// <summary>
        /// The timeout and the reply string are handled entirely by the native function; this
        /// method adds no checks.
        /// </summary>
        public virtual string SendCommand(string cmd, int timeout)
        {
            return AlraLioUsb.SendCommand(cmd, timeout);
        }
        public virtual int GetLastUsbError()
        {
            return AlraLioUsb.GetLastUsbError();
        }
        /// <summary>
        /// Forwards to GetLastUsbErrorString, even though the wrapper's member name is shorter.
        /// </summary>
        public virtual string GetLastUsbString()
        {
            return AlraLioUsb.GetLastUsbErrorString();
        }
    }


    class AlraLioUsb
    {
        /// <summary>
        /// These use the default DllImport settings, so strings are marshaled as ANSI and the
        /// platform's default calling convention applies.
        /// </summary>
        [DllImport("usbconnect.dll")]
        public static extern bool OpenPort(string pid);

        [DllImport("usbconnect.dll")]
        public static extern bool ClosePort();

        [DllImport("usbconnect.dll")]
        public static extern bool IsOpen();

        [DllImport("usbconnect.dll")]
        public static extern string SendCommand(string cmd, int timeout);

        [DllImport("usbconnect.dll")]
        public static extern int GetLastUsbError();

        [DllImport("usbconnect.dll")]
        public static extern string GetLastUsbErrorString();
    }
}
