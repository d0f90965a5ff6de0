/*
 * Contract for an application that reports whether it has stopped and can be stopped
 * asynchronously.
 */
using System.Threading.Tasks;

namespace Milaro.Main
{
    public interface IApp
    {
        bool Stopped { get; }

        Task StopAsync();
    }
}
