/*
 * Contract with three calls for incrementing, decrementing and waiting on a busy state; the
 * interface itself fixes no counting rules.
 */
namespace Milaro.Core;

public interface IBusySemaphore
{
    void AddOne();
    void RemoveOne();
    void WaitIfBusy();
}
