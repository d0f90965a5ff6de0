/*
 * Dispatcher for describe messages that answers with descriptions built from the shared routing
 * table, wrapped in a DescribeDispatchResult.
 */
using System;
using Milaro.Core.Common;
using Milaro.Core.Model;

namespace MilaRo.Core.Communication;

using LanguageExt;
using LanguageExt.Common;
using static LanguageExt.Prelude;
using DhRouteDescriptions = RouteDescriptions;

public class DhDescribeDispatcher : IDhDispatcher
{
    private readonly RoutingTable _routingTable;

    public DhDescribeDispatcher(RoutingTable routingTable)
    {
        _routingTable = routingTable;
    }

    public Try<IDispatchResult> Dispatch(IDhMessage message)
    {
        // MakeFrom yields None for any other message type; that case becomes a failed Try holding
        // an ArgumentException, so nothing throws until the Try is run.
        return DescribeMessage.MakeFrom(message).Match(ExecuteOperation, () =>
        {
            return new Try<IDispatchResult>
            (() => { throw new ArgumentException($"You are trying to deserialize a message as a \"describe message\", but it is of type {message.GetType().ToString()}."); });
        });
    }


    private Try<IDispatchResult> ExecuteOperation(DescribeMessage describe)
    {
        return new Try<IDispatchResult>(() =>
        {
            // Descriptions are built inside the Try, so an exception there becomes a failure
            // instead of escaping Dispatch.
            return DhRouteDescriptions.From(_routingTable).Then(descriptions => new Result<IDispatchResult>(new DescribeDispatchResult(descriptions)));
        });
    }
}
