/*
 * Wraps HttpWebRequest in blocking helpers for GET and POST calls with a timeout in seconds, an
 * optional cancel handle, a raw cookie header and a proxy choice. Init sets a process-wide
 * certificate check that every HTTPS connection in the process goes through. The two Req overloads
 * build and send the request, then wait on the response handle and the cancel handle together, so
 * a call returns early on cancel or timeout. Get, GetBytes, Post, VoidCall and JsonCall all go
 * through the byte-array Req and turn any status other than 200 OK into null or false. ToString
 * formats a WebException for logging.
 */
using System;

namespace MilaRo.Common
{
    using System.IO;
    using System.Net;
    using System.Net.Security;
    using System.Net.Cache;
    using System.Threading;
    using System.Text;
    using System.Diagnostics;
    using System.Security.Cryptography.X509Certificates;
    using MilaRo.Common.Diagnostics;

    /// <summary>
    /// All members are static, so calls share no state except the global certificate callback that
    /// Init sets.
    /// </summary>
    public class Http
    {
        private const string TAG = "Http";

        /// <summary>
        /// http initialize
        /// </summary>
        public static void Init()
        {
            //
            // certificate for https, accept only valid certificates
            //
            ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback((sender, certificate, chain, errors) => { return errors == SslPolicyErrors.None; });
        }

        /// <summary>
        /// Determine whether to use proxy to send request.
        /// Method: Auto, only use proxy for DNS name, not use proxy for IP address
        /// </summary>
        /// <param name="url"></param>
        /// <param name="proxyUsage"></param>
        /// <returns></returns>
        public static bool IsUseProxy(string url, ProxyUsage proxyUsage)
        {
            return
                proxyUsage == ProxyUsage.UseSystemProxy
                ||
                (proxyUsage == ProxyUsage.Auto && new Uri(url).HostNameType != UriHostNameType.IPv4);
        }

        /// <summary>
        /// only send a http request, response will return by invoker.
        /// </summary>
        /// <param name="url"></param>
        /// <param name="method"></param>
        /// <param name="body"></param>
        /// <param name="timeOut">timeout in second, default is 15 minutes </param>
        /// <param name="httpCookie"></param>
        /// <param name="cancelRequested"></param>
        /// <param name="contentType"></param>
        /// <param name="proxyUsage"></param>
        /// <returns>recieved http response.</returns>
        public static HttpWebResponse Req(string url, string method, byte[] body, int timeOut = Consts.HTTP_REQUEST_TIMEOUT/*seconds */, string httpCookie = null,
                                            WaitHandle cancelRequested = null,
                                            string contentType = null,
                                            ProxyUsage proxyUsage = ProxyUsage.Auto)
        {
            // The body is only decoded to UTF-8 text when debug logging is on, so the decoding is
            // skipped otherwise.
            if (Logger.IsD)
            {
                Logger.D(TAG, "Req(" + url + "," + timeOut + ") Body:\n" + (body != null ? Encoding.UTF8.GetString(body) : ""));
            }

            HttpWebResponse resp = null;
            HttpWebRequest req = null;
            try
            {
                // A malformed url throws here; the catch blocks below log the error and rethrow it
                // to the caller.
                req = (HttpWebRequest)HttpWebRequest.Create(url);

                #region Proxy
                if (IsUseProxy(url, proxyUsage))
                {
                    // The system proxy is used with the current user's default credentials, so
                    // authenticating proxies work without app setup.
                    req.Proxy = WebRequest.GetSystemWebProxy();
                    req.UseDefaultCredentials = true;
                }
                else
                {
                    //DO NOT use proxy as App code donnot setup.
                    req.Proxy = null;
                }
                #endregion

                #region cookie
                //Cookie
                if (!string.IsNullOrEmpty(httpCookie))
                {
                    // The cookie string is sent verbatim as the whole Cookie header, so the caller
                    // must pass it already formatted.
                    req.Headers[HttpRequestHeader.Cookie] = httpCookie;
                }
                #endregion

                #region http method
                req.Method = method;
                //默认json格式数据请求
                if (!string.IsNullOrEmpty(contentType))
                {
                    req.ContentType = contentType;
                }
                else if (method == "POST")
                {
                    req.ContentType = "application/jsonrequest;charset=utf-8";
                }
                #endregion

                #region post
                if (body != null)
                {
                    // The body must be written and the stream closed before BeginGetResponse. An
                    // empty array still opens the stream and sends a zero-length body, while null
                    // sends nothing.
                    Stream stream = req.GetRequestStream();
                    stream.Write(body, 0, body.Length);
                    stream.Close();
                }
                #endregion

                #region response
                //
                //handle timeout
                //
                IAsyncResult async = req.BeginGetResponse(null, null);
                // Slot 0 is always the response, so WaitAny returning 0 means the response is
                // ready. Returning 1 means cancel was signalled, and WaitTimeout means the time
                // ran out.
                WaitHandle[] handles = null;
                if (cancelRequested != null)
                    handles = new WaitHandle[] { async.AsyncWaitHandle, cancelRequested };
                else
                    handles = new WaitHandle[] { async.AsyncWaitHandle };
                // The timeout is converted from seconds to milliseconds, so 30 becomes 30000. A
                // timeOut of 0 returns at once and aborts unless the response has already
                // completed.
                if (WaitHandle.WaitAny(handles, timeOut * 1000) == 0)
                {
                    // For HttpWebRequest, EndGetResponse throws a WebException with ProtocolError
                    // on 4xx and 5xx statuses, so only success and redirect codes reach resp.
                    resp = (HttpWebResponse)req.EndGetResponse(async);
                }
                else
                {
                    // Cancel and timeout both land here and both raise the same Timeout exception,
                    // so the caller cannot tell them apart.
                    Logger.W("Http.Req", "Time out Request: url :" + url);
                    //
                    // wait time out
                    // 
                    req.Abort();
                    throw new WebException("timeout", WebExceptionStatus.Timeout);
                }
                #endregion
            }
            catch (WebException e)
            {
                // The exception is logged and then rethrown; nothing is swallowed.
                Logger.W(TAG, e.ToString());
                throw e;
            }
            catch (Exception e)
            {
                Logger.W(TAG, "Error: " + e.Message);
                throw e;
            }
            // Reached only when the response arrived, so resp is non-null here and the caller owns
            // it and must close it.
            return resp;
        }

        public class Response
        {
            public WebExceptionStatus WebStatus;
            public HttpStatusCode HttpStatus;
            public string HttpBody;
        }

        public enum ProxyUsage
        {
            Auto = 0,
            UseSystemProxy = 1,
            Disable = 2,
        }

        /// <summary>
        /// Have to call response .Close()
        /// </summary>
        public static HttpWebResponse Req(string url, string method, Stream streamWithRequest, int offset, int size,
                                            int timeOut = Consts.HTTP_REQUEST_TIMEOUT/*seconds */, string httpCookie = null, string contentType = null, WaitHandle cancelRequested = null,
                                            ProxyUsage proxyUsage = ProxyUsage.Auto)
        {
            if (Logger.IsD)
            {
                // The body is not logged here because it comes from a stream that can only be read
                // once.
                Logger.D(TAG, "Req(" + url + "," + timeOut + ")");
            }

            HttpWebResponse resp = null;
            HttpWebRequest req = null;
            try
            {
                req = (HttpWebRequest)HttpWebRequest.Create(url);

                #region Proxy
                if (IsUseProxy(url, proxyUsage))
                {
                    req.Proxy = WebRequest.GetSystemWebProxy();
                    req.UseDefaultCredentials = true;
                }
                else
                {
                    //DO NOT use proxy as App code donnot setup.
                    req.Proxy = null;
                }
                #endregion

                #region http method
                req.Method = method;
                #endregion

                #region cookie
                //Cookie
                if (!string.IsNullOrEmpty(httpCookie))
                {
                    req.Headers[HttpRequestHeader.Cookie] = httpCookie;
                }
                //默认json格式数据请求
                if (!string.IsNullOrEmpty(contentType))
                {
                    req.ContentType = contentType;
                }
                else if (method == "POST")
                {
                    req.ContentType = "application/jsonrequest;charset=utf-8";
                }
                #endregion


                #region post
                // Stream.Length needs a seekable stream. If Length is below offset + size, no body
                // is written, but the request is still sent.
                if (streamWithRequest != null
                    &&
                    (streamWithRequest.Length >= offset + size)) //have enough data to transfer
                {
                    //
                    // write data
                    //
                    byte[] datas = new byte[16384];

                    // Reading starts at the stream's current position, and offset only enters the
                    // length check, so the caller must position the stream first. Because the
                    // check above passed, left equals size. For example, Length 100000, offset 0
                    // and size 40000 send chunks of 16384, 16384 and 7232 bytes.
                    long left = Math.Min(streamWithRequest.Length - offset, size);
                    while (left > 0)
                    {
                        Stream requestStream = req.GetRequestStream();
                        long n = left > datas.Length ? datas.Length : left;
                        long read = streamWithRequest.Read(datas, 0, (int)n);
                        // If the source stream runs dry before size bytes are read,
                        // EndOfStreamException is thrown, then logged and rethrown by the generic
                        // catch.
                        if (read == 0) throw new EndOfStreamException();
                        requestStream.Write(datas, 0, (int)read);

                        left -= read;
                    }
                }
                #endregion

                #region Get Response
                //
                //handle timeout manually
                //
                IAsyncResult async = req.BeginGetResponse(null, null);
                WaitHandle[] handles = null;
                if (cancelRequested != null)
                    handles = new WaitHandle[] { async.AsyncWaitHandle, cancelRequested };
                else
                    handles = new WaitHandle[] { async.AsyncWaitHandle };
                // This uses the same wait as the byte-array overload: index 0 means the response
                // arrived, and a cancel signal or timeout falls through to the abort.
                if (WaitHandle.WaitAny(handles, timeOut * 1000) == 0)
                {
                    resp = (HttpWebResponse)req.EndGetResponse(async);

                    if (Logger.IsD)
                    {
                        // The status is logged as its numeric value, for example 200.
                        Logger.D(TAG, string.Format("Req reult: {0} url : {1}", (int)resp.StatusCode, url));
                    }
                }
                else
                {
                    // Unlike the byte-array overload, a timeout or cancel here aborts and returns
                    // null instead of throwing, so callers must check for null.
                    Logger.W("Http.Req", "Time out Request: url :" + url);
                    //
                    // wait time out
                    // 
                    req.Abort();
                }
                #endregion
            }
            catch (WebException e)
            {
                Logger.W(TAG, string.Format("url: {0}\n Exception: {1}", url, e.ToString()));
                throw e;
            }
            catch (Exception e)
            {
                Logger.W(TAG, "Error: " + e.Message);
                throw e;
            }
            return resp;
        }

        /// <summary>
        /// read the complete body text from http call
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static string Get(string url, int timeOut = Consts.HTTP_REQUEST_TIMEOUT, string cookie = null, WaitHandle cancelRequested = null)
        {
            // The using block disposes the response on every return path. Exceptions from Req,
            // including timeouts and 4xx or 5xx errors, pass through to the caller.
            using (HttpWebResponse response = Http.Req(url, "GET", null, timeOut, cookie, cancelRequested))
            {
                if (response == null)
                {
                    return null;
                }
                // Only 200 counts as success, so a 204 or a followed redirect ending in another
                // 2xx code returns null.
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    Logger.W(TAG, "Rsp(" + url + "," + timeOut + ") rsp.StatusCode:\n" + response.StatusCode);
                    return null;
                }

                Stream reader = response.GetResponseStream();
                // The body is always decoded as UTF-8, whatever charset the response declares.
                StreamReader rd = new StreamReader(reader, Encoding.UTF8);
                string rsp = rd.ReadToEnd();
                response.Close();

                if (Logger.IsD)
                {
                    Logger.D(TAG, "Rsp(" + url + "," + timeOut + ") Body:\n" + rsp);
                }
                return rsp;
            }
        }

        public static byte[] GetBytes(string url, int timeOut = Consts.HTTP_REQUEST_TIMEOUT, string cookie = null, WaitHandle cancelRequested = null)
        {
            using (HttpWebResponse response = Http.Req(url, "GET", null, timeOut, cookie, cancelRequested))
            {
                if (response == null)
                {
                    return null;
                }

                if (response.StatusCode != HttpStatusCode.OK)
                {
                    return null;
                }

                Stream reader = response.GetResponseStream();
                byte[] buffer = new byte[4096];
                MemoryStream result = new MemoryStream();
                int length = 0;
                while (true)
                {
                    // Cancel is polled without blocking before each chunk, so a cancel during the
                    // download returns null and drops the partial data.
                    if (cancelRequested != null && cancelRequested.WaitOne(0))
                    {
                        return null;
                    }

                    // Read returns 0 at the end of the body. Writing zero bytes does nothing, and
                    // the check below then ends the loop.
                    length = reader.Read(buffer, 0, buffer.Length);
                    result.Write(buffer, 0, length);

                    if (length == 0)
                    {
                        break;
                    }
                }
                // ContentLength is -1 when the server sends no Content-Length header, so this
                // comparison is false for such responses.
                Verify.IsTrue(result.Length == response.ContentLength);
                reader.Close();
                response.Close();
                return result.ToArray();
            }
        }
        /// <summary>
        /// read the complete body text from http call
        /// </summary>
        /// <param name="url"></param>
        /// <param name="httpCookie">cookie from server.</param>
        /// <returns></returns>
        public static string Get(string url, out string httpCookie, int timeOut = Consts.HTTP_REQUEST_TIMEOUT, WaitHandle cancelRequested = null)
        {
            // The out value is set first so it is defined when the method returns null for a
            // non-OK status.
            httpCookie = String.Empty;

            using (HttpWebResponse response = Http.Req(url, "GET", null, timeOut, null, cancelRequested))
            {
                if (response == null)
                {
                    return null;
                }
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    return null;
                }

                // This is the raw Set-Cookie header string, or null when the response has none. It
                // is not parsed into individual cookies.
                httpCookie = response.Headers[HttpResponseHeader.SetCookie];

                Stream reader = response.GetResponseStream();
                StreamReader rd = new StreamReader(reader, Encoding.UTF8);
                string body = rd.ReadToEnd();
                response.Close();


                if (Logger.IsD)
                {
                    Logger.D(TAG, "Rsp(" + url + "," + timeOut + ")Body:\n" + body);
                }

                return body;
            }
        }

        /// <summary>
        /// recieve response of post message
        /// </summary>
        /// <returns></returns>
        public static string Post(string url, string body, int timeOut = Consts.HTTP_REQUEST_TIMEOUT, string cookie = null, WaitHandle cancelRequested = null)
        {
            // A null body becomes a null byte array, so the POST is sent with no body but still
            // gets the default JSON content type.
            return Post(url, (body != null ? Encoding.UTF8.GetBytes(body) : null), timeOut, cookie, cancelRequested);
        }
        public static string Post(string url, byte[] bytes, int timeOut = Consts.HTTP_REQUEST_TIMEOUT, string cookie = null, WaitHandle cancelRequested = null)
        {
            // No contentType is passed, so the byte-array Req applies its default POST content
            // type.
            using (HttpWebResponse response = Http.Req(url, "POST", bytes, timeOut, cookie, cancelRequested))
            {
                if (response == null)
                {
                    return null;
                }
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    return null;
                }

                Stream reader = response.GetResponseStream();
                StreamReader rd = new StreamReader(reader, Encoding.UTF8);
                string body = rd.ReadToEnd();
                response.Close();

                if (Logger.IsD)
                {
                    Logger.D(TAG, "Rsp(" + url + "," + timeOut + ")Body:\n" + body);
                }

                return body;
            }
        }


        /// <summary>
        /// call get with timeout, and make no result.
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static bool VoidCall(string url, int timeOut = Consts.HTTP_REQUEST_TIMEOUT/*seconds*/, string httpCookie = null, WaitHandle cancelRequested = null)
        {
            // Only 200 gives true. Error statuses throw from Req rather than returning false, and
            // a timeout or cancel throws as well.
            using (HttpWebResponse response = Http.Req(url, "GET", null, timeOut, httpCookie, cancelRequested))
            {
                if (response != null)
                {
                    bool b = response.StatusCode == HttpStatusCode.OK;
                    response.Close();

                    return b;
                }
            }
            return false;
        }

        /// <summary>
        /// call get with timeout
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static T JsonCall<T>(string url, int timeOut = Consts.HTTP_REQUEST_TIMEOUT/*seconds*/, string httpCooike = null, WaitHandle cancelRequested = null)
            where T : new()
        {
            // A null result from Get becomes default(T), which is null for a class T and a zeroed
            // value for a struct T.
            string json = Get(url, timeOut, httpCooike, cancelRequested);
            if (json == null)
            {
                return default(T);
            }
            return JsonUtilities.ReadJson<T>(json);
        }


        /// <summary>
        /// AppendFormat adds no line break, so the status, code and description follow each other
        /// on one line after the message.
        /// </summary>
        public static string ToString(WebException we)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(we.Message);
            sb.AppendFormat("Status: {0}", we.Status.ToString());
            if (we.Status == WebExceptionStatus.ProtocolError)
            {
                // With ProtocolError, the exception's Response is the server's HttpWebResponse,
                // which carries the status code and description.
                sb.AppendFormat("Status Code : {0}", ((HttpWebResponse)we.Response).StatusCode);
                sb.AppendFormat("Status Description : {0}", ((HttpWebResponse)we.Response).StatusDescription);
            }
            return sb.ToString();
        }
    }

}
