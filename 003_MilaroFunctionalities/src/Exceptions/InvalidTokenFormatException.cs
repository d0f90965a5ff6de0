/*
 * Thrown by ErxTokenHelper when a token does not match. The parameterless constructor supplies a
 * default message.
 */
namespace Milaro.Functionalities.Exceptions;

public class InvalidTokenFormatException : Exception
{
    public InvalidTokenFormatException() : base("Invalid erx token format")
    {
    }

    public InvalidTokenFormatException(string message) : base(message)
    {
    }

    public InvalidTokenFormatException(string message, Exception inner) : base(message, inner)
    {
    }
}
