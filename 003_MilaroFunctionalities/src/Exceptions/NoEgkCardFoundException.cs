/*
 * Exception whose message is always the fixed text No eGK card found.
 */
namespace Milaro.Functionalities.Exceptions;

public class NoEgkCardFoundException : Exception
{
    public NoEgkCardFoundException() : base("No eGK card found.")
    {
    }
}
