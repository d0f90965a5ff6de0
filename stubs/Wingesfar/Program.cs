// Stand-in for the Wingesfar program wrun32.exe (not the real program): the device-hub client starts
// it as `wrun32.exe -c <Path>\gesfar.cfg <Path>\dhcsocket <port>` and sends it one message framed
// STX ... ETX on that port. It listens on 127.0.0.1 at the port (the last argument), takes one
// message, appends its arguments and the text between STX and ETX to wingesfar-received.txt in its
// working directory, and exits.
using System.Net;
using System.Net.Sockets;
using System.Text;

const int Stx = 2;
const int Etx = 3;

var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[^1]));
listener.Start();
using var connection = listener.AcceptTcpClient();
listener.Stop();

var stream = connection.GetStream();
var content = new MemoryStream();
int next;
while ((next = stream.ReadByte()) != -1 && next != Stx)
{
}
while ((next = stream.ReadByte()) != -1 && next != Etx)
    content.WriteByte((byte)next);

var received = $"arguments: {string.Join(' ', args)}{Environment.NewLine}content: {Encoding.ASCII.GetString(content.ToArray())}{Environment.NewLine}";
File.AppendAllText("wingesfar-received.txt", received);
Console.Write(received);
