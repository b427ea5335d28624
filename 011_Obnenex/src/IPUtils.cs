using System;
using System.Net;
using System.Net.Sockets;

namespace Obnenex
{
    /// <summary>
    /// Helpers for IP addresses compared, copied and classified by value.
    /// </summary>
    public static class IPUtils
    {
        /// <summary>
        /// Orders by address family, then byte by byte (IPv6 also by scope id). A null address comes
        /// before every other one and two nulls are equal. Returns -1, 0 or 1.
        /// </summary>
        public static int CompareIPAddresses(IPAddress ipAddress1, IPAddress ipAddress2)
        {
            if (ipAddress1 == null) return ipAddress2 == null ? 0 : -1;
            if (ipAddress2 == null) return 1;

            if (ipAddress1.AddressFamily != ipAddress2.AddressFamily)
                return ipAddress1.AddressFamily < ipAddress2.AddressFamily ? -1 : 1;

            byte[] bytes1 = ipAddress1.GetAddressBytes();
            byte[] bytes2 = ipAddress2.GetAddressBytes();
            for (int i = 0; i < bytes1.Length && i < bytes2.Length; i++)
            {
                if (bytes1[i] != bytes2[i]) return bytes1[i] < bytes2[i] ? -1 : 1;
            }
            if (bytes1.Length != bytes2.Length) return bytes1.Length < bytes2.Length ? -1 : 1;

            if (ipAddress1.AddressFamily == AddressFamily.InterNetworkV6 && ipAddress1.ScopeId != ipAddress2.ScopeId)
                return ipAddress1.ScopeId < ipAddress2.ScopeId ? -1 : 1;

            return 0;
        }

        /// <summary>
        /// A new instance with the same address (null stays null), so the copy can be changed
        /// without touching the source.
        /// </summary>
        public static IPAddress CloneIPAddress(IPAddress ipAddress)
        {
            if (ipAddress == null) return null;
            if (ipAddress.AddressFamily == AddressFamily.InterNetworkV6)
                return new IPAddress(ipAddress.GetAddressBytes(), ipAddress.ScopeId);
            return new IPAddress(ipAddress.GetAddressBytes());
        }

        /// <summary>
        /// False for null and for the unspecified address (0.0.0.0 or ::), which stands for "not
        /// set".
        /// </summary>
        public static bool IsValidIPAddress(IPAddress ipAddress)
        {
            return ipAddress != null &&
                CompareIPAddresses(ipAddress, IPAddress.Any) != 0 &&
                CompareIPAddresses(ipAddress, IPAddress.IPv6Any) != 0;
        }

        /// <summary>
        /// True for an address of a single host: not unspecified, not multicast, not the limited
        /// broadcast 255.255.255.255 and, when a subnet mask is given, not the broadcast address of
        /// that subnet (all host bits set).
        /// </summary>
        public static bool IsUnicastAddress(IPAddress ipAddress, IPAddress subnetMask = null)
        {
            if (!IsValidIPAddress(ipAddress)) return false;

            if (ipAddress.AddressFamily == AddressFamily.InterNetworkV6)
                return !ipAddress.IsIPv6Multicast;

            byte[] bytes = ipAddress.GetAddressBytes();
            if (bytes[0] >= 224 && bytes[0] <= 239) return false;
            if (CompareIPAddresses(ipAddress, IPAddress.Broadcast) == 0) return false;

            if (subnetMask != null && subnetMask.AddressFamily == AddressFamily.InterNetwork)
            {
                byte[] mask = subnetMask.GetAddressBytes();
                // A /32 mask has no host bits, so no address of it is a broadcast.
                bool allHostBitsSet = (mask[0] & mask[1] & mask[2] & mask[3]) != 0xFF;
                for (int i = 0; i < 4; i++)
                {
                    if ((bytes[i] | mask[i]) != 0xFF) allHostBitsSet = false;
                }
                if (allHostBitsSet) return false;
            }

            return true;
        }

        /// <summary>
        /// The classful mask of an IPv4 address: class A (0-127) 255.0.0.0, class B (128-191)
        /// 255.255.0.0, otherwise class C 255.255.255.0. Null and IPv6 addresses also give the
        /// class C mask.
        /// </summary>
        public static IPAddress GetDefaultSubnetMask(IPAddress ipAddress)
        {
            if (ipAddress != null && ipAddress.AddressFamily == AddressFamily.InterNetwork)
            {
                byte first = ipAddress.GetAddressBytes()[0];
                if (first < 128) return new IPAddress(new byte[] { 255, 0, 0, 0 });
                if (first < 192) return new IPAddress(new byte[] { 255, 255, 0, 0 });
            }
            return new IPAddress(new byte[] { 255, 255, 255, 0 });
        }
    }
}
