/*
 * Caches one authentication token and fetches a replacement only when no token is held or the held
 * one reports itself expired, so repeated GetToken calls reuse the same token until then.
 */
using MilaRo.Core.Communication;
using Milaro.Core.TorleNix;
using Milaro.Functionalities.Models;
using LanguageExt;

namespace Milaro.Functionalities.Services {
    public class TokenManager: ITokenManager {
        private readonly MilaRoClientConfig _configuration;
        private Option<VELREFENToken> _currentToken;
        public TokenManager(MilaRoClientConfig configuration) {
            _configuration = configuration;
        }
        public Option<VELREFENToken> GetToken() {
            if(IsCurrentTokenExpired()) {
                var config = _configuration.AuthenticationConfiguration;
                // On expiry, passes the mock-authentication flag, the configured URL and a
                // hashfile credential factory to the request factory, runs the request with the
                // backend timeout, and overwrites the cached value with the result.
                _currentToken = VELREFENTokenRequestFactory.Create(_configuration.UseMockAuthentication, 
                                                              config.Url,
                                                              new HashfileTokenCredentialFactory(config))
                                                      .Run(_configuration.AuthenticationConfiguration.BackendTimeoutMs);

            }
           
            return _currentToken;
        }
        private  bool IsCurrentTokenExpired()
        {
           // Having no token counts as expired, so the first call always fetches.
           return _currentToken.Map(token => token.IsExpired)
                 .IfNone(true);
        }
    }
}
