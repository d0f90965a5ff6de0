/*
 * Immutable client id, secret and login hash for the token request. A null or empty LoginHash
 * means VELREFENTokenRequest sends no login-hash header.
 */
namespace Milaro.Core.TorleNix
{
    public class VELREFENTokenCredentials
    {
        public VELREFENTokenCredentials(string clientId, string secret, string loginHash)
        {
            ClientId = clientId;
            Secret = secret;
            LoginHash = loginHash;
        }

        public string ClientId { get; }
        public string Secret { get; }
        public string LoginHash { get; }
    }
}
