// Stand-in for a switch's packet encoder: builds DDP (big-endian) and CDP (little-endian)
// packets field by field.
using System.Collections.Generic;
using System.Net;
using System.Text;

namespace StandInSwitch
{
    /// <summary>
    /// Appends fields to a growing packet. Numbers are big-endian unless LittleEndian is set.
    /// </summary>
    public class PacketWriter
    {
        private readonly List<byte> bytes = new List<byte>();

        public bool LittleEndian;

        public int Length
        {
            get { return bytes.Count; }
        }

        public PacketWriter U8(byte value)
        {
            bytes.Add(value);
            return this;
        }

        public PacketWriter U16(ushort value)
        {
            if (LittleEndian)
            {
                bytes.Add((byte)value);
                bytes.Add((byte)(value >> 8));
            }
            else
            {
                bytes.Add((byte)(value >> 8));
                bytes.Add((byte)value);
            }
            return this;
        }

        public PacketWriter U32(uint value)
        {
            if (LittleEndian)
            {
                U16((ushort)value);
                U16((ushort)(value >> 16));
            }
            else
            {
                U16((ushort)(value >> 16));
                U16((ushort)value);
            }
            return this;
        }

        /// <summary>
        /// Raw bytes; null or short input is padded with zeros to width when width is given.
        /// </summary>
        public PacketWriter Bytes(byte[] value, int width = -1)
        {
            int count = value == null ? 0 : value.Length;
            if (width < 0)
            {
                width = count;
            }
            for (int i = 0; i < width; i++)
            {
                bytes.Add(i < count ? value[i] : (byte)0);
            }
            return this;
        }

        /// <summary>
        /// ASCII string, cut or zero-padded to width.
        /// </summary>
        public PacketWriter Str(string value, int width)
        {
            return Bytes(Encoding.ASCII.GetBytes(value ?? ""), width);
        }

        /// <summary>
        /// IPv4 address, 4 bytes (0.0.0.0 for null or an IPv6 address).
        /// </summary>
        public PacketWriter Ip4(IPAddress value)
        {
            byte[] raw = value == null ? null : value.GetAddressBytes();
            return Bytes(raw != null && raw.Length == 4 ? raw : null, 4);
        }

        public byte[] ToArray()
        {
            return bytes.ToArray();
        }

        /// <summary>
        /// Big-endian u16 at offset.
        /// </summary>
        public static ushort ReadU16BE(byte[] packet, int offset)
        {
            return (ushort)((packet[offset] << 8) | packet[offset + 1]);
        }

        /// <summary>
        /// Little-endian u16 at offset.
        /// </summary>
        public static ushort ReadU16LE(byte[] packet, int offset)
        {
            return (ushort)(packet[offset] | (packet[offset + 1] << 8));
        }
    }
}
