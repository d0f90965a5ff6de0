/*
 * Sends an acknowledgment over the websocket by wrapping a transport id's value in an AckResponse.
 */
using System.Threading.Tasks;
using Milaro.Core.Model;


namespace MilaRo.Core.Communication;

public class DhAckSender : IDhAckSender
{
    private readonly IDhWebsocketClient _dhWebsocketClient;

    public DhAckSender(IDhWebsocketClient dhWebsocketClient)
    {
        _dhWebsocketClient = dhWebsocketClient;
    }

    /// <summary>
    /// The client's send is awaited, so a caller awaiting this task sees its completion or failure.
    /// </summary>
    public async Task Send(TransportId transportId)
    {
        var ackResponse = new AckResponse(ackedTransportId: transportId.Value);
        await _dhWebsocketClient.Send(ackResponse);
    }
}
