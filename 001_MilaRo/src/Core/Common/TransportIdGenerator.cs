using System;
using Milaro.Core.Model;
using LanguageExt;

namespace Milaro.Core.Common;

public static class TransportIdGenerator
{
    /// <summary>
    /// Keeps a given transport id and makes a new unique one otherwise.
    /// </summary>
    public static TransportId Generate(Option<TransportId> maybeTransportId) =>
        maybeTransportId.IfNone(() => new TransportId(Guid.NewGuid().ToString()));
}
