using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace RennoNor.DNA.Common
{
    /// <summary>
    /// Reads and writes packet fields. DDP numbers are big-endian (network order); the GetLTB
    /// readers and AppendBytes records are CDP's, which are little-endian.
    /// </summary>
    public class Utility
    {
        public static byte GetByte(byte[] packet, ref int offset)
        {
            return packet[offset++];
        }

        public static byte[] GetBytes(byte[] packet, ref int offset, int length)
        {
            byte[] result = new byte[length];
            Array.Copy(packet, offset, result, 0, length);
            offset += length;
            return result;
        }

        public static ushort GetUshort(byte[] packet, ref int offset)
        {
            ushort result = (ushort)((packet[offset] << 8) | packet[offset + 1]);
            offset += 2;
            return result;
        }

        public static short Getshort(byte[] packet, ref int offset)
        {
            return (short)GetUshort(packet, ref offset);
        }

        public static uint GetUInt(byte[] packet, ref int offset)
        {
            uint result = ((uint)packet[offset] << 24) | ((uint)packet[offset + 1] << 16) | ((uint)packet[offset + 2] << 8) | packet[offset + 3];
            offset += 4;
            return result;
        }

        public static ushort GetLTBUshort(byte[] packet, ref int offset)
        {
            ushort result = (ushort)(packet[offset] | (packet[offset + 1] << 8));
            offset += 2;
            return result;
        }

        public static uint GetLTBUInt(byte[] packet, ref int offset)
        {
            uint result = packet[offset] | ((uint)packet[offset + 1] << 8) | ((uint)packet[offset + 2] << 16) | ((uint)packet[offset + 3] << 24);
            offset += 4;
            return result;
        }

        /// <summary>
        /// A fixed-width text field: ASCII up to the first zero byte; offset moves past the whole
        /// field.
        /// </summary>
        public static string GetString(byte[] packet, ref int offset, int length)
        {
            int end = Array.IndexOf(packet, (byte)0, offset, length);
            string result = Encoding.ASCII.GetString(packet, offset, (end < 0 ? offset + length : end) - offset);
            offset += length;
            return result;
        }

        public static void AppendByte(byte[] value, ref byte[] buffer, ref int offset)
        {
            Array.Copy(value, 0, buffer, offset, value.Length);
            offset += value.Length;
        }

        public static void AppendByte(uint value, ref byte[] buffer, ref int offset)
        {
            AppendByte(new byte[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value }, ref buffer, ref offset);
        }

        public static void AppendByte(ushort value, ref byte[] buffer, ref int offset)
        {
            AppendByte(new byte[] { (byte)(value >> 8), (byte)value }, ref buffer, ref offset);
        }

        /// <summary>
        /// A text field of fixed width, padded with zero bytes and cut at the width.
        /// </summary>
        public static void AppendByte(string value, int length, ref byte[] buffer, ref int offset)
        {
            byte[] field = new byte[length];
            byte[] text = Encoding.ASCII.GetBytes(value ?? "");
            Array.Copy(text, field, Math.Min(text.Length, length));
            AppendByte(field, ref buffer, ref offset);
        }

        /// <summary>
        /// A CDP record: the id, a length that counts the record's own 4 header bytes, then the
        /// value.
        /// </summary>
        public static void AppendBytes(byte[] value, ushort tag, ref List<byte> buffer)
        {
            int length = value.Length + 4;
            buffer.AddRange(new byte[] { (byte)tag, (byte)(tag >> 8), (byte)length, (byte)(length >> 8) });
            buffer.AddRange(value);
        }

        public static void AppendBytes(string value, ushort tag, ref List<byte> buffer)
        {
            AppendBytes(Encoding.ASCII.GetBytes(value ?? ""), tag, ref buffer);
        }

        public static void AppendBytes(uint value, ushort tag, ref List<byte> buffer)
        {
            AppendBytes(BitConverter.GetBytes(value), tag, ref buffer);
        }

        public static void AppendBytes(ushort value, ushort tag, ref List<byte> buffer)
        {
            AppendBytes(BitConverter.GetBytes(value), tag, ref buffer);
        }

        /// <summary>
        /// Six hex pairs joined by ':' or '-', e.g. 00:1A:2B:3C:4D:5E.
        /// </summary>
        public static bool IsMACAddress(string mac)
        {
            return mac != null && Regex.IsMatch(mac, "^[0-9A-Fa-f]{2}([:-][0-9A-Fa-f]{2}){5}$");
        }

        /// <summary>
        /// Three hex pairs, the vendor prefix of a MAC, e.g. 00:1A:2B.
        /// </summary>
        public static bool IsOUI(string oui)
        {
            return oui != null && Regex.IsMatch(oui, "^[0-9A-Fa-f]{2}([:-][0-9A-Fa-f]{2}){2}$");
        }

        /// <summary>
        /// The group bit, the lowest bit of the first byte, marks a multicast address; broadcast
        /// has it too.
        /// </summary>
        public static bool IsMultiCastAddress(string mac)
        {
            return (Convert.ToByte(mac.Substring(0, 2), 16) & 0x01) != 0;
        }

        public static bool IsMultiOUI(string oui)
        {
            return IsMultiCastAddress(oui);
        }

        public static bool IsBroadCastMACAddress(string mac)
        {
            return Regex.IsMatch(mac, "^[Ff]{2}([:-][Ff]{2}){5}$");
        }

        public static bool IsBroadCastOUI(string oui)
        {
            return Regex.IsMatch(oui, "^[Ff]{2}([:-][Ff]{2}){2}$");
        }

        /// <summary>
        /// The folder that firmware images and restored configurations are staged in and that the
        /// TFTP server serves by default; created when missing.
        /// </summary>
        public static string GetFirmwares()
        {
            string path = Path.Combine(Path.GetTempPath(), "DNAFirmwares");
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
