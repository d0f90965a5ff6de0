/*
 * Subscribes a device, given by tenant and device id, to a message hub over a DhWebsocketClient,
 * then connects the client's incoming Forward, Ack and Nack messages to dispatchers. Start and
 * StartAsync send a SubscribeMessage built from the routing table and wait for the matching reply.
 * They raise ConnectionEstablished or ConnectionError, and they register the dispatchers only when
 * the reply is an Ack. Each Forward message the client sends is recorded in a RetryTable, which
 * the Ack and Nack dispatchers share. After a reconnection, the subscription is sent again for as
 * long as the hub keeps replying without an Ack.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MilaRo.Core.Communication.Dto;
using MilaRo.Core.Communication.Retry;
using Milaro.Core.Common;
using Milaro.Core.TorleNix;
using Milaro.Core.Model;
using Milaro.Core.Models;
using LanguageExt;
using Serilog;
using static LanguageExt.Prelude;

namespace MilaRo.Core.Communication
  {
   public class DhSubscription : IDisposable, IDhSubscription
   {
      public event EventHandler<ConnectionEstablishedEventArgs> ConnectionEstablished;
      public event EventHandler<ConnectionErrorEventArgs> ConnectionError;

      private readonly Uri _url;
      /// <summary>
      /// Milliseconds; used both as the limit for handing the subscription to the socket and as the
      /// wait for its reply. The default is 5000.
      /// </summary>
      private readonly int _ackTimeout;
      private readonly ILogger _log;
      private bool _disposed;

      private readonly DhAckResponseFactory _dhAckResponseFactory;
      private readonly RetryTable _retryTable;
      private readonly TimeSpan _sendRetryDelay;
      private readonly DhAddressDto _subscriptionAddress;

      private readonly int _replicaId;
      /// <summary>
      /// This field and _sendRetryDelay both come from options.SendRetryDelay. This one, in
      /// milliseconds, is the pause between resubscriptions; the other, a TimeSpan, goes to the
      /// Nack dispatcher.
      /// </summary>
      private readonly int _reSubscribeDelay;
      private readonly WorkstationInfo _workstationInfo;

      public RoutingTable RoutingTable { get; }

      public bool ReconnectOnLostConnection { get; set; }

      public DhWebsocketClient WebsocketClient { get; private set; }

      /// <summary>
      /// Builds the address from a MockToken's localization code plus the given tenant and device
      /// ids. Both convenience constructors use it.
      /// </summary>
      private static DhAddressDto MockSubscriptionAddress(string tenantId, string deviceId) => new MockToken().Then(token => new DhAddressDto(token.Data.LocalizationCode, tenantId, deviceId));

      public DhSubscription(string tenantId, string deviceId, RoutingTable routingTable, DhWebsocketClient websocketClient, int replicaId = 0)
         : this(routingTable, new DhSubscriptionOptions(MockSubscriptionAddress(tenantId, deviceId), replicaId), websocketClient) { }
      
      /// <summary>
      /// With the defaults, ackTimeout 5000 becomes an AckTimeout of 5 s, and the routing table
      /// starts empty.
      /// </summary>
      public DhSubscription(string tenantId, string deviceId, DhWebsocketClient websocketClient, int ackTimeout = 5000, int replicaId = 0)
         : this(new RoutingTable(), new DhSubscriptionOptions(MockSubscriptionAddress(tenantId, deviceId), replicaId) { AckTimeout = TimeSpan.FromMilliseconds(ackTimeout) }, websocketClient) { }

      public DhSubscription(RoutingTable routingTable, DhSubscriptionOptions options, DhWebsocketClient websocketClient)
      {
         _subscriptionAddress = options.SubscriptionAddress;
         _workstationInfo = options.WorkstationInfo;
         // Must be true before ConfigureLostConnection runs, because that method reads it once to
         // decide whether to attach the reconnection handler. Changing the property afterwards
         // neither attaches nor removes the handler.
         ReconnectOnLostConnection = true;
         _url = websocketClient.Url;
         _replicaId = options.ReplicaId;
         _ackTimeout = (int) options.AckTimeout.TotalMilliseconds;
         _reSubscribeDelay = (int) options.SendRetryDelay.TotalMilliseconds;
         _dhAckResponseFactory = new DhAckResponseFactory();
         WebsocketClient = websocketClient;
         _retryTable = new RetryTable(WebsocketClient, options.SendRetryMaxAttempts);

         // Every send through the client reaches RegisterRetry, including the subscription request
         // itself; RegisterRetry keeps only Forward messages.
         WebsocketClient.MessageSent += (_, args) => RegisterRetry(args);

         RoutingTable = routingTable;
         _disposed = false;
         _log = Log.Logger.ForContext<DhSubscription>();
         ConfigureLostConnection();
         _sendRetryDelay = options.SendRetryDelay;
      }

      /// <summary>
      /// A Left from Subscribe passes through unchanged. A Right goes to StartDispatchingMessages,
      /// which returns the same response.
      /// </summary>
      public async Task<Either<Error, IDhResponse>> StartAsync() =>
         (await Subscribe())
            .Map<IDhResponse>(StartDispatchingMessages);

      /// <summary>
      /// Runs StartAsync on a thread-pool thread and blocks the caller until it finishes.
      /// StartRecursive uses it for every retry.
      /// </summary>
      private Either<Error, IDhResponse> StartSync() =>
         Task
            .Run(async () => await StartAsync())
            .GetAwaiter()
            .GetResult();
      
      /// <summary>
      /// The seed is a TimedOut error, so at least one attempt always runs. A timeout above 0 (ms)
      /// stops the attempts once it has passed; 0 tries until the hub answers.
      /// </summary>
      public Either<Error, IDhResponse> Start(int timeout = 0) => 
         StartRecursive(new Error { Type = ErrorEnum.TimedOut }, timeout, DateTime.UtcNow.AddMilliseconds(timeout));

      private void RegisterRetry(DhMessageSentEventArgs args)
      {
         if (args.Message.Type != DhMessageTypeEnum.Forward)
            return;
         
         _log.Information($"MSG_COMMUNICATION-Message with transport id {args.Message.TransportId.Value} has been sent for the {_retryTable.Times(args.Message.TransportId)} time");
         // A Some from Add is logged as an immediate resend of an already NACKed message; a None
         // is logged as the message joining the wait-ack list.
         _retryTable
            .Add(args.Message)
            .Match(messageSent =>
                  _log.Information(
                     $"MSG_COMMUNICATION-Message {args.Message.TransportId.Value} was sent directly when added to the waiting list because it has already been NACKed"),
               () => _log.Debug($"MSG_COMMUNICATION-Message added {args.Message.TransportId.Value} to wait ack list"));
      }

      /// <summary>
      /// Right results and any error other than TimedOut are returned as they are. Each TimedOut
      /// error before the deadline starts another synchronous attempt.
      /// </summary>
      private Either<Error, IDhResponse> StartRecursive(Either<Error, IDhResponse> result, int timeout, DateTime deadline)
      {
         // Example: Start(3000) at time t sets the deadline to t + 3 s. Each TimedOut result
         // before then runs StartSync again, with each retry nesting one more call, and an attempt
         // begun just before the deadline still finishes. With a timeout of 0 or below, the
         // deadline is ignored.
         return result
            .BindLeft(error => error.Type == ErrorEnum.TimedOut && (timeout <= 0 || DateTime.UtcNow < deadline)
               ? StartRecursive(StartSync(), timeout, deadline)
               : error
            );
      }

      private async Task<Either<Error, IDhResponse>> Subscribe()
      {
         // Routes are read from RoutingTable on every call, so a resubscription after a
         // reconnection carries the routes present at that moment.
         var message = new SubscribeMessage(_subscriptionAddress, RouteDescriptions.From(RoutingTable), _replicaId,
            _workstationInfo);

         return (await message.Then(SendSubscriptionRequest))
                  .Right(response => 
                  { 
                     // Any Right counts as established here, including a reply whose Ack is false.
                     // Only StartDispatchingMessages checks Ack.
                     OnConnectionEstablished(
                        new ConnectionEstablishedEventArgs(response)
                     );
                        
                     return Right<Error, IDhResponse>(response); 
                  })
                  .Left(error =>
                     {
                        OnConnectionError(
                           new ConnectionErrorEventArgs(error));

                        return Left<Error, IDhResponse>(error);
                     }
                  );
      }

      private void ConfigureLostConnection()
      {
         if (ReconnectOnLostConnection)
         {
            WebsocketClient.Reconnection += async (_, _) =>
            {
               var subscriptionResult = await Subscribe();

               // Loops only on a Right whose Ack is false. An Ack ends the loop, and so does a
               // Left such as a timeout, with no further attempt.
               while (subscriptionResult
                  .Map(response => response.Ack == false)
                  .IfLeft(false))
               {
                  _log.Debug("Reconnection result was " + subscriptionResult.Map(response => response.Type.ToString()).IfLeft(error => error.Description));
                  // Blocks the pool thread the reconnection event runs on for _reSubscribeDelay ms
                  // (500 with default options) before the next try.
                  Thread.Sleep(_reSubscribeDelay);

                  subscriptionResult = await Subscribe();
               }
            };
         }
      }

      private IDhResponse StartDispatchingMessages(IDhResponse response)
      {
         // A reply without Ack is returned unchanged and registers nothing, so the caller gets a
         // Right that it must check itself.
         if (response.Ack)
         {
            _log.Information($"MSG_COMMUNICATION-Subscription started with tenant id {_subscriptionAddress.TenantId} and device id {_subscriptionAddress.DeviceId} on {_url}");
            // Forward handling is wrapped in AckTheMessage around a dispatcher over RoutingTable.
            // The Ack and Nack dispatchers share _retryTable with RegisterRetry. Each call adds
            // another set of listeners to the client's message stream.
            WebsocketClient.RegisterDispatch(DhMessageTypeEnum.Forward,
               new AckTheMessage(WebsocketClient, _dhAckResponseFactory, new DhForwardDispatcher(RoutingTable)));
            
            WebsocketClient.RegisterDispatch(DhMessageTypeEnum.Ack, new DhAckDispatcher(_retryTable));
            WebsocketClient.RegisterDispatch(DhMessageTypeEnum.Nack, new DhNackDispatcher(_retryTable, _sendRetryDelay));
            
            _log.Information($"MSG_COMMUNICATION-Start dispatching messages from {_url}");
         }

         return response;
      }

      private async Task<Either<Error, IDhResponse>> SendSubscriptionRequest(SubscribeMessage message)
      {
         // Started before the send, so the reply listener is already registered when the message
         // goes out. A reply arriving right after the send is therefore not missed.
         var waitForAck = WaitForAck(message);

         _log.Debug($"MSG_COMMUNICATION-Sending subscription request with tenant id {_subscriptionAddress.TenantId} and device id {_subscriptionAddress.DeviceId} to {_url} ...");

         // If handing the message to the client takes longer than _ackTimeout, the result is
         // ServerIsDown's TimedOut error, which Start retries. Otherwise the result is whatever
         // the ack wait produced.
         return
            await WebsocketClient
               .Send(message)
               .Then(SendDoesNotTimeout)
               ? await waitForAck
               : ServerIsDown();
      }

      private Either<Error, IDhResponse> ServerIsDown()
      {
         var message = $"MSG_COMMUNICATION-Send request timed out after {_ackTimeout} ms. Probably server is down";
         _log.Error(message);
         return Left<Error, IDhResponse>(new Error
            {Type = ErrorEnum.TimedOut, Description = message});
      }

      private async Task<Either<Error, IDhResponse>> WaitForAck(SubscribeMessage message)
      {
         var waitAck = ConfigureWebsocketResponse(message);
         _log.Debug("MSG_COMMUNICATION-Subscription request was sent");

         // An empty result from WaitValue becomes a TimedOut Left. Flatten merges it with the
         // Either the evaluator returned, giving a single Either<Error, IDhResponse>.
         return (await waitAck
             .WaitValue(_ackTimeout))
             .ToEither(() =>
                new Error { Type = ErrorEnum.TimedOut, Description = $"Request {message} timed out" })
            .Flatten();
      }

      /// <summary>
      /// True only when the send task finishes first. A late send keeps running, but nothing here
      /// awaits its result.
      /// </summary>
      private async Task<bool> SendDoesNotTimeout(Task send) => await Task.WhenAny(send, Task.Delay(_ackTimeout)) == send;

      private FutureMap<IDhWebsocketResponseMessage, Either<Error, IDhResponse>> ConfigureWebsocketResponse(
         SubscribeMessage message)
      {
         var waitAck = new FutureMap<IDhWebsocketResponseMessage, Either<Error, IDhResponse>>(
            new AckEvaluation(message.TransportId).Evaluate);
         // The client cancels the listeners of any earlier wait at this point, so only this
         // request's reply is evaluated.
         WebsocketClient.Subscribe(waitAck);
         return waitAck;
      }
      
      private void Dispose(bool disposing)
      {
         if (_disposed)
            return;

         // Only an explicit Dispose disposes the client; the finalizer path just drops the
         // reference.
         if (disposing)
            WebsocketClient?.Dispose();

         WebsocketClient = null;
         _disposed = true;
      }

      public void Dispose()
      {
         Dispose(true);
         GC.SuppressFinalize(this);
      }

      ~DhSubscription() => Dispose(false);

      protected void OnConnectionEstablished(ConnectionEstablishedEventArgs e)
      {
         ConnectionEstablished?.Invoke(this, e);
      }

      protected void OnConnectionError(ConnectionErrorEventArgs e)
      {
         ConnectionError?.Invoke(this, e);
      }

      public void Stop()
      {
         // Closes the connection through the client without disposing the client or this
         // subscription.
         WebsocketClient.Stop();
      }
   }
}
