// Stand-in for the TI connector device (not the real device): pushes events to subscribers over
// CETP - "CETP", the payload length as 4 bytes big-endian, then the Event XML - on a plain TCP
// connection to the cetp://host:port address.
using System.Buffers.Binary;
using System.Net.Sockets;
using System.Text;
using System.Xml.Linq;

namespace Konnektor;

public static class Cetp
{
    public static string Event(string topic, string subscriptionId, IEnumerable<(string Key, string Value)> parameters) =>
        new XElement(Ns.Event + "Event",
            new XElement(Ns.Event + "Topic", topic),
            new XElement(Ns.Event + "Type", "Operation"),
            new XElement(Ns.Event + "Severity", "Info"),
            new XElement(Ns.Event + "SubscriptionID", subscriptionId ?? ""),
            new XElement(Ns.Event + "Message", parameters.Select(p =>
                new XElement(Ns.Event + "Parameter",
                    new XElement(Ns.Event + "Key", p.Key),
                    new XElement(Ns.Event + "Value", p.Value))))).ToString(SaveOptions.DisableFormatting);

    public static async Task SendAsync(string eventTo, string eventXml)
    {
        var address = new Uri(eventTo);
        if (address.Scheme != "cetp")
            throw new ArgumentException($"'{eventTo}' is not a cetp:// address");
        var payload = Encoding.UTF8.GetBytes(eventXml);
        var frame = new byte[8 + payload.Length];
        Encoding.ASCII.GetBytes("CETP").CopyTo(frame, 0);
        BinaryPrimitives.WriteInt32BigEndian(frame.AsSpan(4), payload.Length);
        payload.CopyTo(frame, 8);

        using var client = new TcpClient();
        await client.ConnectAsync(address.Host, address.Port);
        await client.GetStream().WriteAsync(frame);
    }
}
