/*
 * Generic pass-through that forwards each message to DhWebsocketClient.Send. The constraint limits
 * TMessage to IDhMessage types, and the client's task is returned unchanged.
 */
using Milaro.Core.Model;
using System.Threading.Tasks;

namespace MilaRo.Core.Communication
{
    public class PublishCommandService<TMessage> where TMessage : IDhMessage
    {
        private readonly DhWebsocketClient _dhWebsocketClient;

        public PublishCommandService(DhWebsocketClient dhWebsocketClient)
        {
            _dhWebsocketClient = dhWebsocketClient;
        }

        public Task Send(TMessage message)
        {
            return _dhWebsocketClient.Send(message);
        }
    }
}
