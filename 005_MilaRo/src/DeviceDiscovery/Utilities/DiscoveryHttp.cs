/*
 * Sends HTTP GET and POST requests through Http.Req and returns the response body as a UTF-8
 * string, or null when there is no response or the status is not 200. The Cloud* and Device* entry
 * points differ in the proxy usage they pass down: CloudTraffic or DeviceTraffic. Every entry
 * point ends in Get or the private Post, which share the same check, read, close and debug-log
 * sequence. Timeouts default to 300, and an optional WaitHandle is passed through unchanged so
 * callers can cancel a request.
 */
namespace MilaRo.DeviceDiscovery.Utilities
{
    using System.IO;
    using System.Text;
    using System.Net;
    using System.Threading;

    using MilaRo.Common;
    using MilaRo.Common.Diagnostics;

    public class DiscoveryHttp
    {
        public static string CloudGet(string url, int timeOut = 300,
            string httpCookie = null, WaitHandle cancelRequested = null)
        {
            // Sends the request through Get with the cloud proxy setting.
            return Get(url, timeOut, httpCookie, "application/x-www-form-urlencoded", cancelRequested, Http.ProxyUsage.CloudTraffic);
        }

        public static string CloudPost(string url, WaitHandle cancelRequested)
        {
            // Convenience overload that sends no body, with the default timeout of 300 and no
            // cookie.
            return CloudPost(url, null, 300, null, cancelRequested);
        }

        /// <summary>
        /// Same as the overload above, but with a caller-supplied body.
        /// </summary>
        public static string CloudPost(string url, string body, WaitHandle cancelRequested)
        {
            return CloudPost(url, body, 300, null, cancelRequested);
        }

        public static string CloudPost(string url, string body = null,
            int timeOut = 300, string httpCookie = null, WaitHandle cancelRequested = null)
        {
            return Post(url, body, timeOut, httpCookie, cancelRequested, Http.ProxyUsage.CloudTraffic);
        }

        public static string DeviceGet(string url, int timeOut = 300,
            string httpCookie = null, WaitHandle cancelRequested = null)
        {
            // Device traffic uses the device proxy setting and passes a null content type into
            // Get.
            return Get(url, timeOut, httpCookie, null, cancelRequested, Http.ProxyUsage.DeviceTraffic);
        }

        public static string DevicePost(string url, string body = null,
            int timeOut = 300, string httpCookie = null, WaitHandle cancelRequested = null)
        {
            return Post(url, body, timeOut, httpCookie, cancelRequested, Http.ProxyUsage.DeviceTraffic);
        }

        public static string Get(string url, int timeOut = 300, string httpCookie = null,
            string contentType = null, WaitHandle cancelRequested = null, Http.ProxyUsage proxyUsage = Http.ProxyUsage.None)
        {
            // A GET carries no body, so null is passed for the payload. The cancellation handle
            // and proxy usage are forwarded as given.
            HttpWebResponse response = Http.Req(url, "GET", null, timeOut, httpCookie, cancelRequested,
                "application/x-www-form-urlencoded", proxyUsage);
                       
            // A missing response gives null, so callers cannot tell it apart from a non-OK status
            // below.
            if (response == null)
            {
                return null;
            }

            // Any status other than 200, including other 2xx codes such as 204, counts as failure.
            // The response is closed before returning so its connection is released.
            if (response.StatusCode != HttpStatusCode.OK)
            {
                response.Close();
                return null;
            }

            Stream resStream = response.GetResponseStream();
            // The body is decoded as UTF-8 whatever charset the server declares.
            StreamReader readStream = new StreamReader(resStream, Encoding.UTF8);
            string content = readStream.ReadToEnd();
            // The response is closed only after the whole body has been read into memory.
            response.Close();

            // The full body is logged only when debug logging is on; the IsD check avoids building
            // the string otherwise.
            if(Logger.IsD) Logger.D("Http", "Rsp(" + url + "," + timeOut.ToString() + ")Body:\n" + content);
            
            return content;
        }

        private static string Post(string url, string body = null,
            int timeOut = 300, string httpCookie = null, WaitHandle cancelRequested = null, 
            Http.ProxyUsage proxyUsage = Http.ProxyUsage.None)
        {
            // A null body is passed as a null payload rather than an empty array; otherwise the
            // text is encoded as UTF-8 bytes.
            HttpWebResponse response = Http.Req(url, "POST", body!=null?Encoding.UTF8.GetBytes(body):null, timeOut, httpCookie,
                cancelRequested, "application/x-www-form-urlencoded", proxyUsage);

            if (response == null)
            {
                return null;
            }

            // Same failure rule as Get: anything but 200 closes the response and yields null.
            if (response.StatusCode != HttpStatusCode.OK)
            {
                response.Close();
                return null;
            }

            Stream resStream = response.GetResponseStream();
            StreamReader readStream = new StreamReader(resStream, Encoding.UTF8);
            string content = readStream.ReadToEnd();
            response.Close();
                        
            if(Logger.IsD) Logger.D("Http", "Rsp(" + url + "," + timeOut.ToString() + ")Body:\n" + content);

            return content;
        }
    }


}
