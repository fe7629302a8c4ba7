/*
 * Reads a fixed-size device report out of a received packet, and builds the request asking a
 * device to update its firmware. Parse checks the packet length, then reads each field in turn
 * through one shared offset. ToBytes creates a common header addressed by MAC, keeps its sequence
 * number and appends the password as a parameter record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using RennoNor.DNA.Common;

namespace RennoNor.DNA.DNALib
{
    public class ReportInformation
    {
        /// <summary>
        /// Equals the sum of the widths Parse reads: 64+32+32+6+32+32+64+4+4+8+16+1 = 295 bytes.
        /// </summary>
        public const int Lenght = 295;

        public string ProductName;
        public string ProductCategory;
        public string Version;


        public MacAddress MACAddress;
        public string Hardwareversion;
        public string Serialnumber;
        public string SystemName;

        public MyIPAddress DeviceIPaddress;
        public MyIPAddress SubnetMask;
        public string PortNumber;

        public MyIPAddress DeviceIPv6address;
        public byte ipv6Prefix;


        public static ReportInformation Parse(byte[] packet, int offset)
        {
            // Exactly 295 bytes must follow offset, so an offset of 10 needs a 305-byte packet;
            // any other length gives null.
            if (packet.Length != (ReportInformation.Lenght + offset))
                return null;

            // Initializers run in written order and each read advances offset by ref, so
            // reordering them would shift every later field.
            return new ReportInformation
            {
                ProductName = Utility.GetString(packet, ref offset, 64),
                ProductCategory = Utility.GetString(packet, ref offset, 32),
                Version = Utility.GetString(packet, ref offset, 32),


                MACAddress = new MacAddress(Utility.GetBytes(packet, ref offset, 6)),
                Hardwareversion = Utility.GetString(packet, ref offset, 32),
                Serialnumber = Utility.GetString(packet, ref offset, 32),
                SystemName = Utility.GetString(packet, ref offset, 64),

                DeviceIPaddress=new MyIPAddress(Utility.GetBytes(packet, ref offset, 4)),
                SubnetMask = new MyIPAddress(Utility.GetBytes(packet, ref offset, 4)),
                PortNumber = Utility.GetString(packet, ref offset, 8),

                DeviceIPv6address=new MyIPAddress(Utility.GetBytes(packet, ref offset, 16)),
                ipv6Prefix=Utility.GetByte(packet, ref offset)
            };
        }

        
    }


    public class CDPFirewareUpgradeData
    {
        public ushort Sequence;

        public byte[] ToBytes(MacAddress mac, MyIPAddress ip, string pass)
        {
            CDPHeader CDPheader = CDPOPerateHeader.CreateCommonHeader(mac.ToString(), OPCodeType.FW_UPDATE_REQUEST);
            // Each call overwrites Sequence with the new header's sequence number.
            this.Sequence = CDPheader.SequenceNumber;

            List<byte> buffer = new List<byte>();

            buffer.AddRange(CDPheader.ToBytes());

            // The password follows the header as its OldPassword record.
            Utility.AppendBytes(pass, (ushort)ParameterIdType.OldPassword, ref buffer);

            return buffer.ToArray();

        }
    }
}
