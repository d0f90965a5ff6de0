/*
 * Exception whose message is always the fixed text No SMCB card found.
 */
namespace Milaro.Functionalities.Exceptions;

public class NoSmcbCardFoundException : Exception
{
    public NoSmcbCardFoundException() : base("No SMCB card found.")
    {
    }
}
