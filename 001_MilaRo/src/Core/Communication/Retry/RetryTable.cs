/*
 * Tracks sent messages until they are acknowledged and resends them when the server rejects them.
 * Add stores a message under its transport id and counts how often that id was added. DoNotRetry
 * forgets the id after an ack, and Retry resends the stored message after a nack, up to the
 * attempt limit. When a nack arrives for an id with no stored message, the id is parked in a
 * waiting set, and the next Add for that id resends it directly. Every dictionary and set access
 * happens under one lock, while sends run outside it.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MilaRo.Core.Communication;
using Milaro.Core.Model;
using LanguageExt;
using Serilog;
using static LanguageExt.Prelude;

namespace MilaRo.Core.Communication.Retry
{
    public class RetryTable
    {
        private readonly IDhWebsocketClient _websocketClient;
        private readonly ILogger _log;
        /// <summary>
        /// Messages sent but not yet acked, keyed by transport id; the stored message is what Retry
        /// resends.
        /// </summary>
        private readonly Dictionary<TransportId, IDhMessage> _waitingForAnAck;
        /// <summary>
        /// Per-id count of Add calls after the first; ShouldRetry compares it with _maxAttempts.
        /// </summary>
        private readonly Dictionary<TransportId, int> _retryAttempts;
        private readonly object _lock;
        private readonly int _maxAttempts;
        /// <summary>
        /// Ids nacked before their message was in _waitingForAnAck; Add checks this set to resend
        /// such a message at once.
        /// </summary>
        private readonly System.Collections.Generic.HashSet<TransportId> _waitingTransport;

        public RetryTable(IDhWebsocketClient websocketClient, int maxAttempts = 10)
        {
            _websocketClient = websocketClient;
            _maxAttempts = maxAttempts;
            _waitingForAnAck = new Dictionary<TransportId, IDhMessage>();
            _retryAttempts = new Dictionary<TransportId, int>();
            _waitingTransport = new System.Collections.Generic.HashSet<TransportId>();
            _lock = new object(); 
            _log = Log.Logger.ForContext<RetryTable>();
        }


        public async Task<Option<Unit>> Add(IDhMessage message)
        {
            lock (_lock)
            {
                PushInAckWaitingList(message);
            }

            // Runs after the lock is released, because the resend it may do is awaited and C# does
            // not allow await inside a lock block.
            return await EvaluateTransportIdWasAlreadyAskedToResend(message);
        }


        /// <summary>
        /// Called on ack: clears the message, its count and any waiting mark, so a later Retry for
        /// the id starts from zero attempts, finds no message and parks the id.
        /// </summary>
        public void DoNotRetry(TransportId transportId)
        {
            lock (_lock)
            {
                _waitingForAnAck.Remove(transportId);
                _retryAttempts.Remove(transportId);
                _waitingTransport.Remove(transportId);
            }
        }

        /// <summary>
        /// Returns Left with the reason when nothing is sent, or Right after the stored message was
        /// passed to the websocket client's Send; Retry itself never increments the attempt count.
        /// </summary>
        public async Task<Either<RetryEnum, Unit>> Retry(TransportId transportId)
        {
            return await ShouldRetry(transportId).MapAsync<RetryEnum, IDhMessage, Unit>(async message =>
            {
                await _websocketClient.Send(message);
                return Unit.Default;
            });
        }

        private Either<RetryEnum, IDhMessage> ShouldRetry(TransportId transportId)
        {
            lock (_lock)
            {
                var attempts = GetOrAddAttempts(transportId);

                // With the default limit of 10, the first Add sets the count to 0 and nine more
                // Adds raise it to 9, so a nack still resends. One more Add makes it 10, and the
                // id gets ReachedMaxAttempts.
                if (attempts < _maxAttempts)
                {
                    if (_waitingForAnAck.TryGetValue(transportId, out var message))
                    {
                        return Right<RetryEnum, IDhMessage>(message);
                    }
                    // No stored message yet, so the id is marked and the resend is left to the
                    // next Add for it.
                    _waitingTransport.Add(transportId);
                    return Left<RetryEnum, IDhMessage>(RetryEnum.WaitRetrySubscription);
                }

                
                _log.Warning($"MSG_COMMUNICATION-Something went wrong with the message with {transportId} the max attempts is set as {_maxAttempts} but the number of attemps is {attempts}");
                return Left<RetryEnum, IDhMessage>(RetryEnum.ReachedMaxAttempts);
            }
        }

        /// <summary>
        /// Reads the count and creates a zero entry for an unknown id; callers must already hold
        /// _lock.
        /// </summary>
        private int GetOrAddAttempts(TransportId transportId)
        {
            if (_retryAttempts.ContainsKey(transportId))
            {
                return _retryAttempts[transportId];
            }

            const int attempts = 0;
            _retryAttempts[transportId] = attempts;
            return attempts;
        }

        /// <summary>
        /// Reports the count without creating an entry; an unknown id gives 0.
        /// </summary>
        public int Times(TransportId transportId)
        {
            lock (_lock)
            {
                return _retryAttempts.ContainsKey(transportId) ? _retryAttempts[transportId] : 0;
            }
        }

        /// <summary>
        /// Overwrites any earlier message with the same id, so Retry resends the latest one, and
        /// raises the count on every Add after the first.
        /// </summary>
        private void PushInAckWaitingList(IDhMessage message)
        {
            _waitingForAnAck[message.TransportId] = message;

            if (_retryAttempts.ContainsKey(message.TransportId))
            {
                _retryAttempts[message.TransportId]++;
                return;
            }

            _retryAttempts[message.TransportId] = 0;
        }

        /// <summary>
        /// Returns None when the id was not waiting, and Some(unit) when it was, whether or not the
        /// attempt limit let the message be resent.
        /// </summary>
        private async Task<Option<Unit>> EvaluateTransportIdWasAlreadyAskedToResend(IDhMessage message)
        {
            var attempts = 0;

            lock (_lock)
            {
                if (_waitingTransport.Contains(message.TransportId) == false)
                {
                    return None;
                }

                attempts = GetOrAddAttempts(message.TransportId);
            }


            // This resends while attempts is below _maxAttempts, as ShouldRetry does, so with a limit
            // of 10 it no longer sends at 10.
            if (attempts < _maxAttempts)
            {
                await _websocketClient.SendWithoutNotify(message);
            }

            // The id stays in the waiting set here; it is removed only by DoNotRetry.
            return Unit.Default;
        }

        /// <summary>
        /// WaitRetrySubscription means the nack came before the message was added;
        /// ReachedMaxAttempts means the count reached the limit.
        /// </summary>
        public enum RetryEnum
        {
            WaitRetrySubscription,
            ReachedMaxAttempts
        }
    }
}
