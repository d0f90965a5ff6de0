/*
 * Gives a VELREFENToken wrapped in Some when one is available, and None when it is not.
 */
using Milaro.Core.TorleNix;
using LanguageExt;

namespace MilaRo.Core.Communication;

public interface ITokenManager
{
    Option<VELREFENToken> GetToken();
}
