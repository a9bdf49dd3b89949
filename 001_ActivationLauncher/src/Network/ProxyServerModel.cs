using System;
using System.Net;
using log4net;

namespace SoldaTix.Network
{
    /// <summary>
    /// Finds the proxy for an address: the one the system names, else the first proxy of the
    /// automatic configuration (PAC) script set in the Internet settings, which then becomes the
    /// process's default proxy.
    /// </summary>
    public interface IProxyServerModel
    {
        /// <summary>
        /// The proxy for the destination, or null to go direct.
        /// </summary>
        Uri GetProxyServer(Uri destination);
    }

    public class ProxyServerModel : IProxyServerModel
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(ProxyServerModel));

        private readonly ProxyPacParser _proxyPacParser;
        private readonly IWebProxyWrapper _webProxyWrapper;

        public ProxyServerModel(ProxyPacParser proxyPacParser, IWebProxyWrapper webProxyWrapper)
        {
            _proxyPacParser = proxyPacParser;
            _webProxyWrapper = webProxyWrapper;
        }

        public Uri GetProxyServer(Uri destination)
        {
            Uri proxy = _webProxyWrapper.GetProxy(destination);
            if (proxy != null)
                return proxy;

            string pacUrl = _webProxyWrapper.AutoConfigUrl;
            if (string.IsNullOrEmpty(pacUrl))
                return null;

            try
            {
                using (var client = new WebClient { Proxy = null })
                {
                    proxy = _proxyPacParser.GetFirstProxy(client.DownloadString(pacUrl));
                }
                if (proxy != null)
                {
                    _webProxyWrapper.UseProxy(proxy);
                }
            }
            catch (Exception ex)
            {
                Log.Error("Could not read the proxy script " + pacUrl, ex);
            }
            return proxy;
        }
    }

    /// <summary>
    /// Reads the proxies a PAC script returns ("PROXY host:port; DIRECT").
    /// </summary>
    public class ProxyPacParser
    {
        private const string ProxyKeyword = "PROXY ";

        /// <summary>
        /// The first "PROXY host:port" entry of the script, or null when it names none.
        /// </summary>
        public Uri GetFirstProxy(string script)
        {
            if (script == null)
                return null;

            int start = script.IndexOf(ProxyKeyword, StringComparison.OrdinalIgnoreCase);
            if (start < 0)
                return null;

            start += ProxyKeyword.Length;
            int end = script.IndexOfAny(new[] { ';', '"', '\'', ' ', '\r', '\n' }, start);
            string hostAndPort = (end < 0 ? script.Substring(start) : script.Substring(start, end - start)).Trim();

            Uri proxy;
            return Uri.TryCreate("http://" + hostAndPort, UriKind.Absolute, out proxy) ? proxy : null;
        }
    }
}
