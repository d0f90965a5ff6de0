/*
 * Chooses the token request: the mock one when mock authentication is on, otherwise a real request
 * with credentials built by the factory.
 */
using Milaro.Core.Common;

namespace Milaro.Core.TorleNix
{
    public class VELREFENTokenRequestFactory
    {
        public static IG3PTokenRequest Create(bool useMockAuthentication, string url, IG3PTokenCredentialFactory credentialsFactory)
        {
            if (useMockAuthentication)
            {
                return new MockTokenRequest();
            }
            // Credentials are created only here, so in mock mode the credentials factory and the
            // url are never used.
            return new VELREFENTokenRequest(url, credentialsFactory.Create());
        }
    }
}
