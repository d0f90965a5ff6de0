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
    /// Static wrappers over HttpWebRequest. Both Req overloads choose the proxy, set the cookie and
    /// content type, send the body, then wait for the response with a manual timeout and an
    /// optional cancel handle. The caller owns the returned response and must close it.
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
            // Auto uses the proxy for DNS names and IPv6 literals; only IPv4 literals go direct.
            // Disable never uses it. new Uri throws for a null, relative or malformed url.
            bool isUseProxy =
                proxyUsage == ProxyUsage.UseSystemProxy
                ||
                (proxyUsage == ProxyUsage.Auto && new Uri(url).HostNameType != UriHostNameType.IPv4);

            return isUseProxy;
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
        public static HttpWebResponse Req(string url, string method, byte[] body, int timeOut = 900/*seconds */, string httpCookie = null,
                                            WaitHandle cancelRequested = null,
                                            string contentType = null,
                                            ProxyUsage proxyUsage = ProxyUsage.Auto)
        {
            if (Logger.IsD)
            {
                Logger.D(TAG, "Req(" + url + "," + timeOut + ") Body:\n" + (body != null ? Encoding.UTF8.GetString(body) : ""));
            }

            HttpWebResponse resp = null;
            HttpWebRequest req = null;
            try
            {
                req = (HttpWebRequest)HttpWebRequest.Create(url);

                #region Proxy
                // UseDefaultCredentials lets the system proxy authenticate with the logged-on
                // user's credentials.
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

                #region cookie
                //Cookie
                if (!string.IsNullOrEmpty(httpCookie))
                {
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
                    // Applied only when no contentType is given and the method is exactly "POST"
                    // (case-sensitive). Other methods get no Content-Type.
                    req.ContentType = "application/jsonrequest;charset=utf-8";
                }
                #endregion

                #region post
                // The body is written synchronously before BeginGetResponse. This write is bounded
                // by the request's own Timeout, not by timeOut. A null body writes nothing.
                if (body != null)
                {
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
                WaitHandle[] handles = null;
                if (cancelRequested != null)
                    handles = new WaitHandle[] { async.AsyncWaitHandle, cancelRequested };
                else
                    handles = new WaitHandle[] { async.AsyncWaitHandle };
                // WaitAny returns 0 only when the response has arrived. Index 1 (cancelRequested)
                // and WaitTimeout both go to the abort branch, so a cancel is also reported as a
                // Timeout WebException. HttpWebRequest.Timeout does not apply to BeginGetResponse,
                // so this wait is what enforces timeOut. The limit is in milliseconds: the default
                // 900 gives 900000, and timeOut above 2147483 wraps past int.MaxValue.
                if (WaitHandle.WaitAny(handles, timeOut * 1000) == 0)
                {
                    // EndGetResponse throws a WebException with ProtocolError for 4xx and 5xx
                    // replies, so only other status codes come back as a returned response.
                    resp = (HttpWebResponse)req.EndGetResponse(async);
                }
                else
                {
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
                Logger.W(TAG, e.ToString());
                throw e;
            }
            catch (Exception e)
            {
                Logger.W(TAG, "Error: " + e.Message);
                throw e;
            }
            return resp;
        }

        public class Response
        {
            public WebExceptionStatus WebStatus;
            public HttpStatusCode HttpStatus;
            public string HttpBody;
        }

        /// <summary>
        /// Auto is 0, so an unset ProxyUsage value means Auto.
        /// </summary>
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
                                            int timeOut = 900/*seconds */, string httpCookie = null, string contentType = null, WaitHandle cancelRequested = null,
                                            ProxyUsage proxyUsage = ProxyUsage.Auto)
        {
            if (Logger.IsD)
            {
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
                // Stream.Length must be supported, so the stream has to be seekable. When the
                // stream holds fewer than offset + size bytes, nothing is written and the request
                // goes out without a body. Data is read from the stream's current position, and
                // offset only enters this length check, so the caller positions the stream first.
                if (streamWithRequest != null
                    &&
                    (streamWithRequest.Length >= offset + size)) //have enough data to transfer
                {
                    //
                    // write data
                    //
                    byte[] datas = new byte[16384];

                    // The condition above guarantees Length - offset >= size, so left equals size.
                    // For example, size 20000 is sent as chunks of 16384 and 3616.
                    long left = Math.Min(streamWithRequest.Length - offset, size);
                    while (left > 0)
                    {
                        Stream requestStream = req.GetRequestStream();
                        long n = left > datas.Length ? datas.Length : left;
                        long read = streamWithRequest.Read(datas, 0, (int)n);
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
                // Same wait as the byte-array overload, but here a timeout or cancel aborts the
                // request and returns null instead of throwing.
                if (WaitHandle.WaitAny(handles, timeOut * 1000) == 0)
                {
                    resp = (HttpWebResponse)req.EndGetResponse(async);

                    if (Logger.IsD)
                    {
                        Logger.D(TAG, string.Format("Req reult: {0} url : {1}", (int)resp.StatusCode, url));
                    }
                }
                else
                {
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
        public static string Get(string url, int timeOut = 900, string cookie = null, WaitHandle cancelRequested = null)
        {
            // Req throws on timeout, cancel and error statuses, so only a non-error status other
            // than 200 reaches the null return below. The body is decoded as UTF-8 whatever
            // charset the reply declares.
            using (HttpWebResponse response = Http.Req(url, "GET", null, timeOut, cookie, cancelRequested))
            {
                if (response == null)
                {
                    return null;
                }
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    Logger.W(TAG, "Rsp(" + url + "," + timeOut + ") rsp.StatusCode:\n" + response.StatusCode);
                    return null;
                }

                Stream reader = response.GetResponseStream();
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

        public static byte[] GetBytes(string url, int timeOut = 900, string cookie = null, WaitHandle cancelRequested = null)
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
                    // Cancellation is checked only between reads, so a blocked Read is not
                    // interrupted. A cancel returns null.
                    if (cancelRequested != null && cancelRequested.WaitOne(0))
                    {
                        return null;
                    }

                    length = reader.Read(buffer, 0, buffer.Length);
                    result.Write(buffer, 0, length);

                    if (length == 0)
                    {
                        break;
                    }
                }
                // ContentLength is -1 when the reply has no Content-Length header, so in that case
                // this check compares against -1.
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
        public static string Get(string url, out string httpCookie, int timeOut = 900, WaitHandle cancelRequested = null)
        {
            // Stays empty when the reply is not 200. No cookie is sent with this request.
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

                // The header indexer gives null when no Set-Cookie header is present, so on a 200
                // reply httpCookie may be null rather than empty.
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
        public static string Post(string url, string body, int timeOut = 900, string cookie = null, WaitHandle cancelRequested = null)
        {
            // A null string becomes a null byte array, so the POST goes out with no body.
            return Post(url, (body != null ? Encoding.UTF8.GetBytes(body) : null), timeOut, cookie, cancelRequested);
        }
        public static string Post(string url, byte[] bytes, int timeOut = 900, string cookie = null, WaitHandle cancelRequested = null)
        {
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
        public static bool VoidCall(string url, int timeOut = 900/*seconds*/, string httpCookie = null, WaitHandle cancelRequested = null)
        {
            using (HttpWebResponse response = Http.Req(url, "GET", null, timeOut, httpCookie, cancelRequested))
            {
                if (response != null)
                {
                    // True only for 200. Other non-error statuses give false, and error statuses
                    // throw from Req.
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
        public static T JsonCall<T>(string url, int timeOut = 900/*seconds*/, string httpCooike = null, WaitHandle cancelRequested = null)
            where T : new()
        {
            // Gives default(T), which is null for reference types, both for a non-200 reply and
            // when ReadJson cannot parse the text.
            string json = Get(url, timeOut, httpCooike, cancelRequested);
            if (json == null)
            {
                return default(T);
            }
            return JsonUtilities.ReadJson<T>(json);
        }


        public static string ToString(WebException we)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(we.Message);
            sb.AppendFormat("Status: {0}", we.Status.ToString());
            // Under ProtocolError the Response is the server's HttpWebResponse, so the casts hold
            // for HTTP requests.
            if (we.Status == WebExceptionStatus.ProtocolError)
            {
                sb.AppendFormat("Status Code : {0}", ((HttpWebResponse)we.Response).StatusCode);
                sb.AppendFormat("Status Description : {0}", ((HttpWebResponse)we.Response).StatusDescription);
            }
            return sb.ToString();
        }
    }

}

namespace MilaRo.Common
{
    using System.IO;
    using System.Net;
    using System.Text;
    using System.Collections.Generic;
    using System.Text.RegularExpressions;
    using System.Runtime.Serialization.Json;
    using System.Runtime.Serialization.Formatters;

    using MilaRo.Common.Diagnostics;

    /// <summary>
    /// !WARNING:
    /// Json library can't support 'null' filed, and any document contain 'null' can't be deserialized sucessfully.
    /// So need RemoveJsonNullFields
    /// </summary>
    public class JsonUtilities
    {
        static string TAG = "JsonUtilities";

        /// <summary>
        ///  get json string of an object
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string GetJson(object obj)
        {
            // Uses the runtime type, so members of a derived class are written. A null obj throws
            // here.
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(obj.GetType());

            string result = "";
            using (MemoryStream stream = new MemoryStream())
            {
                serializer.WriteObject(stream, obj);
                result = Encoding.UTF8.GetString(stream.ToArray());
            }
            return result;
        }

        /// <summary>
        ///  get json bytes of an object
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static byte[] GetJsonBytes<T>(T obj)
        {
            // Uses the static type T rather than the runtime type that GetJson uses.
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T));
            using (MemoryStream stream = new MemoryStream())
            {
                serializer.WriteObject(stream, obj);
                return stream.ToArray();
            }
        }
        /// <summary>
        /// Read object typed T from Json string with all kinds of types
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="json"></param>
        /// <returns></returns>
        public static T ReadJson<T>(string json) where T : new()
        {
            List<Type> types = new List<Type>();

            return ReadJson<T>(json, types);
        }

        /// <typeparam name="T"></typeparam>
        /// <param name="json"></param>
        /// <param name="types">appended type dict</param>
        /// <returns></returns>
        public static T ReadJson<T>(string json, List<Type> types) where T : new()
        {
            T obj;

            try
            {
                // Any failure, including null json or malformed text, is logged and returns
                // default(T).
                using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(json)))
                {
                    // types adds known types for polymorphic members. An empty list leaves only T
                    // and its declared known types.
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T), types);

                    obj = (T)serializer.ReadObject(stream);
                    return obj;
                }
            }
            catch (Exception e)
            {
                Logger.W(TAG, "Error to serializer json " + e);
                return default(T);
            }
        }

        public static string RemoveJsonNullFields(string json)
        {
            // Removes "name":null, or ,"name":null pieces, allowing spaces before null. For
            // example, {"a":1,"b":null,"c":2} becomes {"a":1,"c":2} and {"a":1,"b":null} becomes
            // {"a":1}. A lone {"b":null} has no comma on either side and stays unchanged. The
            // match works on raw text, not on parsed JSON.
            string regex_null = "(((\"\\w+\":)+?)[' ']*?null,)|(((,\"\\w+\":)+?)[' ']*?null)";
            Regex r = new Regex(regex_null, RegexOptions.None);
            string ret = r.Replace(json, string.Empty);
            return ret;
        }

        /// <summary>
        /// Remove null fields and '__type' type hints, and unquote single word field names
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        public static string ConvertDotNetJsonToLePhone(string json)
        {
            string unwrappedJson = RemoveJsonNullFields(json);

            // Strips type hints together with a trailing comma when one follows, e.g.
            // {"__type":"Foo:#Bar","x":1} becomes {"x":1}. This must run before unquoting, because
            // that step would turn the hint name into __type: and this pattern would no longer
            // match.
            string regex__type = "\"__type\":\"[\\w\\/#.:]+\",?";
            Regex r = new Regex(regex__type, RegexOptions.None);
            unwrappedJson = r.Replace(unwrappedJson, string.Empty);

            //Single Word filed
            string regex_singleword_field = "\\B[\\{,]{0}\\\"\\w+\\\":\\b?";
            r = new Regex(regex_singleword_field, RegexOptions.None);
            unwrappedJson = r.Replace(unwrappedJson, new MatchEvaluator(RemoveQuotation));
            return unwrappedJson;

        }

        public static string ConvertLePhoneToDotNetJson(string json)
        {
            string result = string.Empty;
            // Quotes a bare word name that directly follows { or , and precedes a colon, e.g.
            // {x:1,y:"z"} becomes {"x":1,"y":"z"}. Names already in quotes are skipped because the
            // lookbehind needs { or , right before the word, so a space after the comma also
            // prevents a match.
            string regular_no_space = "\\b(?<=[\\{,]{1})(\\w+)(?=:)\\b?";
            Regex r = new Regex(regular_no_space, RegexOptions.None);
            result = r.Replace(json, new MatchEvaluator(AddQuotation));

            // Turns escaped \/ back into a plain /, e.g. "a\/b" becomes "a/b".
            r = new Regex("\\\\/", RegexOptions.None);
            result = r.Replace(result, "/");

            return result;
        }

        static string AddQuotation(Match m)
        {
            return string.Format("\"{0}\"", m.Value);
        }

        static string RemoveQuotation(Match m)
        {
            return m.Value.Replace("\"", string.Empty);
        }
    }


    /// <summary>
    /// Application name space setting volume
    /// </summary>
    public class Settings
    {
        private const string TAG = "Settings";

        protected string _container;
        private Microsoft.Win32.RegistryKey _regRoot;

        public Settings(string container)
        {
            _container = container;

            _regRoot = Microsoft.Win32.Registry.CurrentUser; //default use current user
        }

        public Settings(Microsoft.Win32.RegistryKey regRoot, string container)
        {
            _container = container;
            _regRoot = regRoot;
        }


        private Microsoft.Win32.RegistryKey RegRoot
        {
            get { return _regRoot; }
        }

        private string Container
        {
            // Every Settings path sits under Consts.APP_REG_ROOT within the chosen root key.
            get { return Consts.APP_REG_ROOT + "\\" + _container; }
        }

        public bool Set(string name, string value)
        {
            Assert.NotNEWS(name);

            try
            {
                Microsoft.Win32.RegistryKey container = RegRoot.CreateSubKey(Container);
                // ExpandString stores the value as REG_EXPAND_SZ, so %VAR% references are expanded
                // on every Get. CreateSubKey creates any missing part of the path and opens it
                // writable. A null value makes SetValue throw, and Set then returns false.
                container.SetValue(name, value, Microsoft.Win32.RegistryValueKind.ExpandString);

                return true;
            }
            catch (Exception e)
            {
                Logger.W(TAG, "Set Failed: name = {0}, value = {1}, e = {2}", name, value, e);

                return false;
            }
        }

        public bool Set(string child, string name, string value)
        {
            Assert.NotNEWS(child);
            Assert.NotNEWS(name);
            Assert.NotNull(value);

            try
            {
                // Path.Combine joins with a backslash, which matches the registry separator. A
                // child that starts with a backslash is rooted and replaces Container entirely.
                string path = Path.Combine(Container, child);
                Microsoft.Win32.RegistryKey container = RegRoot.CreateSubKey(path);
                container.SetValue(name, value, Microsoft.Win32.RegistryValueKind.ExpandString);

                return true;
            }
            catch (Exception e)
            {
                Logger.W(TAG,
                    "Set Failed: child = {0}, name = {1}, value = {2}, e = {3}", child, name, value, e);
                return false;
            }
        }

        public string Get(string name)
        {
            Assert.NotNEWS(name);

            try
            {
                Microsoft.Win32.RegistryKey container = RegRoot.OpenSubKey(Container);

                // OpenSubKey returns null for a missing key, so GetValue throws and the catch
                // returns an empty string. A missing value also yields the empty default, so
                // callers cannot tell missing from empty. ExpandString values come back with
                // environment references such as %TEMP% already expanded.
                Object result = container.GetValue(name, string.Empty);
                return (result ?? "").ToString(); //转换成字符串

            }
            catch (Exception e)
            {
                Logger.D(TAG, "Get Failed: name = {0}, e = {1}", name, e);
                return string.Empty;
            }
        }

        public string Get(string child, string name)
        {
            Assert.NotNEWS(child);
            Assert.NotNEWS(name);

            try
            {
                string path = Path.Combine(Container, child);
                Microsoft.Win32.RegistryKey container = RegRoot.OpenSubKey(path);

                Object result = container.GetValue(name, string.Empty);
                return (result ?? "").ToString();
            }
            catch (Exception e)
            {
                Logger.D(TAG, "Get Failed: Child = {0}, name = {1}, e = {2}", child, name, e);
                return string.Empty;
            }
        }

        public bool Delete(string name)
        {
            Assert.NotNEWS(name);

            try
            {
                // The key is opened writable because DeleteValue needs write access. A missing key
                // (null) or a missing value both throw, and the method returns false.
                Microsoft.Win32.RegistryKey container = RegRoot.OpenSubKey(Container, true);

                container.DeleteValue(name);

                return true;
            }
            catch (Exception e)
            {
                Logger.W(TAG, "Delete Failed: name = {0}, e = {1}", name, e);

                return false;
            }

        }

        public bool Delete(string child, string name)
        {
            Assert.NotNEWS(child);
            Assert.NotNEWS(name);

            try
            {
                string path = Path.Combine(Container, child);
                Microsoft.Win32.RegistryKey container = RegRoot.OpenSubKey(path, true);

                container.DeleteValue(name);

                return true;
            }
            catch (Exception e)
            {
                Logger.W(TAG, "Delete Failed: name = {0}, e = {1}", name, e);

                return false;
            }

        }

        /// <summary>
        /// List all value names under child.
        /// </summary>
        /// <param name="child">The child container, default return Settings itself values.</param>
        /// <returns>List all value names. return null if failed to list properties.</returns>
        public string[] ListValueNames(string child = "")
        {
            try
            {
                string path = Container;
                if (!string.IsNullOrEmpty(child))
                {
                    path = Path.Combine(Container, child);
                }
                Microsoft.Win32.RegistryKey container = RegRoot.OpenSubKey(path, false);

                // A missing key also ends here and returns null, not an empty array.
                return container.GetValueNames();
            }
            catch (Exception)
            {
                return null;
            }
        }

        public string[] ListContainers()
        {
            try
            {
                Microsoft.Win32.RegistryKey container = RegRoot.OpenSubKey(Container, false);

                return container.GetSubKeyNames();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Unit test method
        /// </summary>
        public static void UnitTest()
        {
            // Writes real values under the current user's key and leaves them there. The results
            // are not checked.
            Settings uTest = new Settings("UnitTest");
            uTest.Set("key", "value");
            uTest.Get("key");

            uTest.Set("subkey", "key", "value");
            uTest.Get("subkey", "key");
        }
    }

}

namespace MilaRo.Common
{
    using System.IO;
    using System.Diagnostics;

    using MilaRo.Common.Diagnostics;

    /// <summary>
    /// 这个类提供执行Shell命令和打开系统默认程序打开制定文件的方法。
    /// </summary>
    public class Shell
    {
        private const string TAG = "Shell";

        /// <summary>
        /// 执行一个Shell命令并得到执行后的值
        /// </summary>
        /// <param name="commandLine"></param>
        /// <param name="arguments"></param>
        /// <param name="ignoreReturns"></param>
        /// <returns></returns>
        public static string Call(string commandLine, string arguments = "", bool ignoreReturns = false, bool readError = false)
        {
            if (Logger.IsD)
            {
                Logger.D(TAG, "Shell.Call(" + commandLine + "," + arguments + ")");
            }

            ProcessStartInfo info = new ProcessStartInfo(commandLine);
            info.Arguments = arguments;
            info.CreateNoWindow = true;
            // Redirection requires UseShellExecute to be false. With ignoreReturns true, standard
            // output is not captured, and the result holds only standard error or is empty.
            info.RedirectStandardOutput = !ignoreReturns;
            info.RedirectStandardError = readError;
            info.UseShellExecute = false;
            // start process
            Process p = null;
            try
            {
                p = Process.Start(info);
            }
            catch (System.ComponentModel.Win32Exception e)
            {
                Logger.W(TAG, "Call(" + commandLine + "," + arguments + ") Failed: " + e.Message);
                throw e;
            }
            // wait for process to end
            try
            {
                string result = string.Empty;
                var errorTask = readError ? System.Threading.Tasks.Task.Factory.StartNew(() => p.StandardError.ReadToEnd()) : null;
                if (!ignoreReturns)
                {
                    result += p.StandardOutput.ReadToEnd();
                    result = result.TrimEnd('\r', '\n');

                    if (Logger.IsD)
                    {
                        Logger.D(TAG, "Call(" + commandLine + "," + arguments + ") Returns: " + result);
                    }
                }
                if (readError)
                {
                    // Standard error is appended after the trimmed standard output, with no
                    // separator.
                    result += errorTask.Result;
                    result = result.TrimEnd('\r', '\n');

                    if (Logger.IsD)
                    {
                        Logger.D(TAG, "Call(" + commandLine + "," + arguments + ") Returns: " + result);
                    }
                }
                // Wait for the process to exit.
                p.WaitForExit();
                p.Close();

                return result;
            }
            catch (Exception e)
            {
                Logger.W(TAG, "Call(" + commandLine + "," + arguments + ") Failed: " + e.Message);
                throw e;
            }
        }

        public static string FindAndCall(String command, string arguments = "", bool ignoreReturns = false)
        {
            // Standard error is never read on this path.
            return Call(ResolveFile(command), arguments, ignoreReturns);
        }

        /// <summary>
        /// 如果filename是相对路径，那么它查找该文件的目录然后返回以该目录作为根的完整路径。
        /// 否则，就直接返回fileName(如果是在环境变量定义的Path中应该是直接使用的。如果不是那就是无效路径，会导致
        /// Process.Start执行失败，导致异常。)
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static string ResolveFile(string fileName)
        {
            // An absolute fileName makes Path.Combine return it unchanged, so it passes through
            // either way.
            string resolvedPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);

            resolvedPath = File.Exists(resolvedPath) ? resolvedPath : fileName; //速度有点慢, 可能超时

            if (Logger.IsD)
            {
                Logger.D(TAG, "Shell.ResolveFile: Resolved Path = " + resolvedPath);
            }
            return resolvedPath;
        }

        /// <summary>
        /// 打开系统默认浏览器打开制定目录中的文件
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static bool NavigateTo(string url)
        {
            if (Logger.IsD)
            {
                Logger.D(TAG, "Shell.NavigateTo(" + url + ")");
            }

            ProcessStartInfo info = new ProcessStartInfo();
            info.FileName = url;
            // The shell picks the default handler, so url may be a web link or a file path.
            // Failures return false instead of throwing.
            info.UseShellExecute = true;

            try
            {
                Process.Start(info);
                return true;
            }
            catch (Exception e)
            {
                Logger.W(TAG, "NavigateTo(" + url + ") Failed: " + e.Message);
                return false;
            }
        }

    }
}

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
