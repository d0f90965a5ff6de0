/*
 * Creates a VELREFENTokenCredentials value from a call that takes no arguments.
 */
namespace Milaro.Core.TorleNix;

public interface IG3PTokenCredentialFactory
{
    VELREFENTokenCredentials Create();
}
