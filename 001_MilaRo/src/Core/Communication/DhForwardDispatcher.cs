/*
 * Dispatcher for forward messages. It runs the routing-table function named by the payload,
 * passing the payload body, and wraps the outcome as a dispatch result. A non-forward message
 * yields a failed Try holding an ArgumentException.
 */
using System;
using Milaro.Core.Model;
using Milaro.Core.Models;

namespace MilaRo.Core.Communication;

using Milaro.Core.Common;
using Milaro.Core.Common.Exceptions;
using LanguageExt;
using LanguageExt.Common;
using static LanguageExt.Prelude;

public class DhForwardDispatcher : IDhDispatcher
{
    private readonly RoutingTable _routingTable;

    public DhForwardDispatcher(RoutingTable routingTable)
    {
        _routingTable = routingTable;
    }

    public Try<IDispatchResult> Dispatch(IDhMessage message)
    {
        return ForwardMessage.MakeFrom(message).Match(ExecuteOperation, () =>
        {
            return new Try<IDispatchResult>
            (() => { throw new ArgumentException($"You are trying to forward a message that is of type {message.GetType().ToString()}. Only forward messages can be forwarded"); });
        });
    }

    private Try<IDispatchResult> ExecuteOperation(ForwardMessage forward)
    {
        return new Try<IDispatchResult>(() =>
        {
            try
            {
                // The lookup name is composed from the payload's function descriptor, and the body
                // is passed as a plain object.
                var functionReturns = _routingTable.Execute<object>(PayloadHead.ComposeFunctionName(forward.Payload.Function), (object)forward.Payload.Body);

                // If the function returns nothing, or if sender equals recipient, the result is
                // EmptySuccessResult; otherwise the return value and the original message go into
                // a ForwardDispatchResult.
                return functionReturns
                        .Some(o => (IDispatchResult)(object.Equals(forward.From, forward.To)
                            ? new EmptySuccessResult()
                            : new ForwardDispatchResult(o, forward)))
                        .None(new EmptySuccessResult())
                        .Then(dispatchResult => new Result<IDispatchResult>(dispatchResult))
                    ;
            }
            catch (Exception e)
            {
                // Wrapping keeps the original request, which DhMessageAdapter uses to address an
                // error reply to the sender.
                throw new DhForwardException(forward, e);
            }
        });
    }
}
