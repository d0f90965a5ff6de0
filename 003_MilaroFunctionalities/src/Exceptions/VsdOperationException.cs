/*
 * Plain Exception subclass with the three usual constructors: empty, with a message, and with a
 * message and an inner exception.
 */
namespace Milaro.Functionalities.Exceptions;

public class VsdOperationException : Exception
{
    public VsdOperationException()
    {
    }

    public VsdOperationException(string message) : base(message)
    {
    }

    public VsdOperationException(string message, Exception inner) : base(message, inner)
    {
    }
}
