// Stand-in for a switch's TFTP side (RFC 1350, octet mode, 512-byte blocks): a client that gets
// from and puts to the tool's TFTP server, and a receiver for one put from the tool.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace StandInSwitch
{
    public static class Tftp
    {
        private const int BlockSize = 512;
        private const byte RRQ = 1, WRQ = 2, DATA = 3, ACK = 4, ERROR = 5;

        /// <summary>
        /// A UDP socket on local:port that may share the port with a socket bound to 0.0.0.0.
        /// </summary>
        public static Socket Bind(IPAddress local, int port)
        {
            Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            socket.Bind(new IPEndPoint(local, port));
            return socket;
        }

        /// <summary>
        /// Reads name from server:69, from local; null on success, else the error text.
        /// </summary>
        public static string Get(IPAddress local, IPAddress server, string name, out byte[] data)
        {
            data = null;
            MemoryStream received = new MemoryStream();
            using (Socket socket = Bind(local, 0))
            {
                IPEndPoint peer = new IPEndPoint(server, 69);
                byte[] packet = Request(RRQ, name);
                for (int block = 1; ; block++)
                {
                    byte[] reply = Exchange(socket, packet, ref peer, DATA, block);
                    string error = Error(reply);
                    if (error != null)
                        return error;
                    received.Write(reply, 4, reply.Length - 4);
                    packet = Packet(ACK, block, new byte[0]);
                    if (reply.Length - 4 < BlockSize)
                    {
                        socket.SendTo(packet, peer);
                        data = received.ToArray();
                        return null;
                    }
                }
            }
        }

        /// <summary>
        /// Writes data as name to server:69, from local; null on success, else the error text.
        /// </summary>
        public static string Put(IPAddress local, IPAddress server, string name, byte[] data)
        {
            using (Socket socket = Bind(local, 0))
            {
                IPEndPoint peer = new IPEndPoint(server, 69);
                byte[] packet = Request(WRQ, name);
                for (int block = 0; ; block++)
                {
                    string error = Error(Exchange(socket, packet, ref peer, ACK, block));
                    if (error != null)
                        return error;
                    // The block just acknowledged was the short one that ends the file.
                    if (block * BlockSize > data.Length)
                        return null;
                    packet = Packet(DATA, block + 1, data.Skip(block * BlockSize).Take(BlockSize).ToArray());
                }
            }
        }

        /// <summary>
        /// Takes one write request on the listening socket and its file; null when none came in
        /// 10 s or the transfer failed.
        /// </summary>
        public static byte[] Receive(Socket socket)
        {
            if (!socket.Poll(10000000, SelectMode.SelectRead))
                return null;
            EndPoint from = new IPEndPoint(IPAddress.Any, 0);
            socket.ReceiveFrom(new byte[65536], ref from);
            IPEndPoint peer = (IPEndPoint)from;
            MemoryStream received = new MemoryStream();
            for (int block = 0; ; block++)
            {
                byte[] ack = Packet(ACK, block, new byte[0]);
                byte[] reply = Exchange(socket, ack, ref peer, DATA, block + 1);
                if (Error(reply) != null)
                    return null;
                received.Write(reply, 4, reply.Length - 4);
                if (reply.Length - 4 < BlockSize)
                {
                    socket.SendTo(Packet(ACK, block + 1, new byte[0]), peer);
                    return received.ToArray();
                }
            }
        }

        /// <summary>
        /// Sends packet to peer until the answer (op and block) or an error comes, 5 tries of 2 s;
        /// peer becomes the answer's sender. Null when nothing came.
        /// </summary>
        private static byte[] Exchange(Socket socket, byte[] packet, ref IPEndPoint peer, byte op, int block)
        {
            byte[] buffer = new byte[65536];
            for (int i = 0; i < 5; i++)
            {
                socket.SendTo(packet, peer);
                while (socket.Poll(2000000, SelectMode.SelectRead))
                {
                    EndPoint from = new IPEndPoint(IPAddress.Any, 0);
                    int n = socket.ReceiveFrom(buffer, ref from);
                    if (n >= 4 && (buffer[1] == ERROR || (buffer[1] == op && ((buffer[2] << 8) | buffer[3]) == (block & 0xFFFF))))
                    {
                        peer = (IPEndPoint)from;
                        return buffer.Take(n).ToArray();
                    }
                }
            }
            return null;
        }

        private static string Error(byte[] reply)
        {
            if (reply == null)
                return "Timeout";
            return reply[1] == ERROR ? Encoding.ASCII.GetString(reply, 4, reply.Length - 4).TrimEnd('\0') : null;
        }

        private static byte[] Request(byte op, string name)
        {
            return new byte[] { 0, op }.Concat(Encoding.ASCII.GetBytes(name + "\0octet\0")).ToArray();
        }

        private static byte[] Packet(byte op, int block, byte[] data)
        {
            return new byte[] { 0, op, (byte)(block >> 8), (byte)block }.Concat(data).ToArray();
        }
    }
}
