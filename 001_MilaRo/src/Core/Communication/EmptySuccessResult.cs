/*
 * Dispatch result that sends nothing; SendWith returns an already-completed task, so there is no
 * reply to the server.
 */
using System.Threading.Tasks;

namespace MilaRo.Core.Communication;

public class EmptySuccessResult : IDispatchResult
{
     public Task SendWith(IDhWebsocketClient dhWebsocketClient)
     {
          return Task.CompletedTask;
     }

     public override string ToString()
     {
          return nameof(EmptySuccessResult);
     }
}
