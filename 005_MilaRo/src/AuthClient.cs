/*
 * Gets an access token from another device's HTTP endpoint and checks a token that device issued.
 * ApplyToken sends a first apply request with the local device id, plus the bound account id when
 * one exists. The peer answers with a token, an error or a challenge. On a challenge, a second
 * apply request proves the shared account by sending an MD5 of account id, password, a fresh
 * random number and the challenge. Both methods use the base class's _serverUrl and _ct.
 */
using System;
using System.Threading;
using System.Web;
using System.Security.Cryptography;

using MilaRo.Common;

using MilaRo.DeviceDiscovery.Core;
using MilaRo.DeviceDiscovery.Cloud;
using MilaRo.DeviceDiscovery.Utilities;

namespace MilaRo
{
    public class AuthClient : ClientBase
    {
        private const string TAG = "AuthClient";
        private const int Succeeded = 0;
        private const int ErrorApplyDeclined = 109;

        public AuthClient(string serverUrl)
            : base(serverUrl, null, null)
        {
        }
        /// <summary>
        /// Returns the token, or null for any other non-success result or when neither a token nor
        /// a challenge comes back. Throws CloudException(USER_REFUSE) when either step returns 109.
        /// 'apply' is appended straight after _serverUrl, so that URL must already end with its
        /// separator.
        /// </summary>
        public string ApplyToken(string localDeviceId)
        {
            try
            {
                string localBoundAccountId;
                string localBoundAccountPassword;
                DeviceServer.Instance.GetBoundAccount(out localBoundAccountId, out localBoundAccountPassword);
                // account based apply
                string requestUrl = null;
                // Without a bound account the account parameter is left out, and an AuthServer
                // peer then decides anonymously, returning a token or 109 rather than a challenge.
                if(!string.IsNullOrEmpty(localBoundAccountId))
                    requestUrl = string.Format(
                        "{0}apply?deviceid={1}&account={2}",
                        _serverUrl,
                        HttpUtility.UrlEncode(localDeviceId),
                        HttpUtility.UrlEncode(localBoundAccountId)
                        );
                else
                    requestUrl = string.Format(
                        "{0}apply?deviceid={1}",
                        _serverUrl,
                        HttpUtility.UrlEncode(localDeviceId)
                        );

                //
                string response = DiscoveryHttp.DevicePost(requestUrl, null, Consts.HTTP_REQUEST_TIMEOUT, null, _ct.WaitHandle);

                //
                JsonResult jsonResult = JsonResult.Parse(response);
                // 检查是否重绑定等等
                if (jsonResult.Result == ErrorApplyDeclined)
                    throw new CloudException(CloudError.USER_REFUSE);
                //
                if (jsonResult.Result != Succeeded)
                    // Error, return null;
                    return null;
                // Got the token.
                if (!string.IsNullOrEmpty(jsonResult.GetString("token")))
                    return jsonResult.GetString("token");
                string challenge = jsonResult.GetString("challenge");
                // User declined or unknown!
                if (string.IsNullOrEmpty(challenge))
                    return null;
                // Response with challenge;
                byte[] randomBytes = new byte[4];
                using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
                    rng.GetBytes(randomBytes);
                // Masking with int.MaxValue clears the sign bit so the number is never negative;
                // bytes FF FF FF FF read as -1 become 2147483647.
                string random = (BitConverter.ToInt32(randomBytes, 0) & int.MaxValue).ToString();
                // A null id or password concatenates as empty text. The peer builds the same
                // string from its own bound account, so the answers match only when both sides
                // hold the same id and password.
                string s = localBoundAccountId + localBoundAccountPassword + random + challenge;
                string challengeResponse = Helper.StringToMD5(s);

                //
                string requestUrl2 = string.Format(
                    "{0}apply?random={1}&challenge={2}&response={3}",
                    // server url
                    _serverUrl,
                    // parameters
                    HttpUtility.UrlEncode(random),
                    HttpUtility.UrlEncode(challenge),
                    challengeResponse);

                //
                response = DiscoveryHttp.DevicePost(requestUrl2, null, Consts.HTTP_REQUEST_TIMEOUT, null, _ct.WaitHandle);
                //
                jsonResult = JsonResult.Parse(response);
                // check if unpair/unbind?
                if (jsonResult.Result == ErrorApplyDeclined)
                    throw new CloudException(CloudError.USER_REFUSE);
                //
                if (jsonResult.Result != Succeeded)
                    // Error, return null;
                    return null;

                string token = jsonResult.GetString("token");
                if (string.IsNullOrEmpty(token))
                {
                    return null;
                }
                // Got the token.
                return token;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Throws ArgumentNullException on null or empty input and CloudException on an empty
        /// reply. Returns true only when the reply's result code is 0, and logs any failure before
        /// rethrowing it.
        /// </summary>
        public bool VerifyAppliedToken(String appliedToken)
        {
            if (string.IsNullOrEmpty(appliedToken))
                throw new ArgumentNullException();
            try
            {
                string requestUrl = string.Format(
                    "{0}verify?deviceid={1}&token={2}",
                    _serverUrl,
                    HttpUtility.UrlEncode(LocalDevice.Instance.Info.DeviceId),
                    HttpUtility.UrlEncode(appliedToken)
                    );
                //
                string response = DiscoveryHttp.DevicePost(requestUrl, null, Consts.HTTP_REQUEST_TIMEOUT, null, _ct.WaitHandle);
                //
                if (String.IsNullOrEmpty(response))
                    throw new CloudException("verify applied token failed");
                //
                JsonResult jsonResult = JsonResult.Parse(response);
                //
                return (jsonResult.Result == Succeeded);
            }
            catch (Exception ex)
            {
                Logger.W(TAG, ex);
                throw ex;
            }
        }
    }
}
