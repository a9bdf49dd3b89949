using System;
using System.Net;

namespace SoldaTix.Network
{
    /// <summary>
    /// Creates the web requests the connection check sends.
    /// </summary>
    public interface INetworkFactory
    {
        WebRequest CreateRequest(Uri address);
    }

    public class NetworkFactory : INetworkFactory
    {
        public WebRequest CreateRequest(Uri address)
        {
            return WebRequest.Create(address);
        }
    }
}
