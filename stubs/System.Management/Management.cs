// Stand-in for WMI's System.Management (Mono's throws NotImplementedException). Only the
// Win32_NetworkAdapterConfiguration query, read from the machine's network interfaces.
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace System.Management
{
    /// <summary>
    /// Runs a WQL query. Only "SELECT * FROM Win32_NetworkAdapterConfiguration" is known.
    /// </summary>
    public class ManagementObjectSearcher : IDisposable
    {
        private readonly string _query;

        public ManagementObjectSearcher(string queryString)
        {
            _query = queryString ?? "";
        }

        /// <summary>
        /// One object per network interface, read at the time of the call.
        /// </summary>
        public ManagementObjectCollection Get()
        {
            if (_query.IndexOf("Win32_NetworkAdapterConfiguration", StringComparison.OrdinalIgnoreCase) < 0)
                throw new NotSupportedException("Only Win32_NetworkAdapterConfiguration is supported: " + _query);

            List<ManagementObject> list = new List<ManagementObject>();
            foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
            {
                // Windows lists no loopback adapter here.
                if (ni.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                    list.Add(ManagementObject.FromInterface(ni));
            }
            return new ManagementObjectCollection(list);
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// The result of a query; enumerates ManagementObject items.
    /// </summary>
    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly List<ManagementObject> _items;

        internal ManagementObjectCollection(List<ManagementObject> items)
        {
            _items = items;
        }

        public IEnumerator GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Property bag; an unknown property name gives null.
    /// </summary>
    public class ManagementBaseObject : IDisposable
    {
        internal readonly Dictionary<string, object> Properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public object this[string propertyName]
        {
            get
            {
                object value;
                return Properties.TryGetValue(propertyName, out value) ? value : null;
            }
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// One adapter: IPEnabled (bool, true when the interface has an address and is not reported
    /// down) and IPAddress (string[] of its IPv4 and IPv6 addresses; Mono gives link-local IPv6
    /// ones their scope id, e.g. "fe80::1%3", so that they can be bound).
    /// </summary>
    public class ManagementObject : ManagementBaseObject
    {
        internal static ManagementObject FromInterface(NetworkInterface ni)
        {
            ManagementObject mo = new ManagementObject();
            List<string> ips = new List<string>();
            foreach (UnicastIPAddressInformation ua in ni.GetIPProperties().UnicastAddresses)
            {
                // A tentative IPv6 address (duplicate address detection still running, about
                // a second after the link comes up) cannot be bound yet, so it is left out.
                if (CanBind(ua.Address))
                    ips.Add(ua.Address.ToString());
            }
            // Mono reads the status from /sys/class/net, which in a private network namespace still
            // shows the host's interfaces, so there every interface is Unknown rather than Up.
            mo.Properties["IPEnabled"] = ips.Count > 0 && ni.OperationalStatus != OperationalStatus.Down;
            mo.Properties["IPAddress"] = ips.ToArray();
            return mo;
        }

        private static bool CanBind(IPAddress ip)
        {
            try
            {
                using (Socket s = new Socket(ip.AddressFamily, SocketType.Dgram, ProtocolType.Udp))
                {
                    s.Bind(new IPEndPoint(ip, 0));
                }
                return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }
    }
}
