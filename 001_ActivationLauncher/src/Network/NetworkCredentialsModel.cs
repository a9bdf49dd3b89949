using System.Net;

namespace SoldaTix.Network
{
    /// <summary>
    /// The credentials sent to the proxy: the user's Windows login until the user types others,
    /// which then also go with the process's default proxy.
    /// </summary>
    public interface INetworkCredentialsModel
    {
        string UserName { get; }
        ICredentials Credentials { get; }
        void SetCredentials(string userName, string password);
    }

    public class NetworkCredentialsModel : INetworkCredentialsModel
    {
        private readonly IWebProxyWrapper _webProxyWrapper;

        public NetworkCredentialsModel(IWebProxyWrapper webProxyWrapper)
        {
            _webProxyWrapper = webProxyWrapper;
            Credentials = CredentialCache.DefaultCredentials;
        }

        public string UserName { get; private set; }

        public ICredentials Credentials { get; private set; }

        public void SetCredentials(string userName, string password)
        {
            UserName = userName;
            Credentials = new NetworkCredential(userName, password);
            _webProxyWrapper.Credentials = Credentials;
        }
    }
}
