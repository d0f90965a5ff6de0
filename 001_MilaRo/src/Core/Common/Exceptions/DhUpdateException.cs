/*
 * A DhException subtype that carries only a message, with no inner exception.
 */
namespace Milaro.Core.Common.Exceptions;

public class DhUpdateException : DhException
{
    public DhUpdateException(string message) : base(message) { }
}
