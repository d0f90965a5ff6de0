// Stand-in for the outside TI adapter library GematikAdapter (not the real library): the
// e-prescription messages (FHIR Communication resources as XML).
using GematikAdapter.EPrescription.Models;

namespace GematikAdapter.EPrescription.Services;

public interface IMessagesService
{
    /// <summary>All messages whose XML contains the filter (ignoring case); all of them for an empty filter.</summary>
    Task<IEnumerable<string>> GetMessagesAsync(string filter);

    /// <summary>Messages not returned as unread before; they are marked received now.</summary>
    Task<IEnumerable<string>> GetUnreadMessagesAsync();

    /// <summary>Messages sent on a day from fromDate to toDate, both included (invariant-culture dates).</summary>
    Task<IEnumerable<string>> GetMessagesForDateAsync(string fromDate, string toDate);

    /// <summary>Stores the message with a new id and the sent time and returns it.</summary>
    Task<string> SendMessageAsync(SendMessageRequest request);

    /// <summary>False when there is no message with that id.</summary>
    Task<bool> DeleteMessageAsync(Guid id);
}
