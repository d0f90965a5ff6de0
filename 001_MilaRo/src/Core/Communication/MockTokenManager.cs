/*
 * Token manager whose GetToken returns Some with a new MockToken.
 */
using Milaro.Core.TorleNix;
using LanguageExt;

namespace MilaRo.Core.Communication;

public class MockTokenManager : ITokenManager
{
    public Option<VELREFENToken> GetToken()
    {
        return new MockToken();
    }
}
