/*
 * Runs DhWebsocketClient against Peer, an HttpListener that upgrades one request to a websocket,
 * records each received text and sends texts on demand. Connected makes the client open its
 * connection with a throwaway nack and waits until Peer has it, so later sends from Peer reach a
 * live socket. The third test instead points DhSubscription at a port where nothing listens.
 */
using System.Net;
using System.Net.WebSockets;
using System.Text;
using LanguageExt;
using Milaro.Core;
using Milaro.Core.Common;
using Milaro.Core.Model;
using Milaro.Core.Models;
using MilaRo.Core.Communication;
using MilaRo.Core.Communication.Dto;
using MilaRo.Core.Communication.Retry;
using Xunit;
using static LanguageExt.Prelude;

namespace Milaro.Tests.Core;

/// <summary>
/// The client's own websocket handling against a websocket peer on a loopback port: ack waits,
/// nacks of texts it can't process, and the subscription start's timeout.
/// </summary>
public class WebsocketClientTests
{
    /// <summary>
    /// Takes one connection, keeps every text it receives and sends texts when asked.
    /// </summary>
    private sealed class Peer
    {
        private readonly HttpListener _listener = new();
        /// <summary>
        /// Completes once the websocket is accepted, so Send waits for the client to connect.
        /// </summary>
        private readonly TaskCompletionSource<WebSocket> _socket = new();
        public List<string> Received { get; } = new();
        public Uri Url { get; }

        public Peer()
        {
            var port = ProgramFixture.FreePort();
            Url = new Uri($"ws://127.0.0.1:{port}/");
            // HttpListener takes an http prefix; the client dials the same port with ws.
            _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            _listener.Start();
            // Accepting runs in the background, so the constructor returns while it waits for the
            // client.
            _ = Accept();
        }

        private async Task Accept()
        {
            // Only one context is taken, so the peer serves a single connection.
            var socket = (await (await _listener.GetContextAsync()).AcceptWebSocketAsync(null)).WebSocket;
            _socket.SetResult(socket);
            var buffer = new byte[65536];
            while (socket.State == WebSocketState.Open)
            {
                var result = await socket.ReceiveAsync(buffer, default);
                // Stored under the lock because tests read Received from other threads through
                // HasReceived.
                lock (Received) Received.Add(Encoding.UTF8.GetString(buffer, 0, result.Count));
            }
        }

        public async Task Send(string text) =>
            await (await _socket.Task).SendAsync(Encoding.UTF8.GetBytes(text), WebSocketMessageType.Text, true, default);

        public Task<bool> HasReceived(string part)
        {
            // A substring match, wrapped in a finished task to fit the condition WaitUntil takes.
            lock (Received) return Task.FromResult(Received.Any(text => text.Contains(part)));
        }
    }

    private static async Task<DhWebsocketClient> Connected(DhWebsocketClient client, Peer peer)
    {
        // The client connects on its first send.
        await client.SendWithoutNotify(new NackResponse(nackedTransportId: "hello"));
        await ProgramFixture.WaitUntil(() => peer.HasReceived("hello"), 10000);
        return client;
    }

    /// <summary>
    /// Yields Some(text) only for a response message with exactly this text; any other message
    /// gives None.
    /// </summary>
    private static FutureMap<IDhWebsocketResponseMessage, string> WaitFor(string text) =>
        new(message => (message as DhWebsocketResponseMessage)?.Text == text ? Some(text) : None);

    [Fact]
    public async Task A_later_ack_wait_keeps_listening_when_an_earlier_one_times_out()
    {
        var peer = new Peer();
        using var client = await Connected(new DhWebsocketClient(peer.Url), peer);
        var first = WaitFor("first");
        var second = WaitFor("second");
        client.Subscribe(first);
        client.Subscribe(second);

        // Nothing sends "first", so its 100 wait ends empty; second must still receive afterwards.
        Assert.True((await first.WaitValue(100)).IsNone);
        // The wait starts before the peer sends, so the answer cannot arrive unobserved.
        var answer = second.WaitValue(5000);
        await peer.Send("second");

        Assert.Equal("second", (await answer).IfNone(""));
    }

    [Fact]
    public async Task A_text_of_no_known_type_is_nacked_by_a_client_built_without_an_ack_factory()
    {
        var peer = new Peer();
        var busy = new BusySemaphore();
        using var client = await Connected(new DhWebsocketClient(peer.Url, busy), peer);
        // Only a Forward dispatcher is registered, and "just text" is of no known message type.
        client.RegisterDispatch(DhMessageTypeEnum.Forward, new DhAckDispatcher(new RetryTable(client)));

        await peer.Send("just text");

        await ProgramFixture.WaitUntil(() => peer.HasReceived("I can't process this message"), 10000);
        Assert.False(busy.IsBusy);
    }

    [Fact]
    public void Start_with_a_timeout_gives_up_when_the_hub_never_answers()
    {
        var address = new DhAddressDto("IT", "tenant", "device");
        // AckTimeout of 300 ms is below the 1000 passed to Start.
        var options = new DhSubscriptionOptions(address) { AckTimeout = TimeSpan.FromMilliseconds(300) };
        using var subscription = new DhSubscription(new RoutingTable(), options,
            new DhWebsocketClient(new Uri($"ws://127.0.0.1:{ProgramFixture.FreePort()}/api/milaro/v1")));

        // Run on the pool so a Start that hangs is cut off by the 20000 ms Wait instead of
        // blocking the test.
        var start = Task.Run(() => subscription.Start(timeout: 1000));

        Assert.True(start.Wait(20000), "Start did not return");
        // Success maps to ErrorEnum.Update, so only an error whose type is TimedOut passes.
        Assert.Equal(ErrorEnum.TimedOut, start.Result.Match(_ => ErrorEnum.Update, error => error.Type));
    }
}
