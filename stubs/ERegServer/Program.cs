// Stand-in for the eReg server executable EReg.Server.UI.exe (not the real program): it listens on
// 127.0.0.1 at the eReg port (EREG_SERVER_PORT, else 832), so the stand-in client library
// (stubs/EReg.Client) finds the server up, and writes the simulator's start-up line into
// Resources/EReg/Simreg/log/SimRegPath1.log (two folders above its own). It runs until killed.
using System.Net;
using System.Net.Sockets;

var port = int.Parse(Environment.GetEnvironmentVariable("EREG_SERVER_PORT") ?? "832");
var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();

var logDir = Path.Combine(AppContext.BaseDirectory, "..", "..", "Simreg", "log");
Directory.CreateDirectory(logDir);
File.AppendAllText(Path.Combine(logDir, "SimRegPath1.log"), "PrinterId --> [SimReg1400]" + Environment.NewLine);
Console.WriteLine($"eReg server stand-in listening on 127.0.0.1:{port}");

while (true)
{
    // The client only checks that it can connect, so each connection is closed at once.
    using var connection = listener.AcceptTcpClient();
}
