/*
 * Handles a nack from the server by waiting a fixed delay, logging the error and asking RetryTable
 * to resend the rejected message. Dispatch returns a deferred Try: the work runs only when the Try
 * is evaluated. Both the ArgumentException for a message that is not a nack and the exception for
 * exhausted retries become its failure.
 */
using System;
using System.Threading.Tasks;
using MilaRo.Core.Communication;
using Milaro.Core.Common;
using Milaro.Core.Common.Exceptions;
using Milaro.Core.Model;
using LanguageExt;
using LanguageExt.Common;
using Serilog;

namespace MilaRo.Core.Communication.Retry
{
    public class DhNackDispatcher : IDhDispatcher
    {
        private readonly RetryTable _retryTable;
        private readonly TimeSpan _retryDelay;
        private readonly ILogger _log;

        public DhNackDispatcher(RetryTable retryTable, TimeSpan retryDelay)
        {
            _retryTable = retryTable;
            _retryDelay = retryDelay;
            _log = Log.Logger.ForContext<DhNackDispatcher>();
        }

        public Try<IDispatchResult> Dispatch(IDhMessage message)
        {
            return () => NackResponse.MakeFrom(message)
                    .Some(ExecuteOperation)
                    .None(() =>
                    {
                        throw new ArgumentException(
                            $"MSG_COMMUNICATION-You are trying execute a Nack with a message that is of type {message.GetType()}. Only Nack messages can nack");
                    })
                    .Then(result => new Result<IDispatchResult>(result));
        }

        private IDispatchResult ExecuteOperation(NackResponse nack)
        {
            // Blocks the calling thread until the delay, the log and any resend finish; GetResult
            // rethrows a failure from the async part unwrapped, so the Try still receives it.
            return Task.Run(() => ExecuteOperationAsync(nack)).GetAwaiter().GetResult();
        }

        private async Task<IDispatchResult> ExecuteOperationAsync(NackResponse nack)
        {
            // Each nack costs at least _retryDelay before anything is resent; a zero delay resends
            // at once.
            await Task.Delay(_retryDelay);
            var errorMessage = $"MSG_COMMUNICATION-Message with transport id {nack.RequestTransportId.Value} has been NACKed by the server. Reason: {nack.Error.Description}";
            _log.Error(errorMessage);
            // A resend maps to EmptySuccessResult. The WaitRetrySubscription reason also succeeds
            // and leaves the resend to the table's next Add for that id. ReachedMaxAttempts
            // throws, so the dispatch fails.
            return await _retryTable.Retry(nack.RequestTransportId)
                .Map(send => send.Right<IDispatchResult>(_ => new EmptySuccessResult())
                        .Left(reason=>
                        {
                            if (reason == RetryTable.RetryEnum.ReachedMaxAttempts)
                            {
                                throw new Exception($"MSG_COMMUNICATION-Probably the message exceeded the maximum number of retry. {errorMessage}");
                            }
                        
                            return new EmptySuccessResult();
                        }));
        }
    }
}
