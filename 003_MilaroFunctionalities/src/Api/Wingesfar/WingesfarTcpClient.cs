/*
 * Process-wide singleton that hands out local TCP port numbers for Wingesfar runs. It also sends a
 * DTO's content to a port as one ASCII message framed by STX and ETX bytes. Ports come from
 * GetFreePort and go back through ReleasePort, and the set of handed-out numbers decides the next
 * port.
 */
using System.Net.Sockets;
using System.Text;
using Milaro.Functionalities.Api.Dto;

namespace Milaro.Functionalities.Api.Wingesfar;

public class WingesfarTcpClient
{
    private static readonly object Lock = new();
    
    private static WingesfarTcpClient? _instance;
    
    private readonly SynchronizedCollection<int> _tcpPorts;
    
    private readonly Semaphore _semaphore;
    
    private const byte Stx = 2;
    
    private const byte Etx = 3;
    
    private WingesfarTcpClient()
    {
        _tcpPorts = new();
        _semaphore = new Semaphore(1,1);
    }
    
    /// <summary>
    /// Double-checked creation: the lock is taken only while no instance exists, and ??= inside it
    /// stops two threads from both creating one.
    /// </summary>
    public static WingesfarTcpClient Instance
    {
        get
        {
            if (_instance != null) return _instance;
            lock (Lock)
            {
                _instance ??= new WingesfarTcpClient();
            }
            return _instance;
        }
    }
    
    /// <summary>
    /// The semaphore lets one caller at a time compute max+1, and it throws TimeoutException after
    /// one minute. With no ports held it returns 55000. With 55000 and 55001 held it returns 55002.
    /// If 55000 is released while 55001 is still held, the next call still returns 55002.
    /// </summary>
    public int GetFreePort()
    {
        if (!_semaphore.WaitOne(TimeSpan.FromMinutes(1)))
        {
            throw new TimeoutException("Timeout waiting for semaphore to get free TCP port.");
        }
        var port = 55000;
        if (_tcpPorts?.Count > 0)
        {
            port = _tcpPorts.Max();
            port++;
        }
        _tcpPorts?.Add(port);
        _semaphore.Release();
        return port;
    }

    public void ReleasePort(int port)
    {
        _tcpPorts?.Remove(port);
    }
    
    public static void SendDtoBySocket(WingesfarDto wingesfarDto, int port)
    {
        using var tcpClient = new System.Net.Sockets.TcpClient("localhost", port);
        using NetworkStream stream = tcpClient.GetStream();
        var content = Encoding.ASCII.GetBytes(wingesfarDto.Content);
        var index = 0;
        
        // ASCII encodes one byte per character, so Content.Length plus the two frame bytes fits
        // exactly. For content "AB" the buffer is 2, 'A', 'B', 3.
        var buffer = new byte[wingesfarDto.Content.Length + 2];
        buffer[index++] = Stx;
        Array.Copy(content, 0, buffer, index, content.Length);
        index += wingesfarDto.Content.Length;
        buffer[index] = Etx;
        
        stream.Write(buffer, 0, buffer.Length);
        stream.Close();
        tcpClient.Close();
    }
}
