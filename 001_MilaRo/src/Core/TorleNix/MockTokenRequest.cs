using LanguageExt;

namespace Milaro.Core.TorleNix
{
    public class MockTokenRequest : IG3PTokenRequest
    {
        /// <summary>
        /// Ignores the timeout and returns Some with a fresh MockToken on every call.
        /// </summary>
        public Option<VELREFENToken> Run(int? timeoutMs)
        {
            return new MockToken();
        }
    }
}
