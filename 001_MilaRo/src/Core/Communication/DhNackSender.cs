/*
 * Sends a negative acknowledgment whose error description is the given text, on a thread-pool
 * task. The nack carries a fixed transport id instead of one taken from a message.
 */
using System.Threading.Tasks;
using Milaro.Core.Model;

namespace MilaRo.Core.Communication;

public class DhNackSender : IDhNackSender
{
    private readonly IDhWebsocketClient _dhWebsocketClient;

    public DhNackSender(IDhWebsocketClient dhWebsocketClient)
    {
        _dhWebsocketClient = dhWebsocketClient;
    }

    public Task Send(string errorMessage)
    {
        return Task.Run(() =>
        {
            _dhWebsocketClient.Send(new NackResponse(nackedTransportId: "-1")
            {
                Error = new MilaRo.Core.Communication.Dto.DhError()
                {
                    Description = errorMessage,
                }
            });
        });
    }
}
