/*
 * Wraps a Websocket.Client connection to the hub and turns IDhMessage objects into JSON text for
 * it. The connection starts on the first send. Each socket the library opens gets the current
 * bearer token and, when a pong rate is set, a keep-alive interval. Subscribe attaches short-lived
 * listeners that feed incoming text to one FutureMap; they stop when it completes or when a newer
 * Subscribe replaces them. RegisterDispatch attaches lasting listeners that hand text messages of
 * one type to a dispatcher, and reconnections after the first connection are raised as
 * Reconnection.
 */
using System;
using System.Net.WebSockets;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Milaro.Core;
using Milaro.Core.Common;
using Milaro.Core.TorleNix;
using Milaro.Core.Models;
using Milaro.Core.Model;
using LanguageExt;
using LanguageExt.UnsafeValueAccess;
using Newtonsoft.Json.Linq;
using Serilog;
using Websocket.Client;
using static LanguageExt.Prelude;
using Exception = System.Exception;
using JsonReaderException = Newtonsoft.Json.JsonReaderException;

namespace MilaRo.Core.Communication
{
  public class DhWebsocketClient : IDisposable, IDhWebsocketClient
  {
    public WebsocketClient WebsocketClient { get; }

    private readonly IDhNackSender _nackSender;
    private readonly JsonTransportAdapter _jsonTransportAdapter;
    private readonly DhMessageAdapter _adapter;
     private readonly ILogger _log;
     private readonly ITokenManager _tokenManager;
     private readonly IBusySemaphore _busySemaphore;
     private bool _disposed;
     private bool _started = false;

     public event EventHandler<DhReconnectedEventArgs> Reconnection;
     public event EventHandler<DhMessageSentEventArgs> MessageSent;
    private Option<int> PongRateMillis { get; }
    private int _errorReconnectTimeout;
      private CancellationTokenSource _subscribeTokenSource;
      private int? _checkServerTimeout;

    public DhWebsocketClient(Uri url, IDhAckResponseFactory ackResponseFactory, Option<int> pongRateMillis, ITokenManager tokenManager, IBusySemaphore busySemaphore)
    {
       // Without a factory the default one makes the nack sender.
       _nackSender = (ackResponseFactory ?? new DhAckResponseFactory()).NewNackSender(this);
       _tokenManager = tokenManager;
       _busySemaphore = busySemaphore;
       _disposed = false;

       PongRateMillis = pongRateMillis;

       WebsocketClient = GetWebsocketClient(url);

       // With a pong rate, no silence timeout is set. Without one, the library reconnects when no
       // message arrives for 60 000 ms.
       CheckServerTimeout = PongRateMillis
          .Some(_ => Option<int>.None)
          .None(() => 60_000);

       // Wait before the library reconnects after a connection error: 10 s.
       ErrorReconnectTimeout = 10_000;

       _jsonTransportAdapter = new JsonTransportAdapter();
       _adapter = new DhMessageAdapter(this);
       _log = Log.Logger.ForContext<DhWebsocketClient>();
    }

    public DhWebsocketClient(Uri url, Option<int> pongRateMillis, ITokenManager tokenManager) : this(url, null, pongRateMillis, tokenManager, new BusySemaphore()) { }

    public DhWebsocketClient(Uri url)
       : this(url, None, new NoneTokenManager()) { }

    public DhWebsocketClient(Uri url, IDhAckResponseFactory ackResponseFactory) 
       : this(url, ackResponseFactory, None, new NoneTokenManager(), new BusySemaphore()) { }

    public DhWebsocketClient(Uri url, IBusySemaphore busySemaphore) 
       : this(url, null, None, new NoneTokenManager(), busySemaphore) { }

      public Option<int> CheckServerTimeout
      {
         get
         {
            if(_checkServerTimeout.HasValue)
               return Some(_checkServerTimeout);

            return None;
         }
         set
         {
            // Writes through to the library. None sets ReconnectTimeout to null, which turns the
            // silence check off; Some(30_000) sets it to 30 s.
            _checkServerTimeout = value.IsNone 
               ? null
               : value.ValueUnsafe();

            WebsocketClient.ReconnectTimeout = _checkServerTimeout.HasValue 
               ? TimeSpan.FromMilliseconds(_checkServerTimeout.Value)
               : null;
         }
      }

      public int ErrorReconnectTimeout
      {
         get => _errorReconnectTimeout;
         set
         {
            _errorReconnectTimeout = value;
            WebsocketClient.ErrorReconnectTimeout = TimeSpan.FromMilliseconds(_errorReconnectTimeout);
         }
      }

      public Uri Url => WebsocketClient.Url;

     private WebsocketClient GetWebsocketClient(Uri url)
     {
       var websocket = NewWebsocketClient(url);

       websocket
          .ReconnectionHappened
          .Skip(1)
          .ObserveOn(TaskPoolScheduler.Default)
          .Subscribe(info => { OnReconnection(new(info)); });

        
       return websocket;
     }

     private WebsocketClient NewWebsocketClient(Uri url)
     {
         // The library calls this factory each time it opens a socket, including on reconnects, so
         // the token is fetched fresh for every connection.
         return new WebsocketClient(url, () =>
         {
            var clientWebSocket = new ClientWebSocket();

            PongRateMillis
               .IfSome(keepAliveInterval =>
               {
                  // For example, a pong rate of 15000 sets a 15 s keep-alive interval on the
                  // socket.
                  clientWebSocket.Options.KeepAliveInterval = TimeSpan.FromMilliseconds(keepAliveInterval);
               });

            _tokenManager
               .GetToken()
               .IfSome(tokenValue => { clientWebSocket.Options.SetRequestHeader("Authorization", "Bearer " + tokenValue.Value); });

            return clientWebSocket;
         });
      }

      public async Task Send(IDhMessage message)
      {
         // MessageSent is raised only after the text is queued with the library. SendWithoutNotify
         // skips this event, so listeners such as DhSubscription's retry registration never see
         // those messages.
         await SendWithoutNotify(message);
         OnMessageSent(new(message));
      }

      public async Task SendWithoutNotify(IDhMessage message)
      {
         var jsonMessage = _jsonTransportAdapter.ToJson(message);
         await Send(jsonMessage);
      }

      private async Task Send(string transportJson)
      {
         // Connects on first use, so the time this connect takes counts toward any timeout the
         // caller puts around Send.
         await Start();
         _log.Debug("WEBSOCKET_CLIENT-Sending: " + transportJson);
         WebsocketClient.Send(transportJson);
      }

      private async Task Start()
      {
         if(!_started)
         {
            await WebsocketClient.Start();
            _started = true;
         }
      }

      public void Subscribe<T>(FutureMap<IDhWebsocketResponseMessage, T> waitAck)
      {
         // Ends the previous wait's listeners, if there are any, so only one ack wait listens at a
         // time.
         _subscribeTokenSource?.Cancel();

         var token = StopListeningWhenAckOrTimeout(waitAck);

         WebsocketClient
            .MessageReceived
            .ObserveOn(TaskPoolScheduler.Default)
            .Where(message => message.MessageType == WebSocketMessageType.Text)
            .Subscribe(message =>
            {
               _log.Debug("WEBSOCKET_CLIENT-Trying to ack this: " + message.Text);
               // Every text message is offered; the FutureMap's evaluator decides whether it
               // completes the wait.
               waitAck.TryComplete(new DhWebsocketResponseMessage(message));
            }, token);

         WebsocketClient
            .DisconnectionHappened
            .ObserveOn(TaskPoolScheduler.Default)
            .Subscribe(info =>
               {
                  _log.Warning($"Disconnection while waiting ack for subscription request: {info.CloseStatus}");
                  // A 401 in the disconnect exception completes the wait with BadTokenError and
                  // disposes the library client.
                  if (IsBadToken(info))
                  {
                     waitAck.TryComplete(new BadTokenError(info.Exception?.Message));
                     WebsocketClient.Dispose();
                  }
               }
               , token);
      }

      /// <summary>
      /// A disconnect with no exception is not treated as a bad token.
      /// </summary>
      private bool IsBadToken(DisconnectionInfo info) => info.Exception?.Message.Contains("401") ?? false;

      public void RegisterDispatch(DhMessageTypeEnum messageType, IDhDispatcher dhDispatcher)
      {
         // These listeners are never cancelled. SelectMany evaluates each text message on the
         // thread pool, so messages can be dispatched concurrently and out of order.
         WebsocketClient
            .MessageReceived
            .Where(message => message.MessageType == WebSocketMessageType.Text)
            .SelectMany(message =>
               Observable.Start(() =>
               {
                  EvaluateDispatch(messageType, dhDispatcher, message);
               }, TaskPoolScheduler.Default)
            )
            .Subscribe();
      }

      private bool IsInAKnownFormat(string messageText)
      {
         return MatchesThisMessageType(messageText, DhMessageTypeEnum.Forward) ||
                MatchesThisMessageType(messageText, DhMessageTypeEnum.Ack) ||
                MatchesThisMessageType(messageText, DhMessageTypeEnum.Nack);
      }

      private void EvaluateDispatch(DhMessageTypeEnum messageType, IDhDispatcher dhDispatcher, ResponseMessage message)
      {
         string messageText = message.Text;

         // Every registered dispatcher runs this check on every message. With Forward, Ack and
         // Nack all registered, an unrecognised message is nacked three times, once per
         // registration.
         if (IsInAKnownFormat(messageText))
         {
            // A known message of another type is ignored here, because the listener registered for
            // its own type handles it.
            if (MatchesThisMessageType(messageText, messageType) && !SendNackIfNotAJson(messageType, message, messageText))
            {
               // The busy count rises for the dispatch and falls in finally, even when Dispatch
               // throws.
               _busySemaphore.AddOne();
               try
               {
                  _adapter.Dispatch(dhDispatcher, messageText);
               }
               finally
               {
                  _busySemaphore.RemoveOne();
               }
            }
         }
         else
         {
            SendNack(messageType, message);
         }
      }

      /// <summary>
      /// True when the text is not JSON and was nacked, so it is not dispatched.
      /// </summary>
      private bool SendNackIfNotAJson(DhMessageTypeEnum messageType, ResponseMessage message, string messageText)
      {
         try
         {
            // Only a JsonReaderException leads to a nack; other exceptions are not caught here.
            JObject.Parse(message.Text);
            return false;
         }
         catch (JsonReaderException e)
         {
            _log.Error($"WEBSOCKET_CLIENT-{messageText} is not a of type {messageType}", e);
            SendNack(messageType, message, e);
            return true;
         }
      }

      private void SendNack(DhMessageTypeEnum messageType, ResponseMessage message, JsonReaderException ex = null)
      {
         // The nack text names the expected type and the received message, plus the reader's error
         // when parsing failed.
         _nackSender
            .Send($"WEBSOCKET_CLIENT-I'm processing only messages of type {messageType}. I can't process this message {message}. {(ex != null ? "Error " + ex.Message : "")}");
      }

      private CancellationToken StopListeningWhenAckOrTimeout<T>(FutureMap<IDhWebsocketResponseMessage, T> waitAck)
      {
         // Stored in the field so that the next Subscribe can cancel it.
         var tokenSource = _subscribeTokenSource = new CancellationTokenSource();

         // Each wait cancels only its own listeners, never those of a later Subscribe.
         waitAck.Completed += (sender, args) =>
         {
            _log.Debug($"WEBSOCKET_CLIENT-Stopping to listen for acks. Has completed: {args.HasCompleted}. Another cancellation in progress: {tokenSource.IsCancellationRequested}");
            // Skipped when a newer Subscribe has already cancelled this source.
            if(!tokenSource.IsCancellationRequested)
               tokenSource.Cancel();
         };
            
         return tokenSource.Token;
      }

      private bool MatchesThisMessageType(string text, DhMessageTypeEnum messageType) => MessageTypeMatcher.Match(messageType, text);

      private void OnReconnection(DhReconnectedEventArgs e)
      {
         Reconnection?.Invoke(this, e);
      }

      private void OnMessageSent(DhMessageSentEventArgs e)
      {
         MessageSent?.Invoke(this, e);
      }

      public void Stop()
      {
         // Closes with a normal-closure status. The instance is not disposed and can still be
         // disposed later.
         WebsocketClient.Stop(WebSocketCloseStatus.NormalClosure, "Client was asked to be closed");
      }

      private void Dispose(bool disposing)
      {
         // Repeated calls do nothing. On the finalizer path, the library client is not disposed
         // here.
         if (!_disposed)
         {
            if (disposing)
            {
               WebsocketClient?.Dispose();
            }
            _disposed = true;
         }
      }

      public void Dispose()
      {
         Dispose(true);
         GC.SuppressFinalize(this);
      }

      ~DhWebsocketClient() => Dispose(false);
   }
}
