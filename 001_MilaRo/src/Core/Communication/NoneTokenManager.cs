/*
 * Token manager whose GetToken returns None, so callers never get a token.
 */
using Milaro.Core.TorleNix;
using LanguageExt;
using static LanguageExt.Prelude;

namespace MilaRo.Core.Communication;

public class NoneTokenManager : ITokenManager
{
    public Option<VELREFENToken> GetToken()
    {
        return None;
    }
}
