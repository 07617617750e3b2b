/*
 * Helpers for finding local IPv4 networks and the other host addresses on them.
 * GetAllAvailableNetworkIPs walks the machine's network interfaces and returns one NetworkAndIP
 * for each IPv4 unicast address that passes its filter, with that address's mask.
 * MakeIPAddressList takes such an address and mask and lists the other host addresses in that
 * subnet, sorted with IPAddressCompare. The address arithmetic assumes four-byte addresses and a
 * mask of the same length, and the class keeps no state between calls.
 */
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using NorvoRo.Loadbank;

namespace LoadBankUI.Utility {
    public static class DiscoverIPs {
        public static bool FormsAreNotOK() {
            return !Program.OKUSA;
        }

        public static string NetworkInterfaceToString(NetworkInterface nic) {
            System.Text.StringBuilder sb = new System.Text.StringBuilder("");
            // A null interface yields an empty string rather than an exception.
            if (nic != null) {
                sb.AppendFormat("{0}: {1}{2}", "Name", nic.Name, System.Environment.NewLine);
                sb.AppendFormat("{0}: {1}{2}", "Description", nic.Description, System.Environment.NewLine);
                sb.AppendFormat("{0}: {1}{2}", "Type", nic.NetworkInterfaceType.ToString(), System.Environment.NewLine);
                sb.AppendFormat("{0}: {1}{2}", "MAC", nic.GetPhysicalAddress(), System.Environment.NewLine);
            }
            return sb.ToString();
        }

        public static int IPAddressCompare(System.Net.IPAddress A, System.Net.IPAddress B) {
            // The first four bytes of each address are read as one uint in the machine's byte
            // order, and those two numbers are compared.
            uint destUint32 = BitConverter.ToUInt32(A.GetAddressBytes(), 0);
            uint destipUint32 = BitConverter.ToUInt32(B.GetAddressBytes(), 0);
            return (destUint32.CompareTo(destipUint32));
        }

        public static System.Collections.Generic.List<System.Net.IPAddress> MakeIPAddressList(System.Net.IPAddress ip, System.Net.IPAddress mask) {
            System.Collections.Generic.List<System.Net.IPAddress> list = new System.Collections.Generic.List<System.Net.IPAddress>();
            byte[] ipbytes = ip.GetAddressBytes();
            byte[] maskbytes = mask.GetAddressBytes();
            //subnet base is ipbytes AND maskbytes

            byte[] subnet = new byte[ipbytes.Length];
            byte[] broadcast = new byte[ipbytes.Length];
            for (int i = 0; i < ipbytes.Length; i++) {
                subnet[i] = (byte)(ipbytes[i] & maskbytes[i]);
                broadcast[i] = (byte)(subnet[i] | (byte)(0xFF - maskbytes[i]));
            }
            uint myip = (uint)((ipbytes[0] << 24) + (ipbytes[1] << 16) + (ipbytes[2] << 8) + ipbytes[3]);
            uint subnetstart = (uint)((subnet[0] << 24) + (subnet[1] << 16) + (subnet[2] << 8) + subnet[3]);
            uint broadcaststart = (uint)((broadcast[0] << 24) + (broadcast[1] << 16) + (broadcast[2] << 8) + broadcast[3]);
            // The subnet and broadcast addresses and the caller's own address are left out, so the
            // example above gives .1 to .254 without .10, which is 253 addresses; a /31 or /32
            // mask gives an empty list.
            for (uint i = subnetstart + 1; i < broadcaststart; i++) {
                if (myip.Equals(i) == false) {
                    // The counter holds the first byte as most significant, so it is swapped to
                    // network order for the IPAddress(long) constructor.
                    uint tmpip = (uint)(System.Net.IPAddress.HostToNetworkOrder((int)i) >> 32);
                    list.Add(new System.Net.IPAddress(tmpip));
                }
            }
            list.Sort(IPAddressCompare);
            return list;
        }
        public static uint NumAddressesFromNetMask(System.Net.IPAddress netMask) {
            uint NumAddr = 0;
            byte[] netmaskBytes = netMask.GetAddressBytes();
            byte[] invertedMask = new byte[netmaskBytes.Length];
            for (int i = 0; i < netmaskBytes.Length; i++) {
                invertedMask[i] = (byte)(0xFF - netmaskBytes[i]);
            }
            NumAddr = (uint)((invertedMask[0] << 24) + (invertedMask[1] << 16) + (invertedMask[2] << 8) + invertedMask[3]);
            return NumAddr;
        }
        public static NetworkAndIP[] GetAllAvailableNetworkIPs( bool IncludeDown = false, bool IncludeLoopback = false) {
            List<NetworkAndIP> networkIPs = new List<NetworkAndIP>();
            NetworkInterface[] NICs = NetworkInterface.GetAllNetworkInterfaces();
            foreach (NetworkInterface n in NICs) {
                // An interface is kept when it is up, or always when IncludeDown is set, and it is
                // dropped if it is loopback unless IncludeLoopback is set.
                if (((n.OperationalStatus == OperationalStatus.Up) | IncludeDown) & ((n.NetworkInterfaceType != NetworkInterfaceType.Loopback) | IncludeLoopback)) {
                    System.Net.NetworkInformation.IPInterfaceProperties IPIP = n.GetIPProperties();

                    // IPv4 addresses. 
                    foreach (System.Net.NetworkInformation.UnicastIPAddressInformation UnicastIPAddressInformation in IPIP.UnicastAddresses) {
                        // An interface with several IPv4 addresses gives one entry for each,
                        // paired with that address's own mask.
                        if (UnicastIPAddressInformation.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork) {
                            networkIPs.Add(new NetworkAndIP(n, UnicastIPAddressInformation.Address, UnicastIPAddressInformation.IPv4Mask));
                        }
                    }
                }

            }
            return networkIPs.ToArray();
        }
    }
}
