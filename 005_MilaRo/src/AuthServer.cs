/*
 * Serves the issuing side of device tokens. Process routes a request by its first path part to
 * verify or apply, and anything else gets 400. An anonymous apply reuses a token already issued to
 * the device, or asks DeviceServer's handler whether to issue one. When the requester names the
 * account bound here, a random challenge is stored as an AuthSession in SessionManager and sent
 * back. The follow-up request must return that challenge with an MD5 proof of the shared password
 * to earn a permanent token, or it falls back to the anonymous path.
 */
using System;
using System.Net;
using System.IO;
using System.Collections.Generic;

using System.Web;

using HttpServer;
using System.Diagnostics;
using System.Security.Cryptography;

using MilaRo.Common;
using MilaRo.Common.Collection;
using MilaRo.Common.Diagnostics;

using MilaRo.DeviceDiscovery.Core;
using MilaRo.DeviceDiscovery.Cloud;
using MilaRo.DeviceDiscovery.Utilities;

namespace MilaRo
{
    public class AuthServer
    {
        private const string TAG = "AuthServer";
        private const int ErrorTokenInvalid = 104;
        private const int ErrorApplyDeclined = 109;
        private const int ErrorUnknown = 999;

        /// <summary>
        /// parts needs at least one element, and the command match ignores case.
        /// </summary>
        public static void Process(IHttpContext context, string[] parts, IRequest request, IResponse response)
        {
            string command = parts[0].ToLower();
            switch (command)
            {
                case "verify":
                    ProcessVerifyRequest(context, request, response);
                    break;
                case "apply":
                    ProcessApplyRequest(context, request, response);
                    break;
                default:
                    ServletBaseExtensions.SendVoid(null, context, response, HttpStatusCode.BadRequest);
                    break;
            }
        }
        /// <summary>
        /// Replies with an empty success result when DeviceServer accepts the token, otherwise with
        /// code 104, which AuthClient.VerifyAppliedToken reads as false.
        /// </summary>
        private static void ProcessVerifyRequest(IHttpContext context, IRequest request, IResponse response)
        {
            string remoteDeviceId = request.Parameters["deviceid"];
            string token = request.Parameters["token"];
            JsonResult jsonResult = null;
            if (DeviceServer.Instance.IsIssuedTokenValid(token))
                jsonResult = JsonResult.Create();
            else
                jsonResult = JsonResult.Create(ErrorTokenInvalid, null);
            ServletBaseExtensions.SendBytes(null, context, response, jsonResult.ToBytes());
        }
        static private void ProcessApplyRequest(IHttpContext context, IRequest request, IResponse response)
        {
            // 
            string remoteDeviceId = request.Parameters["deviceid"];
            string remoteAccount = request.Parameters["account"];
            //
            string random = request.Parameters["random"];
            string challenge = request.Parameters["challenge"];
            // Having all three of random, challenge and response marks the second step of the
            // account handshake; if any one is missing, the request is treated as a first step.
            string challengeResponse = request.Parameters["response"];
            //
            if (!string.IsNullOrEmpty(random) && !string.IsNullOrEmpty(challenge) && !string.IsNullOrEmpty(challengeResponse))
                HandleAccountBasedTokenApplyChallengeResponse(random, challenge, challengeResponse, context, response);
            else
            {
                // A first step without a device id gets 400 and stores nothing.
                if (string.IsNullOrEmpty(remoteDeviceId))
                {
                    ServletBaseExtensions.SendVoid(null, context, response, HttpStatusCode.BadRequest);
                    return;
                }
                bool accountBased = false;
                // The challenge path is offered only when cloud features are on and the requested
                // account equals the local bound account id, ignoring case. Any other account, or
                // none, takes the anonymous path.
                if (Consts.CloudFeatures)
                {
                    if (!string.IsNullOrEmpty(remoteAccount))
                    {
                        // compare with local boundaccount.id
                        string localBoundAccountId;
                        string localBoundAccountPassword;
                        DeviceServer.Instance.GetBoundAccount(out localBoundAccountId, out localBoundAccountPassword);
                        accountBased = 0 == string.Compare(localBoundAccountId, remoteAccount, true);
                    }
                }
                if (accountBased)
                    HandleAccountBasedTokenApply(remoteDeviceId, remoteAccount, context, response);
                else
                    HandleAnonymousTokenApply(remoteDeviceId, context, response);
            }
        }
        /// <summary>
        /// A token already issued to the device is returned without asking again. Otherwise the
        /// handler decides: AcceptPermanently gives a permanent token, any other non-Decline result
        /// gives a non-permanent one, and Decline or an empty token gives 109.
        /// </summary>
        static private void HandleAnonymousTokenApply(string remoteDeviceId, IHttpContext context, IResponse response)
        {
            //
            bool permanent = false;
            string appliedToken = DeviceServer.Instance.GetIssuedToken(remoteDeviceId, ref permanent);
            if (string.IsNullOrEmpty(appliedToken))
            {
                //
                ApplyTokenResult result = DeviceServer.Instance.ApplyTokenHandler(remoteDeviceId);
                //
                if (result != ApplyTokenResult.Decline)
                {
                    permanent = (result == ApplyTokenResult.AcceptPermanently);
                    appliedToken = DeviceServer.Instance.CreateIssuedToken(remoteDeviceId, permanent);
                }
            }
            JsonResult json = null;
            if (!string.IsNullOrEmpty(appliedToken))
            {
                json = JsonResult.Create();
                json["token"] = new JsonValue(appliedToken);
            }
            else
            {
                json = JsonResult.Create(ErrorApplyDeclined, null);
            }
            // 
            ServletBaseExtensions.SendBytes(null, context, response, json.ToBytes());
        }
        /// <summary>
        /// No token is issued yet; the method only records who asked, keyed by the challenge, and
        /// returns it. The challenge reads 'token.apply.' + device id + '.' + 32 hex digits, so it
        /// also serves as a per-call session key.
        /// </summary>
        static private void HandleAccountBasedTokenApply(string remoteDeviceId, string account, IHttpContext context, IResponse response)
        {
            // 1. Generate a challenge and save the challenge
            string challenge = ("token.apply." + remoteDeviceId + "." + CreateChallengeNonce());
            AuthSession authSession = new AuthSession(challenge);
            authSession.RemoteDeviceId = remoteDeviceId;
            authSession.RemoteAccount = account;
            authSession.Challenge = challenge;
            SessionManager.Add(authSession.Challenge, authSession);

            // response challenge
            JsonResult json = JsonResult.Create();
            json["challenge"] = new JsonValue(authSession.Challenge);
            ServletBaseExtensions.SendBytes(null, context, response, json.ToBytes());
        }
        static private string CreateChallengeNonce()
        {
            byte[] nonce = new byte[16];
            using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
                rng.GetBytes(nonce);
            // BitConverter gives 16 dash-separated pairs like '0A-FF-…'; removing the dashes
            // leaves 32 uppercase hex digits.
            return BitConverter.ToString(nonce).Replace("-", string.Empty);
        }
        static private void HandleAccountBasedTokenApplyChallengeResponse(string random, string challenge, string challengeResponse, IHttpContext context, IResponse response)
        {
            // 1. Find challenge in sessions
            AuthSession authSession = null;
            Session s;
            SessionManager.TryGetValue(challenge, out s);
            if (s is AuthSession)
                authSession = s as AuthSession;
            if (authSession == null)
            {
                ServletBaseExtensions.SendVoid(null, context, response, HttpStatusCode.BadRequest);
                return;
            }
            // The session is removed before the proof is checked, so a challenge can be answered
            // only once, and a wrong answer also uses it up.
            SessionManager.Remove(authSession.Challenge);

            // local.account = remote.account
            // response = md5(account + password + random + challenge);
            string localBoundAccountId;
            string localBoundAccountPassword;
            DeviceServer.Instance.GetBoundAccount(out localBoundAccountId, out localBoundAccountPassword);
            string s0 = localBoundAccountId + localBoundAccountPassword + random + authSession.Challenge;
            string expectedResponse = Helper.StringToMD5(s0);

            // The comparison is case-sensitive, so both sides must produce the MD5 text the same
            // way; here both use Helper.StringToMD5. A mismatch falls back to the anonymous
            // decision for the stored device id.
            if (0 != string.Compare(expectedResponse, challengeResponse))
            {
                Logger.W(TAG, "challenge response incorrect");
                // Challenge-Response Test Failed, Downgrade to anonymous token apply.
                HandleAnonymousTokenApply(authSession.RemoteDeviceId, context, response);
                return;
            }

            JsonResult result = null;
            // A correct proof gets a permanent token without asking the handler. If creation
            // throws, the reply carries 999 with the exception text in 'error'.
            try
            {
                // Token apply permanently!
                string token = DeviceServer.Instance.CreateIssuedToken(authSession.RemoteDeviceId, true);
                result = JsonResult.Create();
                result["token"] = new JsonValue(token);
            }
            catch (Exception ex)
            {
                result = JsonResult.Create(ErrorUnknown, null);
                result["error"] = new JsonValue(ex.ToString());
            }
            ServletBaseExtensions.SendBytes(null, context, response, result.ToBytes());
        }
    }
}
