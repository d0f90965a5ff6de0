/*
 * Carries the challenge, the requesting device id and the account between the two steps of an
 * account-based token apply.
 */
namespace MilaRo.DeviceDiscovery.Core
{
    internal class AuthSession : Session
    {
        public AuthSession(string sessionId)
            : base(sessionId)
        {
        }
        public string Challenge { get; set; }
        public string RemoteDeviceId { get; set; }
        public string RemoteAccount { get; set; }
    }
}
