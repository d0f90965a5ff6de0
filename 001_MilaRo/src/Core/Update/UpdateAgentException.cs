/*
 * Exception that carries only a message and no inner exception.
 */
namespace Milaro.Core.Update;

public class UpdateAgentException : Exception
{
    public UpdateAgentException(string message) : base(message)
    {
    }
}
