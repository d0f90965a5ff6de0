/*
 * Listens on a TCP port for CETP event messages from the connector, optionally over TLS, and
 * passes each event's XML text on. ExecuteAsync returns at once when Ti is disabled. Otherwise
 * HandleConnections starts the listener and accepts one client at a time. AcceptConnection reads a
 * single message per connection and then closes it. ReadDataAsync gathers bytes until the header
 * and the announced payload are in, and ReadCetpEvent checks the preamble and cuts out the
 * payload. HandleEvent forwards the payload and subscribes again after a bootup-complete event.
 */
using System;
using System.Buffers.Binary;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Milaro.Functionalities.Models;
using Milaro.Functionalities.Services.Ti.TiConnector.Interfaces;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Milaro.Functionalities.Services.Ti.TiConnector.Services;

public class EventListenerBackgroundService : BackgroundService
{
    /// <summary>
    /// A frame is a 4-byte preamble followed by a 4-byte big-endian payload length, so the payload
    /// starts at byte 8.
    /// </summary>
    private const int CetpHeaderOffset = 8;
    private readonly byte[] _cetpPreamble = Encoding.UTF8.GetBytes("CETP");

    public EventListenerBackgroundService(
        ILogger<EventListenerBackgroundService> logger,
        ISubscriptionService subscriptionService,
        MilaRoClientConfig config,
        ITiConnectorConfigurationProvider configProvider,
        ITiConnectorService connectorService)
    {
        _logger = logger;
        _subscriptionService = subscriptionService;
        _config = config;
        _configProvider = configProvider;
        _connectorService = connectorService;
    }

    private readonly ILogger<EventListenerBackgroundService> _logger;
    private readonly ISubscriptionService _subscriptionService;
    private readonly MilaRoClientConfig _config;
    private readonly ITiConnectorConfigurationProvider _configProvider;
    private readonly ITiConnectorService _connectorService;

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        if (!_config.TiConnectorConfiguration.EnableTi)
        {
            return;
        }

        await HandleConnections(stoppingToken);
    }

    private async Task HandleConnections(CancellationToken stoppingToken)
    {
        var ipAddress = _config.TiConnectorConfiguration.EventIpAddress;
        var port = _config.TiConnectorConfiguration.EventPort;
        // An empty address binds all interfaces, and a malformed one makes Parse throw before
        // listening starts.
        var localAddress = !string.IsNullOrEmpty(ipAddress) ? IPAddress.Parse(ipAddress) : IPAddress.Any;
        _logger.LogDebug($"Start listening for events on cetp://{ipAddress}:{port}");

        var subscriptionListener = new TcpListener(
            localAddress,
            port);

        // The configured client certificate is read once, before the loop, and serves as the
        // server certificate for every TLS handshake.
        var config = await _configProvider.GetConfigurationAsync();
        var cert = config.ClientCertificate;

        subscriptionListener.Start();


        // A failure in one connection is logged and the loop accepts the next one. On stop, the
        // cancelled accept throws, the catch logs it, and the condition ends the loop.
        while (!stoppingToken.IsCancellationRequested)
        {
            try
            {
                await AcceptConnection(cert, subscriptionListener, stoppingToken);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error while trying to retrieve CETP event data");
            }
        }
    }

    private async Task AcceptConnection(
        System.Security.Cryptography.X509Certificates.X509Certificate2 serverCertificate,
        TcpListener subscriptionListener,
        CancellationToken stoppingToken)
    {
        _logger.LogTrace("Listening for incoming connections for CETP events");
        // Connections are handled one after another, so the next accept waits until this client
        // has been read and closed.
        var client = await subscriptionListener.AcceptTcpClientAsync(stoppingToken);
        _logger.LogTrace($"Received a message from {client.Client.RemoteEndPoint}");

        Stream tlsStream = client.GetStream();
        if (_config.TiConnectorConfiguration.UseCetpAuth)
        {
            var sslStream =
                new SslStream(client.GetStream(), false);
            // No client certificate is required, and certificate revocation is checked.
            await sslStream.AuthenticateAsServerAsync(serverCertificate, false, true);

            tlsStream = sslStream;
        }

        if (tlsStream.CanRead)
        {
            await ReadDataAsync(tlsStream, client, stoppingToken);
        }
        else
        {
            _logger.LogWarning("Can't read payload");
        }

        client.Close();
    }

    private async Task ReadDataAsync(Stream stream, TcpClient client, CancellationToken stoppingToken)
    {
        // The starting buffer size equals the socket's receive buffer size.
        var buffer = new byte[client.ReceiveBufferSize];

        // zeroCount counts consecutive reads that return 0 bytes. Four in a row stop the loop even
        // if the frame is incomplete.
        int offset = 0, zeroCount = 0;
        do
        {
            // A payload larger than the buffer grows it.
            if (offset == buffer.Length)
                Array.Resize(ref buffer, buffer.Length * 2);

            var bytesRead =
                await stream.ReadAsync(buffer.AsMemory(offset, buffer.Length - offset), stoppingToken);

            // The length field is read only once offset reaches 8, because the first half of the
            // condition short-circuits. If the field holds 300, reading goes on until offset is at
            // least 308.
            offset += bytesRead;

            if (bytesRead == 0)
            {
                zeroCount++;
            }
            else
            {
                zeroCount = 0;
            }

            _logger.LogTrace($"Offset: {offset} BytesRead: {bytesRead} ZeroCount: {zeroCount}");
        // Reads on until the header and the whole payload it announces have arrived.
        } while ((offset < CetpHeaderOffset || offset < CetpHeaderOffset + BinaryPrimitives.ReadInt32BigEndian(buffer.AsSpan(4, 4))) && zeroCount < 4);

        // Only offset bytes hold received data. Here offset is used just for logging.
        await ReadCetpEvent(buffer, offset);
    }

    private async Task ReadCetpEvent(byte[] buffer, int offset)
    {
        var cetpPayloadHeader = buffer.Take(4);
        var payloadSizeBytes = buffer.Skip(4).Take(4).ToArray();
        // The length bytes are reversed on little-endian hosts so that BitConverter reads them as
        // big-endian. For example, 00 00 01 2C gives 300.
        if (BitConverter.IsLittleEndian)
        {
            Array.Reverse(payloadSizeBytes);
        }

        var payloadSize = BitConverter.ToInt32(payloadSizeBytes, 0);

        if (cetpPayloadHeader.SequenceEqual(_cetpPreamble))
        {
            // Take stops at the buffer's end, so a short frame yields fewer bytes. Bytes past the
            // announced size are ignored.
            var payload = buffer.Skip(CetpHeaderOffset).Take(payloadSize).ToArray();
            var eventData = Encoding.UTF8.GetString(payload);
            _logger.LogTrace($"Received {offset} bytes: {eventData}");
            await HandleEvent(eventData).ConfigureAwait(false);
        }
        else
        {
            _logger.LogTrace("Unexpected payload. Did not find CETP preamble.");
        }
    }

    private async Task HandleEvent(string eventData)
    {
        if (!string.IsNullOrEmpty(eventData))
        {
            // The connector service receives the raw text before deserialization and whether or
            // not deserialization succeeds.
            await _connectorService.HandleConnectorEventAsync(eventData);

            global::TiConnector.Communication.EventService.Event evtEvent = null;
            try
            {
                var xmlSerializer = new XmlSerializer(typeof(global::TiConnector.Communication.EventService.Event));
                using TextReader reader = new StringReader(eventData);

                evtEvent = (global::TiConnector.Communication.EventService.Event)xmlSerializer.Deserialize(reader);
                _logger.LogTrace($"Deserialization successful. EventType: {evtEvent?.Type}");
            }
            catch (Exception ex)
            {
                // On failure evtEvent stays null, so the topic check below is false.
                _logger.LogError("Deserialization of event payload failed. " + ex.Message);
            }

            // Only this exact topic string triggers CheckAndSubscribeAsync.
            if (evtEvent?.Topic == "BOOTUP/BOOTUP_COMPLETE")
            {
                await _subscriptionService.CheckAndSubscribeAsync();
            }
        }
    }
}
