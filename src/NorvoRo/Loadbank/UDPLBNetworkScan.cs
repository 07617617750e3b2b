using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace NorvoRo.Loadbank
{
    /// <summary>
    /// Listens for the beacons temperature probes send by UDP and keeps the last one of each probe.
    /// A beacon is 8 bytes: the probe ID (uint) and the temperature in °F (float), little-endian,
    /// as a TemperatureDeviceRecord reading carries them.
    /// </summary>
    public static class UDPLBNetworkScan
    {
        /// <summary> The UDP port the temperature probes send their beacons to </summary>
        public const int THBeaconPort = 6610;
        public const int THBeaconSize = 8;

        static UdpClient udpTHBeacons = null;
        /// <summary> The last beacon of each probe, keyed by probe ID; also the lock </summary>
        static readonly Dictionary<uint, THBeacon> dicTHBeacons = new Dictionary<uint, THBeacon>();

        public static void StartTHBeaconListener()
        {
            if (udpTHBeacons == null)
            {
                udpTHBeacons = new UdpClient();
                udpTHBeacons.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                udpTHBeacons.Client.Bind(new IPEndPoint(IPAddress.Any, THBeaconPort));
                udpTHBeacons.BeginReceive(THBeaconReceived, udpTHBeacons);
            }
        }

        public static void StopTHBeaconListener()
        {
            udpTHBeacons?.Close();
            udpTHBeacons = null;
        }

        private static void THBeaconReceived(IAsyncResult ar)
        {
            UdpClient udp = (UdpClient)ar.AsyncState;
            try
            {
                IPEndPoint from = null;
                byte[] data = udp.EndReceive(ar, ref from);
                // Anything that is not a beacon is ignored.
                if (data.Length == THBeaconSize)
                {
                    THBeacon thb = new THBeacon()
                    {
                        ProbeID = BitConverter.ToUInt32(data, 0),
                        IP = from.Address,
                        Temperature = BitConverter.ToSingle(data, 4),
                        Timestamp = DateTime.Now
                    };
                    lock (dicTHBeacons) { dicTHBeacons[thb.ProbeID] = thb; }
                }
                udp.BeginReceive(THBeaconReceived, udp);
            }
            catch (Exception ee) when (ee is ObjectDisposedException || ee is SocketException)
            {
                // StopTHBeaconListener closed the socket.
            }
        }

        /// <summary>
        /// Every probe heard since the start, by probe ID; a probe that went quiet keeps its last
        /// beacon (the callers judge its age by Timestamp).
        /// </summary>
        public static List<THBeacon> ReportAllTHBeacons()
        {
            lock (dicTHBeacons)
            {
                return dicTHBeacons.Values.OrderBy(thb => thb.ProbeID).ToList();
            }
        }
    }
}
