/*
 * Builds token credentials from the authentication configuration given at construction; each
 * Create call returns a new object holding its client id, client secret and login hash.
 */
using Milaro.Core.TorleNix;
using Milaro.Core.Models;

namespace Milaro.Functionalities.Services
{
    public class HashfileTokenCredentialFactory : IG3PTokenCredentialFactory
    {
        private readonly AuthenticationConfiguration _config;

        public HashfileTokenCredentialFactory(AuthenticationConfiguration config)
        {
            _config = config;
        }

        public VELREFENTokenCredentials Create()
        {
            return new(_config.ClientId, _config.ClientSecret, _config.LoginHash);
        }
    }
}
