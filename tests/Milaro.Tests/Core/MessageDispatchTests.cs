/*
 * Feeds hub messages as JSON text through DhMessageAdapter into dispatchers and checks what
 * RecordingWebsocketClient records as sent. Forwards go to AckTheMessage wrapping
 * DhForwardDispatcher over a RoutingTable, so an incoming forward yields an ack and, when its
 * route gives a result or fails, a forward answer. Nacks and acks go to retry dispatchers sharing
 * one RetryTable, into which the third test registers every forward the client sends.
 */
using MilaRo.Core.Communication;
using MilaRo.Core.Communication.Retry;
using Milaro.Core.Model;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Milaro.Tests.Core;

public class MessageDispatchTests
{
    /// <summary>
    /// Builds a forward from server/hub to tenant/device; the tests register routes as
    /// Domain.Type.Name, so name "echo" reaches "milaro.client.onSuccess.echo". The payload is a
    /// JSON string whose Body field carries the route's input.
    /// </summary>
    private static string Forward(string transportId, string name, string payloadBody) =>
        new JObject
        {
            ["Type"] = "Forward",
            ["TransportId"] = transportId,
            ["Body"] = new JObject
            {
                ["Id"] = "message-1",
                ["From"] = new JObject { ["LocalizationCode"] = "IT", ["TenantId"] = "server", ["DeviceId"] = "hub" },
                ["To"] = new JObject { ["LocalizationCode"] = "IT", ["TenantId"] = "tenant", ["DeviceId"] = "device" },
                ["Function"] = new JObject { ["Domain"] = "milaro.client", ["Type"] = "onSuccess", ["Name"] = name },
                ["Payload"] = payloadBody,
                ["CallbackAction"] = new JObject { ["Queue"] = "answers" }
            }
        }.ToString();

    /// <summary>
    /// The adapter parses each text and hands it to AckTheMessage; its acks and the forward
    /// dispatcher's answers both go out through the recording client, so Sent holds them in send
    /// order.
    /// </summary>
    private static (RecordingWebsocketClient client, Action<string> receive) Client(RoutingTable table)
    {
        var client = new RecordingWebsocketClient();
        var dispatcher = new AckTheMessage(client, new DhAckResponseFactory(), new DhForwardDispatcher(table));
        var adapter = new DhMessageAdapter(client);
        return (client, text => adapter.Dispatch(dispatcher, text));
    }

    [Fact]
    public void A_forward_is_acked_and_answered_with_the_route_result()
    {
        var table = new RoutingTable().Route<string, string>("milaro.client.onSuccess.echo", s => s + "!").Table;
        var (client, receive) = Client(table);

        receive(Forward("t-1", "echo", "{\"Body\":\"hello\"}"));

        // The ack comes first, then the answer, and nothing else is sent for this forward.
        Assert.Equal(2, client.Sent.Count);
        var ack = client.Sent[0];
        Assert.Equal("Ack", (string)ack["Type"]);
        Assert.Equal("t-1", (string)ack["Body"]["TransportId"]);

        var answer = client.Sent[1];
        Assert.Equal("Forward", (string)answer["Type"]);
        // The answer travels under a new transport id, while Id and CallbackAction are kept and
        // From and To are swapped relative to the incoming forward.
        Assert.NotEqual("t-1", (string)answer["TransportId"]);
        var body = answer["Body"];
        Assert.Equal("message-1", (string)body["Id"]);
        Assert.Equal("device", (string)body["From"]["DeviceId"]);
        Assert.Equal("hub", (string)body["To"]["DeviceId"]);
        Assert.Equal("onSuccess", (string)body["Function"]["Type"]);
        Assert.Equal("answers", (string)body["CallbackAction"]["Queue"]);
        Assert.Equal("hello!", (string)JObject.Parse((string)body["Payload"])["Body"]);
    }

    [Fact]
    public void A_failing_or_unknown_route_answers_on_error_and_an_action_answers_nothing()
    {
        var actionRan = false;
        // Both routes take long because each payload Body is the number 5.
        var table = new RoutingTable()
            .Route<long, string>("milaro.client.onSuccess.fail", _ => throw new InvalidOperationException("printer jammed"))
            .RouteAction<long>("milaro.client.onSuccess.quiet", _ => actionRan = true)
            .Table;
        var (client, receive) = Client(table);

        receive(Forward("t-2", "fail", "{\"Body\":5}"));
        receive(Forward("t-3", "missing", "{\"Body\":5}"));
        receive(Forward("t-4", "quiet", "{\"Body\":5}"));

        // Acks are interleaved with answers, so only Forward entries are kept; they follow the
        // receive order, fail then missing, while quiet answers nothing.
        var answers = client.Sent.Where(m => (string)m["Type"] == "Forward").ToList();
        Assert.Equal(2, answers.Count);
        Assert.All(answers, a => Assert.Equal("onError", (string)a["Body"]["Function"]["Type"]));
        Assert.Equal("printer jammed", (string)JObject.Parse((string)answers[0]["Body"]["Payload"])["Body"]["Description"]);
        Assert.Contains("No routing entry", (string)JObject.Parse((string)answers[1]["Body"]["Payload"])["Body"]["Description"]);
        Assert.True(actionRan);
        Assert.Equal(3, client.Sent.Count(m => (string)m["Type"] == "Ack"));
    }

    [Fact]
    public void A_nacked_answer_is_resent_until_the_max_attempts_and_an_ack_stops_it()
    {
        var client = new RecordingWebsocketClient();
        var retryTable = new RetryTable(client, maxAttempts: 2);
        // As DhSubscription does: every forward sent is registered in the retry table.
        client.OnSend = message => retryTable.Add(message).GetAwaiter().GetResult();
        var adapter = new DhMessageAdapter(client);
        var nackDispatcher = new DhNackDispatcher(retryTable, TimeSpan.Zero);
        // The nack's own TransportId is arbitrary; its Body.TransportId names the forward being
        // refused.
        string Nack(string id) => $"{{\"Type\":\"Nack\",\"TransportId\":\"n\",\"Body\":{{\"TransportId\":\"{id}\",\"Error\":{{\"Description\":\"busy\"}}}}}}";

        var answer = new Milaro.Core.Models.ForwardMessage(new MessageId("m"), null, null,
            new DhPayload(new MilaRo.Core.Communication.Dto.Forward.DhFunctionDto(), "x"), null);
        client.Send(answer);
        var id = answer.TransportId.Value;

        for (var i = 0; i < 4; i++)
            adapter.Dispatch(nackDispatcher, Nack(id));

        // Four nacks with maxAttempts 2: the first two each cause a resend and the last two none,
        // so Sent holds 1 original plus 2 resends = 3, and Times reports 2.
        Assert.Equal(3, client.Sent.Count);
        Assert.Equal(2, retryTable.Times(answer.TransportId));

        // An ack naming the same transport id brings Times back to 0.
        adapter.Dispatch(new DhAckDispatcher(retryTable), $"{{\"Type\":\"Ack\",\"TransportId\":\"a\",\"Body\":{{\"TransportId\":\"{id}\"}}}}");
        Assert.Equal(0, retryTable.Times(answer.TransportId));
    }
}
