using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Windows.Forms;

namespace LoadBankUI.Utility
{
    // ------------------------------------------------------------------------------
    #region NetworkAndIP class
    /// <summary>
    /// This class encapsulates all the information related to any NIC and 
    /// any ip address attached to it
    /// </summary>
    public class NetworkAndIP
    {
        public NetworkInterface nic = null;
        public IPAddress ip = IPAddress.None;
        public IPAddress mask = IPAddress.Broadcast;
        public IPAddress _Network = IPAddress.None;
        public IPAddress _Broadcast = IPAddress.None;

        /// <summary>
        /// Leaves _Network and _Broadcast at None; only the three-argument constructor computes
        /// them.
        /// </summary>
        public NetworkAndIP() { }
        public NetworkAndIP(NetworkInterface nic, IPAddress ip, IPAddress mask)
        {
            this.nic = nic;
            this.ip = ip;
            this.mask = mask;

            GetNetworkAndBroadcast();
        }

        public override string ToString()
        {
            string s1 = (nic != null) ? nic.Name : "??";
            string s2 = ip.ToString();
            // Shows the address first, in brackets, then the adapter name, or ?? when there is no
            // adapter.
            return String.Format("[{1}] {0}", s1, s2);
        }

        private void GetNetworkAndBroadcast()
        {
            IPAddress[] addrs = GetNetworkAndBroadcast(ip, mask);
            _Network = addrs[0];
            _Broadcast = addrs[1];
        }

        /// <summary>
        /// This is the method that determines a network and broadcast for a given ip
        /// address and mask
        /// </summary>
        /// <param name="ip">IP address</param>
        /// <param name="mask">Subnet mask</param>
        /// <returns>Array of IPAddress network and broadcast values</returns>
        public static IPAddress[] GetNetworkAndBroadcast(IPAddress ip, IPAddress mask)
        {
            byte[] bytesIpAddress = ip.GetAddressBytes();
            byte[] bytesMask = mask.GetAddressBytes();

            byte[] bytesNetwork = new byte[bytesIpAddress.Length];
            byte[] bytesBroadcast = new byte[bytesIpAddress.Length];

            // The loop runs over the address length, so ip and mask must be the same address
            // family. A shorter mask array throws IndexOutOfRangeException.
            for (int i = 0; i < bytesIpAddress.Length; i++)
            {
                bytesNetwork[i] = (byte)(bytesIpAddress[i] & bytesMask[i]);
                bytesBroadcast[i] = (byte)(bytesNetwork[i] | (255 - bytesMask[i]));
            }

            IPAddress network = new IPAddress(bytesNetwork);
            IPAddress bcast = new IPAddress(bytesBroadcast);

            return new IPAddress[] { network, bcast };
        }
    }
    #endregion
}
