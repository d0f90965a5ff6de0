/*
 * Base of the Dh exceptions, so catching DhException also catches its subclasses.
 */
using System;

namespace Milaro.Core.Common.Exceptions;

public class DhException : Exception
{
    public DhException(string message) : base(message) { }

    public DhException(string message, Exception ex) : base(message, ex) { }
}
