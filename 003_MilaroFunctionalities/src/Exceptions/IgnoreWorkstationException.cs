/*
 * Plain Exception subclass that carries only the caller's message.
 */
namespace Milaro.Functionalities.Exceptions;

public class IgnoreWorkstationException : Exception
{
    public IgnoreWorkstationException(string message) : base(message)
    {
    }
}
