using System;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using NorvoRo.Loadbank;

namespace DeviceStandIn
{
    /// <summary>
    /// A temperature probe: once a second it sends its beacon (probe ID, °F) from its own loopback
    /// address to the program's beacon listener on 127.0.0.1 (UDPLBNetworkScan.THBeaconPort).
    /// </summary>
    internal static class TemperatureProbe
    {
        /// <summary> --probe IP:ID:DEGREES_F, e.g. --probe 127.0.0.7:4242:77.5 </summary>
        [Option("probe")]
        static void AddProbe(string value)
        {
            string[] parts = value.Split(':');
            UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Parse(parts[0]), 0));
            byte[] beacon = new byte[UDPLBNetworkScan.THBeaconSize];
            BitConverter.GetBytes(uint.Parse(parts[1])).CopyTo(beacon, 0);
            BitConverter.GetBytes(float.Parse(parts[2], CultureInfo.InvariantCulture)).CopyTo(beacon, 4);
            IPEndPoint listener = new IPEndPoint(IPAddress.Loopback, UDPLBNetworkScan.THBeaconPort);
            new Thread(() =>
            {
                while (true)
                {
                    udp.Send(beacon, beacon.Length, listener);
                    Thread.Sleep(1000);
                }
            }) { IsBackground = true }.Start();
        }
    }
}
