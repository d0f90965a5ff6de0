// Stand-in for the outside device-hub server (not the real server): keeps the last subscribed
// websocket client, acks what it sends, forwards commands to it and matches its answers, and records
// broadcasts, PublishCommands and other forwards. Envelope: {Type, TransportId, Body}.
using System.Collections.Concurrent;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;

namespace DeviceHubServer;

public class DeviceHub
{
    // Member order of the client's message-type enum, used when a Type arrives as a number.
    private static readonly string[] MessageTypes = { "Subscribe", "Forward", "Ack", "Nack", "Describe", "PublishCommand" };
    private static readonly JsonNodeOptions CaseInsensitive = new() { PropertyNameCaseInsensitive = true };

    private readonly string _serverDeviceId;
    private readonly Recorder _recorder;
    private readonly ConcurrentDictionary<string, PendingCommand> _byTransportId = new();
    private readonly ConcurrentDictionary<string, PendingCommand> _byMessageId = new();
    private readonly object _lock = new();
    private Session _current;
    private JsonNode _lastSubscription;
    private int _subscribeCount;

    public DeviceHub(IConfiguration config, Recorder recorder)
    {
        _serverDeviceId = config["ServerDeviceId"];
        _recorder = recorder;
    }

    private class Session
    {
        public WebSocket Socket;
        public JsonNode Address;
        public readonly SemaphoreSlim SendLock = new(1, 1);
    }

    private class PendingCommand
    {
        public string Id;
        public string TransportId;
        public bool NoAnswer;
        public readonly TaskCompletionSource<(int Status, JsonNode Body)> Result =
            new(TaskCreationOptions.RunContinuationsAsynchronously);
    }

    public async Task RunSession(WebSocket socket)
    {
        var session = new Session { Socket = socket };
        Log("websocket connected");
        try
        {
            var buffer = new byte[16 * 1024];
            var message = new MemoryStream();
            while (true)
            {
                var received = await socket.ReceiveAsync(buffer, CancellationToken.None);
                if (received.MessageType == WebSocketMessageType.Close)
                    break;
                message.Write(buffer, 0, received.Count);
                if (!received.EndOfMessage)
                    continue;
                var text = Encoding.UTF8.GetString(message.ToArray());
                message.SetLength(0);
                await Handle(session, text);
            }
        }
        catch (WebSocketException e)
        {
            Log("websocket error: " + e.Message);
        }
        finally
        {
            lock (_lock)
                if (_current == session)
                    _current = null;
            Log("websocket disconnected");
        }
    }

    private async Task Handle(Session session, string text)
    {
        JsonObject envelope;
        try
        {
            envelope = JsonNode.Parse(text, CaseInsensitive) as JsonObject;
        }
        catch (System.Text.Json.JsonException)
        {
            envelope = null;
        }
        if (envelope == null)
        {
            Log("<- not a JSON object: " + text);
            return;
        }

        var type = MessageTypeName(envelope["Type"]);
        var transportId = envelope["TransportId"]?.ToString();
        var body = envelope["Body"];
        switch (type)
        {
            case "Subscribe":
                Log($"<- Subscribe {transportId} to {body?["To"]?.ToJsonString()} with routes: {RouteKeys(body)}");
                await Send(session, "Ack", new JsonObject { ["TransportId"] = transportId });
                lock (_lock)
                {
                    session.Address = body?["To"]?.DeepClone();
                    _lastSubscription = body?.DeepClone();
                    _subscribeCount++;
                    _current = session;
                }
                break;
            case "Ack":
            case "Nack":
                ReceiveAck(type, body);
                break;
            case "Forward":
                Log("<- " + text);
                await Send(session, "Ack", new JsonObject { ["TransportId"] = transportId });
                ReceiveForward(body);
                break;
            case "PublishCommand":
                Log("<- " + text);
                await Send(session, "Ack", new JsonObject { ["TransportId"] = transportId });
                _recorder.Record("publishCommand", body, true);
                break;
            default:
                Log("<- (not handled) " + text);
                break;
        }
    }

    /// <summary>
    /// The client sends its Nacks with Type "Ack" and an Error in the body, so both count as a Nack
    /// when Error is set.
    /// </summary>
    private void ReceiveAck(string type, JsonNode body)
    {
        var ackedId = body?["TransportId"]?.ToString();
        var isNack = type == "Nack" || body?["Error"] != null;
        Log($"<- {(isNack ? "Nack" : "Ack")} of {ackedId}{(isNack ? ": " + body.ToJsonString() : "")}");
        if (ackedId == null || !_byTransportId.TryGetValue(ackedId, out var command))
            return;
        if (isNack)
            command.Result.TrySetResult((502, body.DeepClone()));
        else if (command.NoAnswer)
            command.Result.TrySetResult((202, new JsonObject { ["Id"] = command.Id, ["TransportId"] = command.TransportId }));
    }

    private void ReceiveForward(JsonNode body)
    {
        var id = body?["Id"]?.ToString();
        if (body?["To"]?["Type"]?.ToString() == "Broadcast")
        {
            _recorder.Record("broadcast", body, true);
            return;
        }
        if (id != null && _byMessageId.TryGetValue(id, out var command))
        {
            var isError = body["Function"]?["Type"]?.ToString() == "onError";
            command.Result.TrySetResult((isError ? 500 : 200, PayloadBody(body["Payload"])));
            return;
        }
        _recorder.Record("forward", body, true);
    }

    /// <summary>
    /// Payload is a JSON text {"Body": value}; an object payload is read as it is.
    /// </summary>
    private static JsonNode PayloadBody(JsonNode payload)
    {
        var head = payload is JsonValue value && value.TryGetValue<string>(out var text)
            ? JsonNode.Parse(text, CaseInsensitive)
            : payload;
        return head?["Body"]?.DeepClone();
    }

    public async Task<(int Status, JsonNode Body)> SendCommand(string domain, string type, string name,
        JsonNode argument, int timeoutMs, bool noAnswer)
    {
        Session session;
        lock (_lock)
            session = _current;
        if (session == null)
            return (503, new JsonObject { ["error"] = "no subscribed client" });

        var command = new PendingCommand
        {
            Id = Guid.NewGuid().ToString(),
            TransportId = Guid.NewGuid().ToString(),
            NoAnswer = noAnswer
        };
        var to = session.Address?.DeepClone();
        var from = new JsonObject
        {
            ["LocalizationCode"] = to?["LocalizationCode"]?.ToString(),
            ["TenantId"] = to?["TenantId"]?.ToString(),
            ["DeviceId"] = _serverDeviceId
        };
        var body = new JsonObject
        {
            ["Id"] = command.Id,
            ["From"] = from,
            ["To"] = to,
            ["Function"] = new JsonObject { ["Domain"] = domain, ["Type"] = type, ["Name"] = name },
            ["Payload"] = new JsonObject { ["Body"] = argument?.DeepClone() }.ToJsonString()
        };

        _byTransportId[command.TransportId] = command;
        _byMessageId[command.Id] = command;
        try
        {
            await Send(session, "Forward", body, command.TransportId);
            var finished = await Task.WhenAny(command.Result.Task, Task.Delay(timeoutMs));
            if (finished != command.Result.Task)
            {
                Log($"   no {(noAnswer ? "ack" : "answer")} for {domain}.{type}.{name} (Id {command.Id}) within {timeoutMs} ms");
                return (504, new JsonObject { ["error"] = $"no {(noAnswer ? "ack" : "answer")} within {timeoutMs} ms", ["Id"] = command.Id });
            }
            return command.Result.Task.Result;
        }
        finally
        {
            _byTransportId.TryRemove(command.TransportId, out _);
            _byMessageId.TryRemove(command.Id, out _);
        }
    }

    /// <summary>
    /// Sends a close frame to the subscribed client; the receive loop ends when the client answers it.
    /// </summary>
    public async Task<bool> Drop()
    {
        Session session;
        lock (_lock)
            session = _current;
        if (session == null)
            return false;
        Log("-> closing the client's websocket");
        await session.SendLock.WaitAsync();
        try
        {
            await session.Socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "dropped by the server", CancellationToken.None);
        }
        finally
        {
            session.SendLock.Release();
        }
        return true;
    }

    public JsonObject Subscriptions()
    {
        lock (_lock)
            return new JsonObject
            {
                ["count"] = _subscribeCount,
                ["connected"] = _current != null,
                ["last"] = _lastSubscription?.DeepClone()
            };
    }

    private static async Task Send(Session session, string type, JsonNode body, string transportId = null)
    {
        var envelope = new JsonObject
        {
            ["Type"] = type,
            ["TransportId"] = transportId ?? Guid.NewGuid().ToString(),
            ["Body"] = body
        };
        var text = envelope.ToJsonString();
        await session.SendLock.WaitAsync();
        try
        {
            // After Drop sent its close frame, messages still arrive until the client closes too.
            if (session.Socket.State != WebSocketState.Open)
            {
                Log("   (socket closing, not sent) " + text);
                return;
            }
            Log("-> " + text);
            await session.Socket.SendAsync(Encoding.UTF8.GetBytes(text), WebSocketMessageType.Text, true, CancellationToken.None);
        }
        finally
        {
            session.SendLock.Release();
        }
    }

    private static string MessageTypeName(JsonNode type)
    {
        if (type is JsonValue value && value.TryGetValue<int>(out var number))
            return number >= 0 && number < MessageTypes.Length ? MessageTypes[number] : null;
        var name = type?.ToString();
        return MessageTypes.FirstOrDefault(known => string.Equals(known, name, StringComparison.OrdinalIgnoreCase));
    }

    private static string RouteKeys(JsonNode body) =>
        body?["Descriptions"] is JsonArray descriptions
            ? string.Join(", ", descriptions.Select(d =>
                $"{d?["Function"]?["Domain"]}.{d?["Function"]?["Type"]}.{d?["Function"]?["Name"]}"))
            : "(none)";

    public static void Log(string text) => Console.WriteLine($"{DateTime.Now:HH:mm:ss.fff} {text}");
}

/// <summary>
/// What the server received, by name: sink posts, broadcasts, PublishCommands, other forwards.
/// </summary>
public class Recorder
{
    private readonly ConcurrentDictionary<string, JsonArray> _records = new(StringComparer.OrdinalIgnoreCase);

    public void Record(string name, JsonNode body, bool authorized)
    {
        DeviceHub.Log($"   recorded {name}{(authorized ? "" : " (no valid token)")}: {body?.ToJsonString()}");
        var entry = new JsonObject
        {
            ["receivedAt"] = DateTimeOffset.Now.ToString("O"),
            ["authorized"] = authorized,
            ["body"] = body?.DeepClone()
        };
        var list = _records.GetOrAdd(name, _ => new JsonArray());
        lock (list)
            list.Add(entry);
    }

    public JsonArray Recorded(string name)
    {
        if (!_records.TryGetValue(name, out var list))
            return new JsonArray();
        lock (list)
            return (JsonArray)list.DeepClone();
    }
}
