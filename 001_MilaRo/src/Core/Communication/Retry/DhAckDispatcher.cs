/*
 * Handles an ack by telling RetryTable to stop tracking the acknowledged message. Dispatch returns
 * a deferred Try: the work runs only when the Try is evaluated. It fails with ArgumentException
 * when the message cannot be made into an AckResponse, and otherwise yields an EmptySuccessResult.
 */
using System;
using MilaRo.Core.Communication;
using Milaro.Core.Common;
using Milaro.Core.Common.Exceptions;
using Milaro.Core.Model;
using LanguageExt;
using LanguageExt.Common;
using Serilog;

namespace MilaRo.Core.Communication.Retry
{
    public class DhAckDispatcher : IDhDispatcher
    {
        private readonly RetryTable _retryTable;
        private readonly ILogger _log;

        public DhAckDispatcher(RetryTable retryTable)
        {
            _retryTable = retryTable;
            _log         = Log.Logger.ForContext<DhAckDispatcher>();
        }

        public Try<IDispatchResult> Dispatch(IDhMessage message)
        {
            return () => AckResponse.MakeFrom(message)
                .Some(ExecuteOperation)
                .None(() =>
                {
                    throw new ArgumentException(
                        $"MSG_COMMUNICATION-You are trying execute an ack with a message that is of type {message.GetType()}. Only Ack messages can ack");
                })
                .Then(result => new Result<IDispatchResult>(result));
        }
        
        private IDispatchResult ExecuteOperation(AckResponse ack)
        {
            // Uses RequestTransportId, the id of the message being acknowledged, not the ack's own
            // transport id.
            _retryTable.DoNotRetry(ack.RequestTransportId);
            _log.Information($"MSG_COMMUNICATION-Message with transport id {ack.RequestTransportId.Value} has been ACKed");

            return new EmptySuccessResult();
        }
    }
}
