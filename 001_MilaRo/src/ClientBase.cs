/*
 * Builds request URLs against one server root and sends them as HTTP GET or POST, turning each
 * JSON reply into a JsonResult. Derived classes call the protected CreateUrl to get a full URL
 * carrying the device id, token and a tick-based random parameter, then pass it to Req or PostReq.
 * The constructor fixes the root, id and token, and SetCancellationToken supplies the token whose
 * wait handle only Req hands to the HTTP layer. Req throws on a non-success server code, while
 * PostReq returns it.
 */
using System;
using System.Text;
using System.Linq;
using MilaRo.Common.Diagnostics;
using MilaRo.Common;
using System.Threading;

namespace MilaRo
{
    /// <summary>
    /// Device(Render) Client
    /// </summary>
    public class ClientBase : ICancellable
    {
        private const string TAG = "ClientBase";

        protected string _serverUrl;
        protected string _token;
        protected string _deviceId;

        protected CancellationToken _ct;

        /// <summary>
        /// A null serverUrl throws NullReferenceException at EndsWith; otherwise the root always
        /// ends in "/", so formats passed to CreateUrl need no leading slash.
        /// </summary>
        public ClientBase(string serverUrl, string token, string deviceId = null)
        {
            _serverUrl = serverUrl;
            _token = token;
            _deviceId = deviceId;
            if (!_serverUrl.EndsWith("/"))
            {
                _serverUrl += "/";
            }
        }

        /// <summary>
        /// Until this is called _ct is the default token, and Req passes that token's wait handle
        /// to Http.Get.
        /// </summary>
        public void SetCancellationToken(CancellationToken ct)
        {
            _ct = ct;
        }

        /// <summary>
        /// Example with a DNS host root, format "dev/{0}", arg 5, device id "d1" and token "t": the
        /// result is root + "dev/5?deviceid=d1&amp;lpsust=t&amp;random=&lt;ticks&gt;". If the
        /// formatted part already holds a '?', each parameter is joined with '&amp;' instead.
        /// </summary>
        protected string CreateUrl(string format, params object[] args)
        {
            var sb = new StringBuilder();
            sb.Append(_serverUrl);
            sb.AppendFormat(format, args);

            if (!sb.ToString().Contains('?'))
            {
                sb.Append('?');
            }
            if (!string.IsNullOrEmpty(_deviceId))
            {
                if (sb[sb.Length - 1] != '?')
                {
                    sb.Append('&');
                }
                sb.AppendFormat("deviceid={0}", _deviceId);
            }
            if (!string.IsNullOrEmpty(_token))
            {
                if (sb[sb.Length - 1] != '?')
                {
                    sb.Append('&');
                }

                // The parameter name depends only on the root's host type: a DNS name uses lpsust,
                // and any other type, such as an IP address, uses token.
                bool bDns = new Uri(_serverUrl).HostNameType == UriHostNameType.Dns;
                string key = bDns ? "lpsust={0}" : "token={0}";

                sb.AppendFormat(key, _token);
            }
            if (sb[sb.Length - 1] != '?')
            {
                sb.Append('&');
            }
            sb.AppendFormat("random={0}", DateTime.Now.Ticks.ToString());
            return sb.ToString();
        }

        /// <summary>
        /// Returns the parsed result on success. Empty responses, transport errors and parse errors
        /// become an UNKNOWN_ERROR result. A non-success server code escapes as a
        /// ServiceInvocationFailedException carrying that code.
        /// </summary>
        protected JsonResult Req(string url, int timeout = Consts.HTTP_REQUEST_TIMEOUT)
        {
            try
            {
                var resultString = Http.Get(url, timeout, null, _ct.WaitHandle);
                if (!string.IsNullOrWhiteSpace(resultString))
                {
                    try
                    {
                        var result = JsonResult.Parse(resultString);
                        // A reply with no result key reads as 0, which equals SUCC, so it is
                        // returned as success. A reply such as {"result":104,"error":"x"} is
                        // logged and thrown with ErrorCode 104.
                        if (result.Result != JsonResult.SUCC)
                        {
                            Logger.W(TAG, "Request : " + url + "\r\n result = " + result.ToString());
                            throw new ServiceInvocationFailedException(result.Result, result.Error);
                        }
                        return result;
                    }
                    catch (ServiceInvocationFailedException)
                    {
                        // Rethrown here so the general catch below does not turn the server code
                        // into UNKNOWN_ERROR.
                        throw;
                    }
                    catch (Exception ex)
                    {
                        // A reply that is valid JSON but not an object, such as "[1]", leaves the
                        // result without a dictionary, so reading Result throws and ends up here
                        // as UNKNOWN_ERROR.
                        Logger.W(TAG, "Requeset :" + url + "\r\n\tResponse:" + resultString);
                        return JsonResult.Create(JsonResult.UNKNOWN_ERROR, ex.Message);
                    }
                }
                else
                {
                    return JsonResult.Create(JsonResult.UNKNOWN_ERROR, "request return null");
                }
            }
            catch (ServiceInvocationFailedException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.W(TAG, ex);
                return JsonResult.Create(JsonResult.UNKNOWN_ERROR, ex.Message);
            }
        }

        protected JsonResult PostReq(string url, JsonObject data, int timeout = Consts.HTTP_REQUEST_TIMEOUT)
        {
            try
            {
                var resultString = Http.Post(url, data.ToString(), timeout);
                if (!string.IsNullOrWhiteSpace(resultString))
                {
                    var result = JsonResult.Parse(resultString);
                    // Unlike Req, a non-success code is only logged and then returned, so the
                    // caller must check Result.
                    if (result.Result != JsonResult.SUCC)
                    {
                        Logger.W(TAG, "Request : " + url + "\r\n result = " + result.ToString());
                    }
                    return result;
                }
                else
                {
                    return JsonResult.Create(JsonResult.UNKNOWN_ERROR, "request return null");
                }
            }
            catch (Exception ex)
            {
                // Transport, parse and null-data failures all land here as UNKNOWN_ERROR.
                Logger.W(TAG, ex);
                return JsonResult.Create(JsonResult.UNKNOWN_ERROR, ex.Message);
            }
        }
    }
}
