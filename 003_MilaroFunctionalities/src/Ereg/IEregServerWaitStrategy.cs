/*
 * Wait returns a bool, and WaitStatus reports a WaitStatus value.
 */
namespace Milaro.Functionalities.Ereg
{
    public interface IEregServerWaitStrategy
    {
        bool Wait();

        WaitStatus WaitStatus();
    }
}
