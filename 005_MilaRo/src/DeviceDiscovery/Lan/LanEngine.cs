using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using MilaRo.Common.Diagnostics;
using MilaRo.DeviceDiscovery.Core;
using MilaRo.Common;
using System.Collections.Concurrent;

namespace MilaRo.DeviceDiscovery.Lan
{
    public sealed class LanEngine
    {
        private const string TAG = "LanEngine";

        /// <summary>
        /// Runs the delayed REQUEST advertisement. Stop aborts it if it is still running and then
        /// clears the field.
        /// </summary>
        private Thread _searchThd = null;

        /// <summary>
        /// Each listener thread loops forever and rebinds its socket after any failure, so only the
        /// Abort in Stop ends it.
        /// </summary>
        private Thread _multicastMonitorThd = null;
        private Thread _broadcastMonitorThd = null;

        /// <summary>
        /// Written by the listener threads and read by restartListener and Stop on other threads. A
        /// null value means the socket is being rebuilt.
        /// </summary>
        private Socket _multicastListenerSocket = null;
        private Socket _broadcastListenerSocket = null;

        /// <summary>
        /// Fires restartListener so the listener sockets get recreated. Stop disposes it before
        /// anything else.
        /// </summary>
        private Timer _restartListenerTimer;

        /// <summary>
        /// Start reads these to decide which listener threads to create, and SendAdvertiseMessage
        /// reads them on every send. Changing them after Start affects only sends, not which
        /// threads run.
        /// </summary>
        public static bool EnableMulticast = true;
        public static bool EnableBroadcast = true;

        /// <summary>
        /// The listener threads are started before the search thread, and the search thread waits
        /// one second before its first advertisement.
        /// </summary>
        public void Start()
        {
            if (EnableMulticast)
            {
                _multicastMonitorThd = new Thread(new ThreadStart(MonitorMulticastDevices));
                _multicastMonitorThd.IsBackground = true;
                _multicastMonitorThd.Name = "MulticastMonitorDevicesThd";
                _multicastMonitorThd.Start();
            }

            if (EnableBroadcast)
            {
                _broadcastMonitorThd = new Thread(new ThreadStart(MonitorBroadcastDevices));
                _broadcastMonitorThd.IsBackground = true;
                _broadcastMonitorThd.Name = "BroadcastMonitorDevicesThd";
                _broadcastMonitorThd.Start();
            }

            _searchThd = new Thread(new ThreadStart(SearchAlone));
            _searchThd.IsBackground = true;
            _searchThd.Name = "SearchAloneThd";
            _searchThd.Start();

            // The timer first fires after Consts.RESTART_LAN_NETWORK_LISTENER and then repeats at
            // that same period while the engine runs.
            _restartListenerTimer = new Timer(restartListener,null, Consts.RESTART_LAN_NETWORK_LISTENER, Consts.RESTART_LAN_NETWORK_LISTENER);

            // Marks the local device as reachable over INTRANET. Stop clears the same flag.
            LocalDevice.Instance.Info.ChangeConnectionType(CONNECTION_TYPE.INTRANET, true);
        }

        /// <summary>
        /// Every step runs inside one try, so an exception in an early step skips all later ones,
        /// including the offline advertisement, and is only logged.
        /// </summary>
        public void Stop()
        {
            try
            {

                if (_restartListenerTimer != null)
                    _restartListenerTimer.Dispose();

                // The listener threads are aborted before their sockets are closed, so they end
                // instead of binding again.
                if (_multicastMonitorThd != null && _multicastMonitorThd.IsAlive)
                    _multicastMonitorThd.Abort();
                if (_broadcastMonitorThd != null && _broadcastMonitorThd.IsAlive)
                    _broadcastMonitorThd.Abort();

                // The field is copied to a local because the listener thread's finally block may
                // set it to null at the same time.
                Socket multicastSocket = _multicastListenerSocket;
                if (multicastSocket != null)
                {
                    multicastSocket.Close();
                    multicastSocket.Dispose();
                    _multicastListenerSocket = null;
                }

                Socket broadcastSocket = _broadcastListenerSocket;
                if (broadcastSocket != null)
                {
                    broadcastSocket.Close();
                    broadcastSocket.Dispose();
                    _broadcastListenerSocket = null;
                }

                // The search thread is aborted only while it has not yet finished its single
                // advertisement.
                if (_searchThd != null)
                {
                    if (_searchThd.IsAlive)
                        _searchThd.Abort();

                    _searchThd = null;
                }

                // UDP gives no delivery guarantee, so the offline message is sent twice, 200 ms
                // apart, on each enabled channel.
                SendAdvertiseMessage(false);
                Thread.Sleep(200);
                SendAdvertiseMessage(false);

                LocalDevice.Instance.Info.ChangeConnectionType(CONNECTION_TYPE.INTRANET, false);
            }
            catch (Exception e) {
                Logger.E(TAG, "stop error:{0}", e);
            }
        }

        /// <summary>
        /// Walks DeviceList and reconciles detection sessions keyed by "prefix&amp;DeviceId". A
        /// device no longer connected over INTRANET loses its session. A connected device without
        /// one gets a new DetectDeviceSession that is added and then started. An existing session
        /// is left as it is. The REQUEST advertisement comes after the try block, so it still goes
        /// out when the walk throws.
        /// </summary>
        public void Refresh()
        {
            try
            {
                foreach (Device device in DeviceList.Instance)
                {
                    if (string.Compare(device.Info.DeviceId, LocalDevice.Instance.Info.DeviceId) == 0)
                    {
                        // Workaround:
                        //  * 为兼容旧的协议（UDP通知本机上线），无法将本机精确的屏蔽
                        continue;
                    }

                    //
                    // 由DeviceId构建Session Key
                    //
                    string key = string.Format("{0}&{1}", DetectDeviceSession.LanDetectSessionPrefix, device.Info.DeviceId);

                    if (!device.Info.IsConnectedBy(CONNECTION_TYPE.INTRANET))
                    {
                        SessionManager.Remove(key);
                    }
                    else
                    {
                        Session session = null;
                        // Repeated Refresh calls reuse the session already stored under the key
                        // instead of creating another.
                        if (!SessionManager.TryGetValue(key, out session))
                        {
                            // New Session
                            session = new DetectDeviceSession(key, Consts.LAN_DEVICE_OFLFINE_TIMEOUT, device, CONNECTION_TYPE.INTRANET);
                            SessionManager.Add(key, session);
                            session.Start();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.E(TAG, "Refresh Exception happened:{0}", e);
            }
            SendAdvertiseMessage(true);
        }


        /// <summary>
        /// A network change is handled exactly like a manual refresh.
        /// </summary>
        public void OnNetworkChanged()
        {
            Refresh();
        }

        /// <summary>
        /// When online is true this sends a REQUEST device message, otherwise an offline message.
        /// The same text goes once through each enabled channel, so with both flags set it is sent
        /// twice.
        /// </summary>
        private static void SendAdvertiseMessage(bool online)
        {
            string packet;
            if (online)
            {
                packet = MessageHelper.BuildDeviceMessage(DeviceMessageType.REQUEST);
            }
            else
            {
                packet = MessageHelper.BuildOfflineMessage();
            }

            if (EnableMulticast)
                SendMulticastAdvertiseMessage(packet);

            if (EnableBroadcast)
                SendBroadcastAdvertiseMessage(packet);
        }

        /// <summary>
        /// Multicast
        /// 224.0.0.0 - 239.255.255.255
        /// </summary>
        /// <param name="packet"></param>
        private static void SendMulticastAdvertiseMessage(string packet)
        {
            // A fresh socket is created and closed on every call. A send failure is logged as a
            // warning and never reaches the caller.
            Socket multiscokSent = null;
            try
            {
                multiscokSent = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                multiscokSent.SendTo(Encoding.UTF8.GetBytes(packet), new IPEndPoint(IPAddress.Parse("234.5.6.7"), 3880));
            }
            catch (Exception e)
            {
                Logger.W(TAG, "Send Multicast Message Failed: " + e.ToString());
            }
            finally
            {
                if (multiscokSent != null)
                {
                    multiscokSent.Close();
                    multiscokSent.Dispose();
                    multiscokSent = null;
                }
            }
        }

        /// <summary>
        /// Broadcast
        /// </summary>
        /// <param name="packet"></param>
        private static void SendBroadcastAdvertiseMessage(string packet)
        {
            Socket broadcastsockSent = null;
            try
            {
                broadcastsockSent = new Socket(AddressFamily.InterNetwork,
                                                      SocketType.Dgram,
                                                      ProtocolType.Udp);

                broadcastsockSent.EnableBroadcast = true;


                byte[] dataBufSent = Encoding.UTF8.GetBytes(packet);
                IPEndPoint hostEpSent = new IPEndPoint(IPAddress.Parse("255.255.255.255"), 3880);

                broadcastsockSent.SendTo(dataBufSent, hostEpSent);
            }
            catch (Exception e)
            {
                Logger.W(TAG, "Send Broadcast Message Failed: " + e.ToString());
            }
            finally
            {
                if (broadcastsockSent != null)
                {
                    broadcastsockSent.Close();
                    broadcastsockSent.Dispose();
                    broadcastsockSent = null;
                }
            }
        }

        /// <summary>
        /// Sends a UTF-8 packet as a unicast datagram to targetIpAddr on port 3880. If
        /// IPAddress.Parse rejects the address, the exception is logged and does not reach the
        /// caller.
        /// </summary>
        public static void SendAdvertiseResponseMessage(string packet, string targetIpAddr)
        {
            Socket socket = null;
            try
            {
                socket = new Socket(AddressFamily.InterNetwork,
                                                      SocketType.Dgram,
                                                      ProtocolType.Udp);

                IPEndPoint remoteEp = new IPEndPoint(IPAddress.Parse(targetIpAddr), 3880);

                socket.SendTo(Encoding.UTF8.GetBytes(packet), remoteEp);
            }
            catch (Exception e)
            {
                Logger.W(TAG, "SendAdvertiseResponseMessage error:{0}", e);
            }
            finally
            {
                if (socket != null)
                {
                    socket.Close();
                    socket.Dispose();
                    socket = null;
                }
            }
        }

        /// <summary>
        /// Closing a socket makes the blocked ReceiveFrom in its listener thread throw. That loop's
        /// catch and finally then dispose the socket, clear the field and rebind after 100 ms. The
        /// fields are read into locals because a listener may clear them at the same moment.
        /// </summary>
        private void restartListener(object stateInfo) 
        {
            Socket multicastSocket = _multicastListenerSocket;
            if (multicastSocket != null)
                multicastSocket.Close();

            Socket broadcastSocket = _broadcastListenerSocket;
            if(broadcastSocket !=null)
                broadcastSocket.Close();
        }

        private void MonitorMulticastDevices()
        {
            while (true)
            {
                try
                {
                    _multicastListenerSocket = new Socket(AddressFamily.InterNetwork,
                                                      SocketType.Dgram,
                                                      ProtocolType.Udp);

                    // ReuseAddress is set before Bind so that this socket and the broadcast
                    // listener can both bind port 3880.
                    _multicastListenerSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);

                    // With loopback off, this host's own multicast sends are not looped back to
                    // this socket.
                    _multicastListenerSocket.MulticastLoopback = false;

                    IPEndPoint localEp = new IPEndPoint(IPAddress.Any, 3880);
                    _multicastListenerSocket.Bind(localEp);

                    MulticastOption multOpt = new MulticastOption(IPAddress.Parse("234.5.6.7"));
                    _multicastListenerSocket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.AddMembership, multOpt);

                    while (true)
                    {
                        // Read binary multicast messages
                        byte[] buffer = new byte[2048];
                        string strMsg = null;
                        string from = null;
                        IPEndPoint remoteIpEndPoint = new IPEndPoint(IPAddress.Any, 0);
                        EndPoint remoteEndpoint = remoteIpEndPoint;
                        // Blocks until a datagram arrives or restartListener or Stop closes the
                        // socket. remoteEndpoint receives the sender, whose address becomes from.
                        var read = _multicastListenerSocket.ReceiveFrom(buffer, ref remoteEndpoint);
                        if (read > 0)
                        {
                            // This inner try keeps one bad datagram from dropping the socket. A
                            // parse failure is logged, and the loop goes on to the next receive.
                            try
                            {
                                // Handle Multicast Message
                                strMsg = Encoding.UTF8.GetString(buffer, 0, read);
                                from = ((IPEndPoint)remoteEndpoint).Address.ToString();

                                bool sentByLocalDevice;
                                // The parser also reports through sentByLocalDevice whether the
                                // text came from this device itself.
                                var deviceInfoMsg = MessageHelper.ParseDevicePresenseMessage(strMsg, CONNECTION_TYPE.INTRANET, from, out sentByLocalDevice);
                                if (deviceInfoMsg != null)
                                {
                                    if (Logger.IsD)
                                    {
                                        Logger.D(TAG, "Received Multicast Message: from = {0}, data = {1}", from, strMsg);
                                    }

                                    MessageDispathcer.Instance.Append(deviceInfoMsg);
                                }
                                else
                                {
                                    // A null result for a message this device sent itself is ignored
                                    // silently; any other null result is logged as a failure.
                                    if(!sentByLocalDevice)
                                        throw new Exception("parse json failed");
                                }
                            }
                            catch (Exception e)
                            {
                                Logger.W(TAG, "Parse Received Multicast Message Failed: from = {0}, data = {1}, e = {2}", from, strMsg, e);
                            }
                        }

                        Thread.Sleep(1);

                    }
                }
                catch (SocketException)
                {
                }
                catch (Exception)
                {
                }
                finally {
                    // Runs on every exit from the receive loop. The field is copied first because
                    // Stop and restartListener use it too. It is then disposed and cleared so the
                    // next pass creates a new socket.
                    Socket socket = _multicastListenerSocket;
                    if (socket != null)
                    {
                        socket.Dispose();
                        _multicastListenerSocket = null;
                    }
                }

                // The 100 ms pause stops the loop from spinning when socket creation or Bind fails
                // on every pass.
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Uses the same receive loop as MonitorMulticastDevices on the same port 3880, but joins
        /// no group and enables broadcast, so it takes datagrams sent to the broadcast address.
        /// </summary>
        private void MonitorBroadcastDevices()
        {
            while (true)
            {
                try
                {
                    _broadcastListenerSocket = new Socket(AddressFamily.InterNetwork,
                                                      SocketType.Dgram,
                                                      ProtocolType.Udp);

                    _broadcastListenerSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                    _broadcastListenerSocket.MulticastLoopback = false;
                    _broadcastListenerSocket.EnableBroadcast = true;

                    IPEndPoint localEp = new IPEndPoint(IPAddress.Any, 3880);
                    _broadcastListenerSocket.Bind(localEp);

                    while (true)
                    {
                        // Read binary broadcast messages
                        byte[] buffer = new byte[2048];
                        string strMsg = null;
                        string from = null;
                        IPEndPoint remoteIpEndPoint = new IPEndPoint(IPAddress.Any, 0);
                        EndPoint remoteEndpoint = remoteIpEndPoint;
                        var read = _broadcastListenerSocket.ReceiveFrom(buffer, ref remoteEndpoint);
                        if (read > 0)
                        {
                            try
                            {
                                // Handle Broadcast Message
                                strMsg = Encoding.UTF8.GetString(buffer, 0, read);
                                from = ((IPEndPoint)remoteEndpoint).Address.ToString();

                                bool sentByLocalDevice;
                                var deviceInfoMsg = MessageHelper.ParseDevicePresenseMessage(strMsg, CONNECTION_TYPE.INTRANET, from, out sentByLocalDevice);
                                if (deviceInfoMsg != null)
                                {
                                    if (Logger.IsD)
                                    {
                                        Logger.D(TAG, "Received Broadcast Message: from = {0}, data = {1}", from, strMsg);
                                    }

                                    // Messages from both listeners go to the same
                                    // MessageDispathcer queue, so a device reached both ways may
                                    // be appended twice.
                                    MessageDispathcer.Instance.Append(deviceInfoMsg);
                                }
                                else
                                {
                                    if (!sentByLocalDevice)
                                        throw new Exception("parse json failed");
                                }
                            }
                            catch (Exception e)
                            {
                                Logger.W(TAG, "Parse Received Broadcast Message Failed: from = {0}, data = {1}, e = {2}", from, strMsg, e);
                            }
                        }

                        Thread.Sleep(1);
                    }
                }
                catch (Exception)
                {
                }
                finally {
                    Socket socket = _broadcastListenerSocket;
                    if (socket != null)
                    {
                        socket.Dispose();
                        _broadcastListenerSocket = null;
                    }
                }

                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Sends one REQUEST advertisement per entry of the delay array, sleeping that many seconds
        /// before each send. The delays add up: with { 1, 3 }, sends would go out 1 s and 4 s after
        /// the thread starts. With the current { 1 } there is a single send after one second. It is
        /// public, so a direct caller blocks for the full delay.
        /// </summary>
        public void SearchAlone()
        {
            try
            {
                int[] DISCOVERY_ONLINE_DELAY = { 1 };

                foreach (int d in DISCOVERY_ONLINE_DELAY)
                {
                    Thread.Sleep(1000 * d);

                    SendAdvertiseMessage(true);
                }
            }
            catch (Exception e) {
                Logger.E(TAG, "SearchAlone error:{0}", e);
            }
        }
    }
}
