/*
 * Event payload type that carries no data; only its type tells handlers what happened.
 */
namespace MilaRo.Core.Communication;

public class DhSubscribedEventArgs
{
}
