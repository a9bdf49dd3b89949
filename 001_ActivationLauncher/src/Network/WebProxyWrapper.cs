using System;
using System.Net;
using Microsoft.Win32;

namespace SoldaTix.Network
{
    /// <summary>
    /// The system's proxy settings: the proxy configured for an address, and the automatic
    /// configuration (PAC) script address set in the Internet settings, if any. UseProxy and
    /// Credentials change the process's default proxy, which every later web request (the
    /// registration upload too) goes through.
    /// </summary>
    public interface IWebProxyWrapper
    {
        /// <summary>
        /// The proxy for the destination, or null when the system goes direct.
        /// </summary>
        Uri GetProxy(Uri destination);

        string AutoConfigUrl { get; }

        void UseProxy(Uri proxy);

        ICredentials Credentials { set; }
    }

    public class WebProxyWrapper : IWebProxyWrapper
    {
        private const string InternetSettingsKey = @"Software\Microsoft\Windows\CurrentVersion\Internet Settings";

        public Uri GetProxy(Uri destination)
        {
            IWebProxy proxy = WebRequest.GetSystemWebProxy();
            if (proxy == null || proxy.IsBypassed(destination))
                return null;

            Uri proxyUri = proxy.GetProxy(destination);
            return proxyUri == null || proxyUri == destination ? null : proxyUri;
        }

        public string AutoConfigUrl
        {
            get
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(InternetSettingsKey))
                {
                    return key == null ? null : key.GetValue("AutoConfigURL") as string;
                }
            }
        }

        public void UseProxy(Uri proxy)
        {
            WebRequest.DefaultWebProxy = new WebProxy(proxy);
        }

        public ICredentials Credentials
        {
            set
            {
                if (WebRequest.DefaultWebProxy != null)
                    WebRequest.DefaultWebProxy.Credentials = value;
            }
        }
    }
}
