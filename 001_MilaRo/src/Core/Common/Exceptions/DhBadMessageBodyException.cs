/*
 * Exception for bad message bodies that passes its message and inner exception unchanged to
 * DhException.
 */
using System;

namespace Milaro.Core.Common.Exceptions;

public class DhBadMessageBodyException : DhException
{
    public DhBadMessageBodyException(string message, Exception ex) : base(message, ex) { }

}
