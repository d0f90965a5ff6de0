/*
 * Requests an access token from a token endpoint with the OAuth2 client-credentials grant over
 * RestSharp, and turns the reply into an optional VELREFENToken. Run blocks on RunAsync through
 * the thread pool. RunAsync builds a fresh RestClient per call, adds the login-hash header, the
 * Authorization header and the form body, and posts the request. It then hands the response to
 * ReturnTokenResult, which maps the status code to a token, None or an exception.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Milaro.Core.Common;
using LanguageExt;
using RestSharp;
using static LanguageExt.Prelude;

namespace Milaro.Core.TorleNix
{
    public class VELREFENTokenRequest : IG3PTokenRequest
    {
        public const string VELREFENLoginHash = "VELREFEN-LOGIN-HASH";
        public const string ContentType = "application/x-www-form-urlencoded";
        /// <summary>
        /// Form-encoded body for the client-credentials grant. ContentType is passed as the name of
        /// the body parameter, and RestSharp uses that name as the body's content type.
        /// </summary>
        public const string Body = "grant_type=client_credentials";
        public const string Route = "/oauth/token";

        private readonly string _url;
        public VELREFENTokenCredentials Credentials { get; }

        public VELREFENTokenRequest(string url, VELREFENTokenCredentials credentials)
        {
            Credentials = credentials;
            _url = url;
        }

        public Option<VELREFENToken> Run(int? timeoutMs = null)
        {
            return Task.Run(() => RunAsync(timeoutMs)).GetAwaiter().GetResult();
        }

        public async Task<Option<VELREFENToken>> RunAsync(int? timeoutMs = null)
        {
            IRestClient client = new RestClient();
            // Without a timeout the RestClient keeps its own default.
            if (timeoutMs != null)
            {
                client.Timeout = timeoutMs.Value;
            }
            // The request targets _url as given, so _url must be the full address of the token
            // endpoint.
            var request = CreateRequest(_url, Credentials);

            var tokenDto = await client.ExecutePostAsync<Dto.TorleNixTokenDto>(request);

            return ReturnTokenResult(tokenDto);
        }

        private Option<VELREFENToken> ReturnTokenResult(IRestResponse<Dto.TorleNixTokenDto> tokenDto)
        {
            // 200 yields a token, or throws VELREFENBadTokenException when the payload cannot be
            // decoded. 401 yields None. Anything else, including transport failures with status 0,
            // throws VELREFENCommunicationException.
            switch (tokenDto.StatusCode)
            {
                case HttpStatusCode.OK:
                    // IfLeft either unwraps the decoded token, which converts implicitly to Some,
                    // or runs a lambda that throws, so a 200 never yields None.
                    return VELREFENToken.From(tokenDto.Data.AccessToken, tokenDto.Data.ExpiresIn).IfLeft(error =>
                    {
                        throw new VELREFENBadTokenException($"{error.Type}: {error.Description}", tokenDto.Data.AccessToken);
                    });
                case HttpStatusCode.Unauthorized:
                    return None;
                default:
                    throw CommunicationError(tokenDto);
            }
        }

        private VELREFENCommunicationException CommunicationError(IRestResponse<Dto.TorleNixTokenDto> tokenDto)
        {
            return new VELREFENCommunicationException($"There was an error while requesting the token to {_url}: " +
                                                 $"Status code {tokenDto.StatusCode} " +
                                                 $"-- Error Message: {tokenDto.ErrorMessage} " +
                                                 $"-- " +
                                                 $" Content: {tokenDto.Content}", tokenDto);
        }


        private RestRequest CreateRequest(string url, VELREFENTokenCredentials credentials)
        {
            var request = new RestRequest(url);
            AddHeaders(request, credentials);
            return request;
        }

        private void AddHeaders(RestRequest request, VELREFENTokenCredentials credentials)
        {
            // The login-hash header is sent only when a non-empty value is configured.
            // Authorization is always added, built by BasicAuthentication.Of from the client id
            // and the secret.
            if (!String.IsNullOrEmpty(credentials.LoginHash))
            {
                request.AddHeader(VELREFENLoginHash, credentials.LoginHash);
            }
            request.AddHeader("Authorization", BasicAuthentication.Of(credentials.ClientId, credentials.Secret));
            request.AddParameter(ContentType, Body, ParameterType.RequestBody);
        }

        /// <summary>
        /// Convenience entry point that sends one request without a timeout.
        /// </summary>
        public static Task<Option<VELREFENToken>> RunAsync(string url, VELREFENTokenCredentials credentials)
        {
            return new VELREFENTokenRequest(url, credentials).RunAsync();
        }
    }
}
