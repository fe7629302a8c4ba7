using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;

namespace RennoNor.DNA.Common
{
    /// <summary>
    /// An IPAddress built from the 4 or 16 bytes of a packet field.
    /// </summary>
    public class MyIPAddress : IPAddress
    {
        public MyIPAddress(byte[] address)
            : base(address)
        {
        }

        /// <summary>
        /// An empty field (a page's address left blank, as with DHCP) is the unset address
        /// 0.0.0.0.
        /// </summary>
        public static new MyIPAddress Parse(string ip)
        {
            return new MyIPAddress(IPAddress.Parse(string.IsNullOrEmpty(ip) ? "0.0.0.0" : ip).GetAddressBytes());
        }

        /// <summary>
        /// Every address of the interfaces that are up, loopback left out.
        /// </summary>
        public static List<IPAddress> GetAllLocalAddresses()
        {
            List<IPAddress> result = new List<IPAddress>();
            foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (adapter.OperationalStatus != OperationalStatus.Up || adapter.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                    continue;
                foreach (UnicastIPAddressInformation address in adapter.GetIPProperties().UnicastAddresses)
                {
                    result.Add(address.Address);
                }
            }
            return result;
        }
    }
}
