/*
 * Subscription that exposes a routing table and raises connection established and error events. It
 * starts either asynchronously or synchronously with an optional timeout, and both paths give an
 * Error or a response.
 */
using System;
using System.Threading.Tasks;
using LanguageExt;
using Milaro.Core.Model;
using Milaro.Core.Models;

namespace MilaRo.Core.Communication;

public interface IDhSubscription
{
    event EventHandler<ConnectionEstablishedEventArgs>? ConnectionEstablished;
    event EventHandler<ConnectionErrorEventArgs>? ConnectionError;

    RoutingTable RoutingTable { get; }

    Task<Either<Error, IDhResponse>> StartAsync();

    Either<Error, IDhResponse> Start(int timeout = 0);

}
