// Stand-in for the network switches the tool talks to: listens where a switch listens (DDP on UDP
// 62976 over IPv4 and IPv6, CDP on UDP 64515 with multicast 239.255.255.100) and answers for every
// Device in Devices by unicast to the sender. Run it only inside a private network namespace.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;

namespace StandInSwitch
{
    /// <summary>
    /// One request the switch received, and how many replies it sent for it.
    /// </summary>
    public class ReceivedRequest
    {
        /// <summary>
        /// "DDP" or "CDP".
        /// </summary>
        public string Protocol;
        /// <summary>
        /// DDP Identifier (0xFDFD or 0x0DFD); 0 for CDP.
        /// </summary>
        public ushort Identifier;
        public ushort OPCode;
        public ushort Sequence;
        /// <summary>
        /// Target DeviceMAC, "FF:FF:FF:FF:FF:FF" for discovery.
        /// </summary>
        public string TargetMAC;
        /// <summary>
        /// DDPVersion, or CDP InterfaceVersion.
        /// </summary>
        public ushort Version;
        /// <summary>
        /// DDP RetCode (0 or 0x7777), or CDP Status.
        /// </summary>
        public ushort RetCode;
        public IPEndPoint From;
        public byte[] Packet;
        public DateTime Time;
        /// <summary>
        /// Replies sent, one per device that answered.
        /// </summary>
        public int Replies;
        /// <summary>
        /// True for a second copy left unanswered: the CDP request's broadcast/multicast twin, or an
        /// IPv6 DDP request seen again on another interface.
        /// </summary>
        public bool Duplicate;

        public override string ToString()
        {
            return string.Format("{0} op 0x{1:X} seq {2} v{3} to {4} from {5}: {6} repl{7}{8}",
                Protocol, OPCode, Sequence, Version, TargetMAC, From, Replies, Replies == 1 ? "y" : "ies",
                Duplicate ? " (twin, dropped)" : "");
        }
    }

    /// <summary>
    /// The stand-in switch: Start binds the sockets and starts one receive thread each, Stop closes
    /// them. Lock Devices while changing the list after Start.
    /// </summary>
    public partial class Switch : IDisposable
    {
        public const int DdpPort = 62976;
        public const int CdpPort = 64515;
        public static readonly IPAddress DdpMulticastV6 = IPAddress.Parse("ff02::1");
        public static readonly IPAddress CdpMulticast = IPAddress.Parse("239.255.255.100");

        private readonly List<Device> devices = new List<Device>();
        private readonly List<ReceivedRequest> received = new List<ReceivedRequest>();
        private readonly List<UdpClient> clients = new List<UdpClient>();
        private readonly List<Thread> threads = new List<Thread>();
        private readonly Dictionary<string, KeyValuePair<long, DateTime>> seen = new Dictionary<string, KeyValuePair<long, DateTime>>();
        private volatile bool stopping;

        /// <summary>
        /// How long a request is remembered to recognise its second copy (see IsTwin).
        /// </summary>
        public int TwinMilliseconds = 2000;

        /// <summary>
        /// The devices this switch answers for.
        /// </summary>
        public List<Device> Devices
        {
            get { return devices; }
        }

        /// <summary>
        /// Where to print each request (null: silent).
        /// </summary>
        public TextWriter Log;

        /// <summary>
        /// True after Start when the IPv6 DDP socket ([::]:62976) is open.
        /// </summary>
        public bool IPv6Listening { get; private set; }

        /// <summary>
        /// A copy of the requests received so far, oldest first.
        /// </summary>
        public List<ReceivedRequest> Received
        {
            get
            {
                lock (received)
                {
                    return new List<ReceivedRequest>(received);
                }
            }
        }

        /// <summary>
        /// Binds 0.0.0.0:62976, [::]:62976 (skipped if IPv6 is unavailable) and 0.0.0.0:64515 and
        /// starts the receive threads. Throws if an IPv4 port cannot be bound.
        /// </summary>
        public void Start()
        {
            if (clients.Count > 0)
            {
                return;
            }
            stopping = false;
            try
            {
                UdpClient ddp4 = new UdpClient(new IPEndPoint(IPAddress.Any, DdpPort));
                Listen(ddp4, OnDdp, "DDP IPv4");

                UdpClient ddp6 = OpenDdpV6();
                IPv6Listening = ddp6 != null;
                if (ddp6 != null)
                {
                    Listen(ddp6, OnDdp, "DDP IPv6");
                }

                UdpClient cdp = new UdpClient(new IPEndPoint(IPAddress.Any, CdpPort));
                JoinCdpGroup(cdp);
                Listen(cdp, OnCdp, "CDP");
            }
            catch
            {
                Stop();
                throw;
            }
        }

        /// <summary>
        /// Closes the sockets and waits for the receive threads.
        /// </summary>
        public void Stop()
        {
            stopping = true;
            foreach (UdpClient client in clients)
            {
                try
                {
                    client.Close();
                }
                catch
                {
                }
            }
            foreach (Thread thread in threads)
            {
                thread.Join(2000);
            }
            clients.Clear();
            threads.Clear();
            IPv6Listening = false;
        }

        public void Dispose()
        {
            Stop();
        }

        /// <summary>
        /// [::]:62976, IPv6 only (so it does not clash with the IPv4 socket), in ff02::1 on every
        /// IPv6 interface. Null when IPv6 is unavailable.
        /// </summary>
        private UdpClient OpenDdpV6()
        {
            UdpClient client = null;
            try
            {
                client = new UdpClient(AddressFamily.InterNetworkV6);
                client.Client.SetSocketOption(SocketOptionLevel.IPv6, SocketOptionName.IPv6Only, true);
                client.Client.Bind(new IPEndPoint(IPAddress.IPv6Any, DdpPort));
            }
            catch (Exception ex)
            {
                Write("IPv6 DDP socket not opened: " + ex.Message);
                if (client != null)
                {
                    client.Close();
                }
                return null;
            }
            // Linux delivers ff02::1 to a socket bound to [::] without a join; joining is harmless.
            foreach (NetworkInterface nic in Interfaces())
            {
                try
                {
                    IPv6InterfaceProperties v6 = nic.GetIPProperties().GetIPv6Properties();
                    if (v6 != null)
                    {
                        client.JoinMulticastGroup(v6.Index, DdpMulticastV6);
                    }
                }
                catch (Exception)
                {
                }
            }
            return client;
        }

        /// <summary>
        /// Joins 239.255.255.100 on every IPv4 interface, or on the default one if none worked.
        /// </summary>
        private void JoinCdpGroup(UdpClient client)
        {
            bool joined = false;
            foreach (NetworkInterface nic in Interfaces())
            {
                foreach (UnicastIPAddressInformation address in nic.GetIPProperties().UnicastAddresses)
                {
                    if (address.Address.AddressFamily != AddressFamily.InterNetwork)
                    {
                        continue;
                    }
                    try
                    {
                        client.JoinMulticastGroup(CdpMulticast, address.Address);
                        joined = true;
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            if (!joined)
            {
                try
                {
                    client.JoinMulticastGroup(CdpMulticast);
                }
                catch (Exception ex)
                {
                    Write("CDP multicast group not joined: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Up, non-loopback interfaces (none if they cannot be listed).
        /// </summary>
        private static List<NetworkInterface> Interfaces()
        {
            List<NetworkInterface> result = new List<NetworkInterface>();
            try
            {
                foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (nic.OperationalStatus != OperationalStatus.Down
                        && nic.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                    {
                        result.Add(nic);
                    }
                }
            }
            catch (Exception)
            {
            }
            return result;
        }

        private void Listen(UdpClient client, Action<UdpClient, byte[], IPEndPoint> handler, string name)
        {
            clients.Add(client);
            Thread thread = new Thread(() => ReceiveLoop(client, handler));
            thread.IsBackground = true;
            thread.Name = "StandInSwitch " + name;
            threads.Add(thread);
            thread.Start();
        }

        /// <summary>
        /// Polls so that Stop is noticed even where Close does not wake a blocked receive.
        /// </summary>
        private void ReceiveLoop(UdpClient client, Action<UdpClient, byte[], IPEndPoint> handler)
        {
            while (!stopping)
            {
                try
                {
                    if (!client.Client.Poll(100000, SelectMode.SelectRead))
                    {
                        continue;
                    }
                    IPEndPoint from = null;
                    byte[] packet = client.Receive(ref from);
                    handler(client, packet, from);
                }
                catch (ObjectDisposedException)
                {
                    break;
                }
                catch (Exception ex)
                {
                    if (stopping)
                    {
                        break;
                    }
                    Write("receive error: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Records the request, then sends the replies by unicast to its sender.
        /// </summary>
        private void Finish(UdpClient client, ReceivedRequest request, List<byte[]> replies)
        {
            request.Replies = replies.Count;
            lock (received)
            {
                received.Add(request);
                Monitor.PulseAll(received);
            }
            Write(request.ToString());
            foreach (byte[] reply in replies)
            {
                try
                {
                    client.Send(reply, reply.Length, request.From);
                }
                catch (Exception ex)
                {
                    Write("send to " + request.From + " failed: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// True when a request with this key came within TwinMilliseconds by another way (source
        /// port, or IPv6 scope id): the second copy of one request. Each first copy pairs with at
        /// most one twin; a repeat by the same way is a new request.
        /// </summary>
        private bool IsTwin(string key, long way)
        {
            DateTime now = System.DateTime.UtcNow;
            lock (seen)
            {
                KeyValuePair<long, DateTime> first;
                if (seen.TryGetValue(key, out first) && first.Key != way
                    && (now - first.Value).TotalMilliseconds < TwinMilliseconds)
                {
                    seen.Remove(key);
                    return true;
                }
                if (seen.Count > 1000)
                {
                    seen.Clear();
                }
                seen[key] = new KeyValuePair<long, DateTime>(way, now);
                return false;
            }
        }

        /// <summary>
        /// Devices answering this request, chosen under the Devices lock.
        /// </summary>
        private List<Device> DevicesWhere(Predicate<Device> match)
        {
            lock (devices)
            {
                return devices.FindAll(match);
            }
        }

        private void Write(string line)
        {
            TextWriter log = Log;
            if (log != null)
            {
                lock (log)
                {
                    log.WriteLine(line);
                    log.Flush();
                }
            }
        }
    }
}
