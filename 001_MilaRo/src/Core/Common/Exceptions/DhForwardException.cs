using System;
using Milaro.Core.Models;

namespace Milaro.Core.Common.Exceptions;

/// <summary>
/// A forward whose route failed: it keeps the request, so the error can be answered to its sender.
/// </summary>
public class DhForwardException : DhException
{
    public DhForwardException(ForwardMessage request, Exception ex) : base(ex.Message, ex)
    {
        Request = request;
    }

    public ForwardMessage Request { get; }
}
