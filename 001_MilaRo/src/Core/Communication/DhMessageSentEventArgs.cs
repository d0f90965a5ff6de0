/*
 * Holds a single message, set by the constructor and read-only afterwards.
 */
namespace MilaRo.Core.Communication;

public class DhMessageSentEventArgs
{
    public Milaro.Core.Model.IDhMessage Message { get; }

    public DhMessageSentEventArgs(Milaro.Core.Model.IDhMessage message)
    {
        Message = message;
    }
}
