using System;
using System.Net;

namespace WindowsClientBRARIVEL.Services
{
    /// <summary>
    /// Sends every request through the proxy at ProxyURL, with its Credentials.
    /// </summary>
    public class RPLWebProxy : IWebProxy
    {
        public string ProxyURL { get; set; }

        public ICredentials Credentials { get; set; }

        public Uri GetProxy(Uri destination)
        {
            return new Uri(ProxyURL);
        }

        public bool IsBypassed(Uri host)
        {
            return false;
        }
    }
}
