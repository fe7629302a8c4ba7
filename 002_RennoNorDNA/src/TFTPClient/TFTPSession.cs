using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace TFTPClient
{
    /// <summary>
    /// Sends one local file to a device's TFTP server (RFC 1350, octet mode, 512-byte blocks).
    /// Put blocks the calling thread until the transfer ends.
    /// </summary>
    public class TFTPSession
    {
        public enum OpCodes
        {
            RRQ = 1,
            WRQ = 2,
            DATA = 3,
            ACK = 4,
            ERROR = 5
        }

        public enum Modes
        {
            NetAscii,
            Octet
        }

        private const int BlockSize = 512;
        private readonly TransferOptions _options;

        /// <summary>
        /// Host is the device's address as text (a link-local IPv6 one needs its scope id);
        /// LocalFilename is read and sent as RemoteFilename.
        /// </summary>
        public TFTPSession(TransferOptions options)
        {
            _options = options;
        }

        private const int Port = 69;

        /// <summary>
        /// Milliseconds to wait for an answer before a packet is sent again.
        /// </summary>
        private const int Timeout = 3000;

        /// <summary>
        /// How many times a packet is sent before the transfer is given up.
        /// </summary>
        private const int Retries = 3;

        /// <summary>
        /// Why the last Put failed: the device's error text, "Timeout" or an exception message.
        /// </summary>
        public string LastError { get; private set; }

        /// <summary>
        /// True once the last block is acknowledged; false on an error packet, a timeout, or a
        /// file or socket failure.
        /// </summary>
        public bool Put()
        {
            LastError = null;
            try
            {
                IPAddress host = IPAddress.Parse(_options.Host);
                using (FileStream file = new FileStream(_options.LocalFilename, FileMode.Open, FileAccess.Read, FileShare.Read))
                using (Socket socket = new Socket(host.AddressFamily, SocketType.Dgram, ProtocolType.Udp))
                {
                    socket.Bind(new IPEndPoint(host.AddressFamily == AddressFamily.InterNetworkV6 ? IPAddress.IPv6Any : IPAddress.Any, 0));
                    return Put(socket, host, file);
                }
            }
            catch (Exception ex)
            {
                LastError = ex.Message;
                return false;
            }
        }

        private bool Put(Socket socket, IPAddress host, FileStream file)
        {
            PacketBuilder builder = new PacketBuilder();
            string remoteName = string.IsNullOrEmpty(_options.RemoteFilename) ? Path.GetFileName(_options.LocalFilename) : _options.RemoteFilename;
            byte[] request = builder.Request(OpCodes.WRQ, remoteName, Modes.Octet, BlockSize, file.Length, Timeout / 1000);
            byte[] reply = new byte[65536];
            // High and low byte of the block number, as PacketBuilder keeps them.
            int[] block = new int[] { 0, 0 };

            // Any port of the host may answer with ACK 0; that port is the server's transfer ID
            // and the data goes there.
            IPEndPoint peer = new IPEndPoint(host, Port);
            if (!Exchange(socket, request, ref peer, true, block, reply))
                return false;

            byte[] data = new byte[BlockSize];
            while (true)
            {
                block = builder.IncrementBock(reply, block);
                int count = 0;
                int n;
                while (count < BlockSize && (n = file.Read(data, count, BlockSize - count)) > 0)
                    count += n;
                byte[] chunk = data;
                if (count < BlockSize)
                {
                    chunk = new byte[count];
                    Buffer.BlockCopy(data, 0, chunk, 0, count);
                }
                if (!Exchange(socket, builder.Data(chunk, block[0], block[1]), ref peer, false, block, reply))
                    return false;
                // A block shorter than 512 bytes, possibly empty, ends the transfer.
                if (count < BlockSize)
                    return true;
            }
        }

        /// <summary>
        /// Sends the packet until the ACK of block comes back, at most Retries times. With anyPort
        /// the answer may come from any port of peer's address, and peer becomes that endpoint.
        /// </summary>
        private bool Exchange(Socket socket, byte[] packet, ref IPEndPoint peer, bool anyPort, int[] block, byte[] reply)
        {
            for (int i = 0; i < Retries; i++)
            {
                socket.SendTo(packet, peer);
                int deadline = Environment.TickCount + Timeout;
                while (true)
                {
                    int wait = deadline - Environment.TickCount;
                    if (wait <= 0 || !socket.Poll(wait * 1000, SelectMode.SelectRead))
                        break;
                    EndPoint from = new IPEndPoint(socket.AddressFamily == AddressFamily.InterNetworkV6 ? IPAddress.IPv6Any : IPAddress.Any, 0);
                    int length;
                    try
                    {
                        length = socket.ReceiveFrom(reply, ref from);
                    }
                    catch (SocketException)
                    {
                        continue;
                    }
                    IPEndPoint source = (IPEndPoint)from;
                    if (length < 4 || reply[0] != 0 || !SameAddress(source.Address, peer.Address) || (!anyPort && source.Port != peer.Port))
                        continue;
                    if (reply[1] == (byte)OpCodes.ERROR)
                    {
                        LastError = Encoding.ASCII.GetString(reply, 4, length - 4).TrimEnd('\0');
                        return false;
                    }
                    if (reply[1] == (byte)OpCodes.ACK && reply[2] == (byte)block[0] && reply[3] == (byte)block[1])
                    {
                        peer = source;
                        return true;
                    }
                }
            }
            LastError = "Timeout";
            return false;
        }

        /// <summary>
        /// Compares the address bytes only, so a missing scope id does not matter.
        /// </summary>
        private static bool SameAddress(IPAddress a, IPAddress b)
        {
            if (a.IsIPv4MappedToIPv6)
                a = a.MapToIPv4();
            if (b.IsIPv4MappedToIPv6)
                b = b.MapToIPv4();
            byte[] x = a.GetAddressBytes();
            byte[] y = b.GetAddressBytes();
            if (x.Length != y.Length)
                return false;
            for (int i = 0; i < x.Length; i++)
            {
                if (x[i] != y[i])
                    return false;
            }
            return true;
        }
    }
}
