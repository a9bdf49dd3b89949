/*
 * Decides whether an address can be reached by sending real web requests in a loop. The proxy is
 * chosen once, before the loop. Each pass then builds a new request with the credentials model's
 * current credentials, so credentials typed at the prompt go out with the next pass. The loop ends
 * on any HTTP response, on a failure that brings no response, or when the prompt is cancelled.
 */
using System;
using System.Net;
using log4net;
using SoldaTix.Utility;

namespace SoldaTix.Network
{
    /// <summary>
    /// Checks that a web address can be reached, through the proxy the system or its PAC script
    /// names, asking the user for proxy credentials when the proxy wants them.
    /// </summary>
    public interface INetworkConnVerifier
    {
        bool VerifyConnection(string address);
    }

    public class NetworkConnVerifier : INetworkConnVerifier
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(NetworkConnVerifier));

        /// <summary>
        /// Each attempt waits at most 30 seconds for a response.
        /// </summary>
        private const int TimeoutMs = 30000;
        private const string Caption = "Proxy server";
        private const string MessageWithRealm = "The proxy server {0} asks for a user name and password for {1}.";
        private const string Message = "The proxy server {0} asks for a user name and password.";

        private readonly INetworkFactory _networkFactory;
        private readonly INetworkCredentialsModel _networkCredentialsModel;
        private readonly ICredentialsDialogShower _credentialsDialogShower;
        private readonly IProxyServerModel _proxyServerModel;

        public NetworkConnVerifier(INetworkFactory networkFactory, INetworkCredentialsModel networkCredentialsModel,
            ICredentialsDialogShower credentialsDialogShower, IProxyServerModel proxyServerModel)
        {
            _networkFactory = networkFactory;
            _networkCredentialsModel = networkCredentialsModel;
            _credentialsDialogShower = credentialsDialogShower;
            _proxyServerModel = proxyServerModel;
        }

        /// <summary>
        /// True when the server answers at all (any HTTP status). A proxy's 407 brings up the
        /// credentials prompt and the request is sent again with what the user typed; cancelling
        /// the prompt gives false.
        /// </summary>
        public bool VerifyConnection(string address)
        {
            // A malformed or null address throws here, before any request is made, and the
            // exception reaches the caller.
            var destination = new Uri(address);
            Uri proxy = _proxyServerModel.GetProxyServer(destination);

            while (true)
            {
                // A new request is built on every pass because a sent WebRequest cannot be sent
                // again.
                WebRequest request = _networkFactory.CreateRequest(destination);
                request.Timeout = TimeoutMs;
                if (proxy != null)
                {
                    request.Proxy = new WebProxy(proxy) { Credentials = _networkCredentialsModel.Credentials };
                }

                try
                {
                    using (request.GetResponse())
                    {
                        return true;
                    }
                }
                catch (WebException ex)
                {
                    var response = ex.Response as HttpWebResponse;
                    // With no HTTP response, neither the server nor a proxy answered, as with a
                    // failed name lookup or the timeout.
                    if (response == null)
                    {
                        Log.Error("Could not reach " + address, ex);
                        return false;
                    }

                    using (response)
                    {
                        // Any other status, such as 404 or 500, still shows that the server
                        // answered. A 407 leads to the prompt only when a proxy was set on the
                        // request.
                        if (response.StatusCode != HttpStatusCode.ProxyAuthenticationRequired || proxy == null)
                            return true;

                        // After new credentials are stored the loop sends again, so wrong ones
                        // bring the prompt back until the user cancels or the proxy accepts them.
                        if (!AskForCredentials(proxy, response.Headers["Proxy-Authenticate"]))
                            return false;
                    }
                }
            }
        }

        private bool AskForCredentials(Uri proxy, string authenticateHeader)
        {
            string realm = StringUtils.Between(authenticateHeader, "realm=\"", "\"");
            string message = string.IsNullOrEmpty(realm)
                ? _credentialsDialogShower.FormatMessage(Message, proxy.Host)
                : _credentialsDialogShower.FormatMessage(MessageWithRealm, proxy.Host, realm);

            // The prompt opens with the last user name typed, which is null until credentials are
            // first set.
            string userName = _networkCredentialsModel.UserName;
            string password;
            bool? result = _credentialsDialogShower.ShowDialog(_credentialsDialogShower.CheckTarget(proxy.Authority),
                _credentialsDialogShower.CheckCaption(Caption), message, ref userName, out password);
            // Both false and null count as a cancel.
            if (result != true)
                return false;

            // The credentials model also hands these to the process's default proxy, so later
            // requests use them as well.
            _networkCredentialsModel.SetCredentials(userName, password);
            return true;
        }
    }
}
