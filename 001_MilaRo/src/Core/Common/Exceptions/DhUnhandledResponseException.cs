/*
 * Thrown by DhJsonDeserializer for a message type it has no class for.
 */
namespace Milaro.Core.Common.Exceptions;

public class DhUnhandledResponseException : DhException
{
    public DhUnhandledResponseException(string message) : base(message) { }
}
