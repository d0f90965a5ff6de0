namespace MilaRo.Common
{
    using System;
    using System.Net;
    using System.Net.Cache;
    /// <summary>
    /// Extended class for timed out problem
    /// </summary>
    public class WebClientEx : WebClient
    {
        protected override WebRequest GetWebRequest(Uri address)
        {
            // The base class returns an HttpWebRequest only for http and https, so other schemes
            // make req null here.
            HttpWebRequest req = base.GetWebRequest(address) as HttpWebRequest;

            // -1 is Timeout.Infinite, so requests made through this client never time out on their
            // own.
            req.Timeout = -1;
            req.CachePolicy = new RequestCachePolicy(RequestCacheLevel.NoCacheNoStore);
            // Uploads go straight to the connection instead of being held in memory first.
            req.AllowWriteStreamBuffering = false; //Close WebClient buffer

            // Other hosts keep WebClient's default proxy; there is no ProxyUsage choice here.
            if (address.HostNameType == UriHostNameType.IPv4)
            {
                req.Proxy = null; //DO NOT use proxy if domain is IP
            }

            return req;
        }
    }
}
