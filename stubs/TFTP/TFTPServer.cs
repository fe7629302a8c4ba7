// Stand-in for the CodePlex.JPMikkers.TFTP library (TFTPUtil), which no NuGet package serves:
// a small RFC 1350 TFTP server (512-byte blocks, every mode sent as octets) with progress events.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace CodePlex.JPMikkers.TFTP
{
    /// <summary>
    /// Progress of one transfer. For a read TotalTransferBytes is the file size; for a write it is
    /// the bytes received so far. Both are equal once the transfer has ended.
    /// </summary>
    public class TFTPTransferingEventArgs : EventArgs
    {
        public TFTPTransferingEventArgs(IPAddress remoting, long transfersBytes, long totalTransferBytes)
        {
            Remoting = remoting;
            TransfersBytes = transfersBytes;
            TotalTransferBytes = totalTransferBytes;
        }

        /// <summary>
        /// The device; IPv4-mapped addresses are given as IPv4, and IPv6 ones without scope id.
        /// </summary>
        public IPAddress Remoting { get; private set; }

        public long TransfersBytes { get; private set; }

        public long TotalTransferBytes { get; private set; }
    }

    /// <summary>
    /// Serves read requests from RootPath and stores write requests there (an existing file is
    /// replaced). Each transfer runs on its own socket and thread; a request from a remote port
    /// that already has a transfer running is ignored.
    /// </summary>
    public class TFTPServer
    {
        private const int BlockSize = 512;
        private const int RRQ = 1, WRQ = 2, DATA = 3, ACK = 4, ERROR = 5;

        private readonly IPEndPoint _endpoint;
        private readonly object _lock = new object();
        private readonly Dictionary<IPEndPoint, Socket> _transfers = new Dictionary<IPEndPoint, Socket>();
        private Socket _listener;
        private Thread _thread;
        private volatile bool _running;

        public TFTPServer(IPEndPoint endpoint)
        {
            _endpoint = endpoint;
        }

        /// <summary>
        /// Raised on a transfer's thread after each block; the last event is the end.
        /// </summary>
        public event EventHandler<TFTPTransferingEventArgs> OnTransfer;

        public IPEndPoint EndPoint
        {
            get { return _endpoint; }
        }

        /// <summary>
        /// Read for each new request, so a change applies to the next transfer.
        /// </summary>
        public string RootPath { get; set; }

        /// <summary>
        /// Milliseconds to wait for an answer before a packet is sent again.
        /// </summary>
        private const int Timeout = 2000;

        /// <summary>
        /// How many times a packet is sent before the transfer is given up.
        /// </summary>
        private const int Retries = 5;

        public bool IsRunning
        {
            get { return _running; }
        }

        /// <summary>
        /// Binds the endpoint; throws SocketException when the port is taken or not permitted.
        /// </summary>
        public void Start()
        {
            lock (_lock)
            {
                if (_running)
                    return;
                Socket socket = new Socket(_endpoint.AddressFamily, SocketType.Dgram, ProtocolType.Udp);
                // A stand-in CDP device binds its own address and port 69 beside this server.
                socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                try
                {
                    socket.Bind(_endpoint);
                }
                catch
                {
                    socket.Close();
                    throw;
                }
                _listener = socket;
                _running = true;
                _thread = new Thread(Listen) { IsBackground = true, Name = "TFTP server" };
                _thread.Start();
            }
        }

        /// <summary>
        /// Closes the port and ends the running transfers.
        /// </summary>
        public void Stop()
        {
            Thread thread;
            lock (_lock)
            {
                if (!_running)
                    return;
                _running = false;
                _listener.Close();
                foreach (Socket s in _transfers.Values)
                    s.Close();
                thread = _thread;
            }
            thread.Join(2000);
        }

        private void Listen()
        {
            byte[] buffer = new byte[65536];
            while (_running)
            {
                try
                {
                    if (!_listener.Poll(500000, SelectMode.SelectRead))
                        continue;
                    EndPoint remote = new IPEndPoint(Any(_listener), 0);
                    int length = _listener.ReceiveFrom(buffer, ref remote);
                    HandleRequest(buffer, length, (IPEndPoint)remote);
                }
                catch (ObjectDisposedException)
                {
                    break;
                }
                catch (SocketException)
                {
                }
            }
        }

        private void HandleRequest(byte[] buffer, int length, IPEndPoint remote)
        {
            int op = length >= 4 && buffer[0] == 0 ? buffer[1] : 0;
            if (op != RRQ && op != WRQ)
                return;
            // Filename, mode and any options follow as zero-terminated strings.
            string[] fields = Encoding.ASCII.GetString(buffer, 2, length - 2).Split('\0');
            if (fields.Length < 2)
                return;

            Socket socket;
            lock (_lock)
            {
                if (!_running || _transfers.ContainsKey(remote))
                    return;
                socket = new Socket(_endpoint.AddressFamily, SocketType.Dgram, ProtocolType.Udp);
                socket.Bind(new IPEndPoint(_endpoint.Address, 0));
                _transfers.Add(remote, socket);
            }
            string filename = fields[0];
            Thread thread = new Thread(() => Run(socket, remote, op == WRQ, filename)) { IsBackground = true, Name = "TFTP transfer" };
            thread.Start();
        }

        private void Run(Socket socket, IPEndPoint remote, bool write, string filename)
        {
            try
            {
                string path = Resolve(filename);
                if (write)
                    ReceiveFile(socket, remote, path, filename);
                else
                    SendFile(socket, remote, path, filename);
            }
            catch (Exception)
            {
                // The socket was closed by Stop, or the file could not be read or written.
            }
            finally
            {
                lock (_lock)
                {
                    _transfers.Remove(remote);
                }
                socket.Close();
            }
        }

        /// <summary>
        /// The full path of a requested name under RootPath, or null when there is no root or the
        /// name points outside it.
        /// </summary>
        private string Resolve(string filename)
        {
            string root = RootPath;
            if (string.IsNullOrEmpty(root) || !Directory.Exists(root) || string.IsNullOrEmpty(filename))
                return null;
            char sep = Path.DirectorySeparatorChar;
            string name = filename.Replace('\\', '/').TrimStart('/').Replace('/', sep);
            string full = Path.GetFullPath(Path.Combine(root, name));
            string rootFull = Path.GetFullPath(root).TrimEnd(sep) + sep;
            StringComparison cmp = sep == '\\' ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            return full.StartsWith(rootFull, cmp) ? full : null;
        }

        private void SendFile(Socket socket, IPEndPoint remote, string path, string filename)
        {
            if (path == null || !File.Exists(path))
            {
                SendError(socket, remote, 1, "File not found");
                return;
            }
            FileStream file;
            try
            {
                file = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            }
            catch (Exception)
            {
                SendError(socket, remote, 2, "Access violation");
                return;
            }
            using (file)
            {
                long total = file.Length;
                long sent = 0;
                ushort block = 0;
                byte[] packet = new byte[BlockSize + 4];
                byte[] reply = new byte[65536];
                int count;
                do
                {
                    block++;
                    count = 0;
                    int n;
                    while (count < BlockSize && (n = file.Read(packet, 4 + count, BlockSize - count)) > 0)
                        count += n;
                    SetHeader(packet, DATA, block);
                    if (Exchange(socket, remote, packet, count + 4, ACK, block, reply) < 0)
                        return;
                    sent += count;
                    Raise(remote, sent, total);
                }
                while (count == BlockSize);
            }
        }

        private void ReceiveFile(Socket socket, IPEndPoint remote, string path, string filename)
        {
            FileStream file = null;
            try
            {
                if (path != null)
                    file = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.Read);
            }
            catch (Exception)
            {
            }
            if (file == null)
            {
                SendError(socket, remote, 2, "Access violation");
                return;
            }

            bool done = false;
            try
            {
                byte[] ack = new byte[4];
                byte[] reply = new byte[65536];
                ushort block = 0;
                long received = 0;
                int count;
                do
                {
                    SetHeader(ack, ACK, block);
                    int length = Exchange(socket, remote, ack, 4, DATA, (ushort)(block + 1), reply);
                    if (length < 0)
                        return;
                    block++;
                    count = length - 4;
                    file.Write(reply, 4, count);
                    received += count;
                    Raise(remote, received, received);
                }
                while (count == BlockSize);
                file.Close();
                done = true;

                // The final ACK is sent again if the last block comes again (our ACK was lost).
                SetHeader(ack, ACK, block);
                socket.SendTo(ack, remote);
                int deadline = Environment.TickCount + Timeout;
                while (Receive(socket, remote, reply, deadline) >= 4)
                    socket.SendTo(ack, remote);
            }
            finally
            {
                file.Close();
                if (!done)
                    File.Delete(path);
            }
        }

        /// <summary>
        /// Sends the packet until the expected answer (op and block) comes; returns its length, or
        /// -1 on an error packet or when every try timed out. Duplicates are ignored.
        /// </summary>
        private int Exchange(Socket socket, IPEndPoint remote, byte[] packet, int length, int op, ushort block, byte[] reply)
        {
            for (int i = 0; i < Retries; i++)
            {
                socket.SendTo(packet, length, SocketFlags.None, remote);
                int deadline = Environment.TickCount + Timeout;
                int n;
                while ((n = Receive(socket, remote, reply, deadline)) >= 0)
                {
                    if (n < 4 || reply[0] != 0)
                        continue;
                    if (reply[1] == ERROR)
                        return -1;
                    if (reply[1] == op && ((reply[2] << 8) | reply[3]) == block)
                        return n;
                }
            }
            return -1;
        }

        /// <summary>
        /// Waits until the deadline (Environment.TickCount) for a packet from remote; packets from
        /// any other port get error 5. Returns the length, or -1 on timeout.
        /// </summary>
        private int Receive(Socket socket, IPEndPoint remote, byte[] buffer, int deadline)
        {
            while (true)
            {
                int wait = deadline - Environment.TickCount;
                if (wait <= 0 || !socket.Poll(wait * 1000, SelectMode.SelectRead))
                    return -1;
                EndPoint from = new IPEndPoint(Any(socket), 0);
                int n;
                try
                {
                    n = socket.ReceiveFrom(buffer, ref from);
                }
                catch (SocketException)
                {
                    continue;
                }
                if (from.Equals(remote))
                    return n;
                SendError(socket, (IPEndPoint)from, 5, "Unknown transfer ID");
            }
        }

        private void Raise(IPEndPoint remote, long bytes, long total)
        {
            EventHandler<TFTPTransferingEventArgs> handler = OnTransfer;
            if (handler == null)
                return;
            IPAddress ip = remote.Address;
            if (ip.IsIPv4MappedToIPv6)
                ip = ip.MapToIPv4();
            else if (ip.AddressFamily == AddressFamily.InterNetworkV6)
                ip = new IPAddress(ip.GetAddressBytes());
            try
            {
                handler(this, new TFTPTransferingEventArgs(ip, bytes, total));
            }
            catch (Exception)
            {
                // A failing subscriber must not end the transfer.
            }
        }

        private static void SetHeader(byte[] packet, int op, ushort block)
        {
            packet[0] = 0;
            packet[1] = (byte)op;
            packet[2] = (byte)(block >> 8);
            packet[3] = (byte)block;
        }

        private static void SendError(Socket socket, IPEndPoint remote, int code, string message)
        {
            byte[] text = Encoding.ASCII.GetBytes(message);
            byte[] packet = new byte[text.Length + 5];
            packet[1] = ERROR;
            packet[3] = (byte)code;
            Buffer.BlockCopy(text, 0, packet, 4, text.Length);
            try
            {
                socket.SendTo(packet, remote);
            }
            catch (SocketException)
            {
            }
        }

        private static IPAddress Any(Socket socket)
        {
            return socket.AddressFamily == AddressFamily.InterNetworkV6 ? IPAddress.IPv6Any : IPAddress.Any;
        }
    }
}
