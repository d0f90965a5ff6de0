using System.Threading.Tasks;

namespace MilaRo.Core.Communication;

public partial class DescribeDispatchResult
{
    /// <summary>
    /// The route descriptions reach the hub inside the subscribe message, so a describe request
    /// has no reply of its own.
    /// </summary>
    public Task SendWith(IDhWebsocketClient websocketClient) => Task.CompletedTask;
}
