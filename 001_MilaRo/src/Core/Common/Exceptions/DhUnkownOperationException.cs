/*
 * A DhException subtype that carries only a message, with no inner exception.
 */
namespace Milaro.Core.Common.Exceptions;

public class DhUnkownOperationException : DhException
{
    public DhUnkownOperationException(string message) : base(message) { }
}
