using MilaRo.Core.Communication;
using Milaro.Core.Model;
using Newtonsoft.Json.Linq;

namespace Milaro.Tests.Core;

/// <summary>
/// Test double for the hub connection: keeps the JSON the client would put on the wire.
/// </summary>
public class RecordingWebsocketClient : IDhWebsocketClient
{
    private readonly JsonTransportAdapter _adapter = new();

    public List<JObject> Sent { get; } = new();

    public Action<IDhMessage> OnSend { get; set; } = _ => { };

    public Task Send(IDhMessage message)
    {
        SendWithoutNotify(message);
        OnSend(message);
        return Task.CompletedTask;
    }

    public Task SendWithoutNotify(IDhMessage message)
    {
        lock (Sent)
            Sent.Add(JObject.Parse(_adapter.ToJson(message)));
        return Task.CompletedTask;
    }

    public void RegisterDispatch(DhMessageTypeEnum messageType, IDhDispatcher dhDispatcher)
    {
    }
}
