// Stand-in for the outside TI adapter library GematikAdapter (not the real library): the message
// store, kept in memory.
using System.Globalization;
using System.Xml.Linq;
using GematikAdapter.EPrescription.Models;

namespace GematikAdapter.EPrescription.Services;

internal class MessagesService : IMessagesService
{
    private class Message
    {
        public Guid Id;
        public DateTimeOffset Sent;
        public bool Read;
        public XElement Communication;
    }

    private readonly List<Message> _messages = new();

    public Task<IEnumerable<string>> GetMessagesAsync(string filter)
    {
        lock (_messages)
        {
            return Result(_messages.Select(m => m.Communication.ToString())
                .Where(xml => string.IsNullOrEmpty(filter) || xml.Contains(filter, StringComparison.OrdinalIgnoreCase)));
        }
    }

    public Task<IEnumerable<string>> GetUnreadMessagesAsync()
    {
        lock (_messages)
        {
            var unread = _messages.Where(m => !m.Read).ToList();
            foreach (var message in unread)
            {
                message.Read = true;
                SetValue(message.Communication, "received", DateTimeOffset.Now.ToString("o"));
            }

            return Result(unread.Select(m => m.Communication.ToString()));
        }
    }

    public Task<IEnumerable<string>> GetMessagesForDateAsync(string fromDate, string toDate)
    {
        var from = DateTime.Parse(fromDate, CultureInfo.InvariantCulture).Date;
        var to = DateTime.Parse(toDate, CultureInfo.InvariantCulture).Date;
        lock (_messages)
        {
            return Result(_messages.Where(m => m.Sent.Date >= from && m.Sent.Date <= to)
                .Select(m => m.Communication.ToString()));
        }
    }

    public Task<string> SendMessageAsync(SendMessageRequest request)
    {
        var message = new Message
        {
            Id = Guid.NewGuid(),
            Sent = DateTimeOffset.Now,
            Communication = XElement.Parse(request.FhirXml)
        };
        message.Communication.Element(message.Communication.Name.Namespace + "id")?.Remove();
        message.Communication.AddFirst(new XElement(message.Communication.Name.Namespace + "id", new XAttribute("value", message.Id)));
        SetValue(message.Communication, "sent", message.Sent.ToString("o"));

        lock (_messages)
        {
            _messages.Add(message);
            return Task.FromResult(message.Communication.ToString());
        }
    }

    public Task<bool> DeleteMessageAsync(Guid id)
    {
        lock (_messages)
        {
            return Task.FromResult(_messages.RemoveAll(m => m.Id == id) > 0);
        }
    }

    private static Task<IEnumerable<string>> Result(IEnumerable<string> messages)
    {
        return Task.FromResult<IEnumerable<string>>(messages.ToList());
    }

    /// <summary>Sets the value attribute of the named child, adding the child at the end when missing.</summary>
    private static void SetValue(XElement resource, string name, string value)
    {
        var element = resource.Element(resource.Name.Namespace + name);
        if (element == null)
            resource.Add(new XElement(resource.Name.Namespace + name, new XAttribute("value", value)));
        else
            element.SetAttributeValue("value", value);
    }
}
