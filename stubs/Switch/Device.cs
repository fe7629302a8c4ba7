// Stand-in for one network switch (a DDP v1, DDP v2 or CDP device): the settings a real switch
// keeps and reports. The Switch class answers the tool's requests from these objects.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;

namespace StandInSwitch
{
    /// <summary>
    /// The protocol a device speaks.
    /// </summary>
    public enum DeviceKind
    {
        DDPv1,
        DDPv2,
        CDP
    }

    /// <summary>
    /// One unit of a device and its number of ports (GetDevicePortNumber).
    /// </summary>
    public class PortEntry
    {
        public byte Unit;
        public byte Ports;

        public PortEntry()
        {
        }

        public PortEntry(byte unit, byte ports)
        {
            Unit = unit;
            Ports = ports;
        }
    }

    /// <summary>
    /// A device's settings. Fields may be changed at any time; the switch reads them when it answers.
    /// </summary>
    public partial class Device
    {
        /// <summary>
        /// Opcodes the stand-in answers for DDP devices; the default of SupportedFunctions.
        /// </summary>
        public static readonly ushort[] DefaultDdpFunctions = { 0xA1, 0xA5, 0xD7, 0xE0, 0x200,
            0xA2, 0xA4, 0xAB, 0xAC, 0xAD, 0x100, 0x101, 0x102, 0x103, 0xD3, 0xD4, 0xD5, 0xD6, 0xDA, 0xDB, 0xE1, 0xE2, 0xE3 };

        public DeviceKind Kind = DeviceKind.DDPv2;

        /// <summary>
        /// "00:11:22:33:44:55" ("-" or no separator also accepted).
        /// </summary>
        public string MAC = "00:00:00:00:00:00";

        public IPAddress IP = IPAddress.Any;
        public IPAddress SubnetMask = IPAddress.Parse("255.255.255.0");
        public IPAddress Gateway = IPAddress.Any;
        public IPAddress PrimaryDNS = IPAddress.Any;
        public IPAddress SecondaryDNS = IPAddress.Any;
        public byte SpecifyCustomizedDNS;
        public byte IPv4Enable = 1;

        /// <summary>
        /// Null when the device has no IPv6 address (16 zero bytes on the wire).
        /// </summary>
        public IPAddress IPv6;
        public byte IPv6Prefix = 64;
        public IPAddress IPv6Gateway = IPAddress.IPv6Any;
        public byte DHCPv6;
        public byte IPv6Enable = 1;
        public byte SpecifyCustomizedDNSv6;
        public IPAddress PrimaryDNSv6 = IPAddress.IPv6Any;
        public IPAddress SecondaryDNSv6 = IPAddress.IPv6Any;

        public string BrandName = "";
        public string ProductName = "";
        public string ModelName = "";
        public string ProductCategory = "";
        /// <summary>
        /// ProductTypeMode: 1 = switch.
        /// </summary>
        public ushort ProductType = 1;
        public uint HWSpecification;
        public string SystemName = "";
        public string Location = "";
        public string SerialNumber = "";
        public string FirmwareVersion = "";
        public string HardwareVersion = "";
        public ushort WebPort = 80;
        /// <summary>
        /// 1 = DHCP on (CDP IPMode 1).
        /// </summary>
        public byte DHCP;
        /// <summary>
        /// At most 16 characters, e.g. "2024/01/02 03:04".
        /// </summary>
        public string DateTime = "2024/01/01 00:00";
        public ushort TimeZone;
        public byte DaylightSaving;

        public List<PortEntry> PortEntries = new List<PortEntry>();
        /// <summary>
        /// ReportInformation's PortNumber string; null reports the sum of PortEntries.
        /// </summary>
        public string PortNumber;

        public string DDPSubVersion = "2.30";
        public List<ushort> SupportedFunctions = new List<ushort>(DefaultDdpFunctions);
        /// <summary>
        /// GetDevicesAlertInformation's state: 0 = normal.
        /// </summary>
        public byte AlertState;

        public string User = "admin";
        public string Password = "admin";
        public uint GroupTimer;
        /// <summary>
        /// CDP FunctionBitmap, 16 bytes.
        /// </summary>
        public byte[] FunctionBitmap = new byte[16];

        /// <summary>
        /// The last firmware image the device received (null before any).
        /// </summary>
        public byte[] Firmware;
        /// <summary>
        /// The device's configuration file: sent on a backup, replaced on a restore.
        /// </summary>
        public byte[] Configuration = new byte[0];

        /// <summary>
        /// The MAC as 6 bytes.
        /// </summary>
        public byte[] MacBytes
        {
            get { return ParseMac(MAC); }
        }

        /// <summary>
        /// DDP version of the device: 1, 2, or 0 for a CDP device.
        /// </summary>
        public ushort DDPVersion
        {
            get { return Kind == DeviceKind.DDPv1 ? (ushort)1 : Kind == DeviceKind.DDPv2 ? (ushort)2 : (ushort)0; }
        }

        /// <summary>
        /// Whether the device answers this DDP opcode (Discovery and QuerySupportedFunction always).
        /// </summary>
        public bool Supports(ushort opcode)
        {
            return opcode == 0xA1 || opcode == 0xA5 || SupportedFunctions.Contains(opcode);
        }

        /// <summary>
        /// Whether mac (6 bytes) is this device's.
        /// </summary>
        public bool HasMac(byte[] mac)
        {
            byte[] own = MacBytes;
            for (int i = 0; i < 6; i++)
            {
                if (own[i] != mac[i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// "00:11:22:33:44:55", "00-11-22-33-44-55" or "001122334455" to 6 bytes.
        /// </summary>
        public static byte[] ParseMac(string mac)
        {
            string hex = mac.Replace(":", "").Replace("-", "");
            if (hex.Length != 12)
            {
                throw new FormatException("Bad MAC: " + mac);
            }
            byte[] result = new byte[6];
            for (int i = 0; i < 6; i++)
            {
                result[i] = byte.Parse(hex.Substring(i * 2, 2), NumberStyles.HexNumber);
            }
            return result;
        }

        /// <summary>
        /// 6 bytes to "00:11:22:33:44:55".
        /// </summary>
        public static string FormatMac(byte[] mac, int offset)
        {
            return BitConverter.ToString(mac, offset, 6).Replace("-", ":");
        }

        public override string ToString()
        {
            return Kind + " " + MAC + " " + IP + " " + ModelName;
        }
    }
}
