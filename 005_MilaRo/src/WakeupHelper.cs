/*
 * Builds a Wake-on-LAN magic packet from a MAC address given as text and broadcasts it over UDP.
 */
using System;
using System.Net;
using System.Net.Sockets;
using MilaRo.Common.Diagnostics;

namespace MilaRo
{
    public class WakeupHelper
    {
        /// <summary>
        /// mac needs at least twelve hex digits with no separators, read two at a time from the
        /// start. With "AA-BB-…" the slice "-B" fails to convert, and the exception is only logged.
        /// </summary>
        public static void SendWakeupMessage(string mac) {
            Socket sock = null;
            try
            {
                byte[] ether_addr = new byte[6];

                ether_addr[0] = (byte)Convert.ToInt16(mac.Substring(0, 2), 16);
                ether_addr[1] = (byte)Convert.ToInt16(mac.Substring(2, 2), 16);
                ether_addr[2] = (byte)Convert.ToInt16(mac.Substring(4, 2), 16);
                ether_addr[3] = (byte)Convert.ToInt16(mac.Substring(6, 2), 16);
                ether_addr[4] = (byte)Convert.ToInt16(mac.Substring(8, 2), 16);
                ether_addr[5] = (byte)Convert.ToInt16(mac.Substring(10, 2), 16);


                // Six 0xFF bytes are followed by sixteen copies of the address at offsets 6 to 96,
                // filling bytes 0 to 101. The remaining bytes of the 200-byte buffer stay zero.
                byte[] packet = new byte[200];
                int i;
                for (i = 0; i < 6; i++) packet[i] = 0xff;
                for (i = 1; i <= 16; i++)
                {
                    for (int j = 0; j < 6; j++) packet[i * 6 + j] = ether_addr[j];
                }

                sock = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                sock.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, true);
                sock.SendTo(packet, new IPEndPoint(IPAddress.Parse("255.255.255.255"), 0));
            }
            catch (Exception ex)
            {
                Logger.W("WakeupHelper", "SendWakeupMessage Failed: mac = " + mac + ", e = " + ex.ToString());
            }
            finally {
                if (sock != null) {
                    sock.Close();
                    sock.Dispose();
                    sock = null;
                }
            }
        }
    }
}
