/*
 * Readiness flags of the eReg device, as GetStatus returns them.
 */
namespace Milaro.EReg.Services;

public interface IEregStatus
{
    bool EregIsReady { get; }
    bool EregIsBusy { get; }
}
