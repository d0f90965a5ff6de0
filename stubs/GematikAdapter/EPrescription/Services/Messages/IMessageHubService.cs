// Stand-in for the outside TI adapter library GematikAdapter (not the real library): callers only
// name this type, to take its registration out again; the stand-in has no message hub, so the
// interface has no members and nothing registers it.
namespace GematikAdapter.EPrescription.Services.Messages;

public interface IMessageHubService
{
}
