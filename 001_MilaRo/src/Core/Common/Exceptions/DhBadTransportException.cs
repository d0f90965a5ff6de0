/*
 * Exception for bad transport that passes its message and inner exception unchanged to
 * DhException.
 */
using System;

namespace Milaro.Core.Common.Exceptions;

public class DhBadTransportException : DhException
{
    public DhBadTransportException(string message, Exception exception) : base(message, exception) { }


}
