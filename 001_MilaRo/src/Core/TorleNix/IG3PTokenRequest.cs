/*
 * Runs a token request with an optional timeoutMs and gives either Some token or None.
 */
using LanguageExt;

namespace Milaro.Core.TorleNix;

public interface IG3PTokenRequest
{
    Option<VELREFENToken> Run(int? timeoutMs = null);
}
