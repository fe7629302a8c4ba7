// Stand-in for a switch's setting commands (basic settings, ID and password, reboot, time, SNMP,
// auto surveillance VLAN): checks the user and password a command carries, applies what it
// accepts to the Device and answers as a device does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;

namespace StandInSwitch
{
    /// <summary>
    /// The settings the commands change.
    /// </summary>
    public partial class Device
    {
        public byte NTPEnabled;
        /// <summary>
        /// 0 domain name, 1 IPv4, 2 IPv6.
        /// </summary>
        public byte NTPServerFormat;
        public string NTPServer = "";
        /// <summary>
        /// Daylight saving's offset in minutes.
        /// </summary>
        public ushort DSTOffset = 60;
        /// <summary>
        /// Daylight saving's start and end: month, day, hour and minute each.
        /// </summary>
        public byte[] DSTPeriod = { 1, 1, 0, 0, 1, 1, 0, 0 };
        /// <summary>
        /// 1 = SNMP enabled.
        /// </summary>
        public byte SNMPState;
        public ushort ASVVlanID = 4094;
        public byte ASVPriority;
        public byte ASVState;
        public byte ASVPortListType;
        public string ASVPortList = "";
        /// <summary>
        /// 28 bytes each, as on the wire: type, category, address (6), description (20).
        /// </summary>
        public List<byte[]> UserDefinedMACs = new List<byte[]>();
        /// <summary>
        /// Reboots (a reset to factory settings included) carried out, and the last one's DelayTime.
        /// </summary>
        public int Reboots;
        public uint RebootDelay;
    }

    public partial class Switch
    {
        private const ushort OpSetBasicInformation = 0xA2;
        private const ushort OpChangeIDAndPassword = 0xA4;
        private const ushort OpResetToFactorySettings = 0xAB;
        private const ushort OpGetSystemDatetime = 0xAC;
        private const ushort OpSetSystemDatetime = 0xAD;
        private const ushort OpReboot = 0x103;
        private const ushort OpSetASVConfiguration = 0xD3;
        private const ushort OpSNMPConfiguration = 0xD4;
        private const ushort OpUserDefineMAC = 0xD5;
        private const ushort OpGetUserDefineMAC = 0xD6;
        private const ushort OpGetSNMPConfiguration = 0xDA;
        private const ushort OpGetASVConfiguration = 0xDB;
        private const ushort OpSetIPV4Address = 0xE1;
        private const ushort OpSetIPV6Address = 0xE2;
        private const ushort OpSetDeviceInformation = 0xE3;

        private const ushort CdpDiscoverSetRequest = 0x03;
        private const ushort CdpDiscoverSetResponse = 0x04;

        /// <summary>
        /// The reply to each command carried out, by device, opcode and sequence.
        /// </summary>
        private readonly Dictionary<string, byte[]> answered = new Dictionary<string, byte[]>();

        /// <summary>
        /// A setting command. When checkAuth, the body starts with the user (64) and password (64),
        /// which must be the device's (else RetCode 2); apply gets the rest of the body. The reply's
        /// body: ErrorSetting (u16), OperationStatus (u8, Done) and WaitTime (u16). A second copy
        /// (the tool sends from each of its addresses, and resends) gets the first copy's reply and
        /// is not carried out again.
        /// </summary>
        private byte[] Command(Device device, ReceivedRequest request, bool checkAuth, Action<Device, byte[]> apply)
        {
            string key = device.MAC + " " + request.OPCode + " " + request.Sequence;
            lock (answered)
            {
                byte[] reply;
                if (answered.TryGetValue(key, out reply))
                {
                    return reply;
                }
                byte[] body = Bytes(request.Packet, DdpHeaderLength, request.Packet.Length - DdpHeaderLength);
                if (checkAuth && (body.Length < 128 || Text(body, 0, 64) != device.User || Text(body, 64, 64) != device.Password))
                {
                    reply = DdpReply(device, request, RetFailInAuthorization, null);
                }
                else
                {
                    int start = checkAuth ? 128 : 0;
                    apply(device, Bytes(body, start, body.Length - start));
                    reply = DdpReply(device, request, RetSuccess, new PacketWriter().U16(0).U8(0).U16(0).ToArray());
                }
                answered[key] = reply;
                return reply;
            }
        }

        /// <summary>
        /// SetBasicInformation (DDP v1): the system name (64), then the IPv4 settings.
        /// </summary>
        private static void SetBasicInformation(Device device, byte[] data)
        {
            SetDeviceInformation(device, data);
            SetIPv4Address(device, Bytes(data, 64, data.Length - 64));
        }

        /// <summary>
        /// SetDeviceInformation: the system name (64).
        /// </summary>
        private static void SetDeviceInformation(Device device, byte[] data)
        {
            device.SystemName = Text(data, 0, 64);
        }

        /// <summary>
        /// SetIPV4Address: DHCP (u8), then address, mask, gateway, primary and secondary DNS (4 each),
        /// SpecifyCustomizedDNS (u8) and IPv4Enable (u8).
        /// </summary>
        private static void SetIPv4Address(Device device, byte[] data)
        {
            device.DHCP = data[0];
            device.IP = new IPAddress(Bytes(data, 1, 4));
            device.SubnetMask = new IPAddress(Bytes(data, 5, 4));
            device.Gateway = new IPAddress(Bytes(data, 9, 4));
            device.PrimaryDNS = new IPAddress(Bytes(data, 13, 4));
            device.SecondaryDNS = new IPAddress(Bytes(data, 17, 4));
            device.SpecifyCustomizedDNS = data[21];
            device.IPv4Enable = data[22];
        }

        /// <summary>
        /// SetIPV6Address: the address (16), prefix length (u8), gateway (16), DHCPv6 (u8),
        /// IPv6Enable (u8), SpecifyCustomizedDNSv6 (u8), primary and secondary DNS (16 each).
        /// </summary>
        private static void SetIPv6Address(Device device, byte[] data)
        {
            device.IPv6 = new IPAddress(Bytes(data, 0, 16));
            device.IPv6Prefix = data[16];
            device.IPv6Gateway = new IPAddress(Bytes(data, 17, 16));
            device.DHCPv6 = data[33];
            device.IPv6Enable = data[34];
            device.SpecifyCustomizedDNSv6 = data[35];
            device.PrimaryDNSv6 = new IPAddress(Bytes(data, 36, 16));
            device.SecondaryDNSv6 = new IPAddress(Bytes(data, 52, 16));
        }

        /// <summary>
        /// ChangeIDAndPassword: the new user (64) and password (64).
        /// </summary>
        private static void ChangeIDAndPassword(Device device, byte[] data)
        {
            device.User = Text(data, 0, 64);
            device.Password = Text(data, 64, 64);
        }

        /// <summary>
        /// Reboot: DelayTime (u32) in the newer form, nothing in the others.
        /// </summary>
        private static void Reboot(Device device, byte[] data)
        {
            device.Reboots++;
            device.RebootDelay = data.Length >= 4 ? (uint)(PacketWriter.ReadU16BE(data, 0) << 16 | PacketWriter.ReadU16BE(data, 2)) : 0;
        }

        /// <summary>
        /// ResetToFactorySettings: the factory user and password, and a reboot.
        /// </summary>
        private static void ResetToFactorySettings(Device device, byte[] data)
        {
            device.User = "admin";
            device.Password = "admin";
            Reboot(device, data);
        }

        /// <summary>
        /// GetSystemDatetime's reply, and SetSystemDatetime's body after the authentication: date
        /// (10), time (8), time zone (u16), NTP enabled (u8), its server's format (u8) and name (64),
        /// daylight saving (u8), its offset (u16), start and end (8).
        /// </summary>
        private static byte[] SystemDatetime(Device device)
        {
            return new PacketWriter().Str(device.DateTime.Substring(0, 10), 10).Str(device.DateTime.Substring(11) + ":00", 8)
                .U16(device.TimeZone).U8(device.NTPEnabled).U8(device.NTPServerFormat).Str(device.NTPServer, 64)
                .U8(device.DaylightSaving).U16(device.DSTOffset).Bytes(device.DSTPeriod, 8).ToArray();
        }

        private static void SetSystemDatetime(Device device, byte[] data)
        {
            device.DateTime = Text(data, 0, 10) + " " + Text(data, 10, 5);
            device.TimeZone = PacketWriter.ReadU16BE(data, 18);
            device.NTPEnabled = data[20];
            device.NTPServerFormat = data[21];
            device.NTPServer = Text(data, 22, 64);
            device.DaylightSaving = data[86];
            device.DSTOffset = PacketWriter.ReadU16BE(data, 87);
            device.DSTPeriod = Bytes(data, 89, 8);
        }

        /// <summary>
        /// GetSNMPConfiguration's reply: the state (u8), no communities, reserved (u16), ENT (u16).
        /// </summary>
        private static byte[] SNMPConfiguration(Device device)
        {
            return new PacketWriter().U8(device.SNMPState).U32(0).ToArray();
        }

        /// <summary>
        /// GetASVConfiguration's reply, and SetASVConfiguration's body after the authentication:
        /// VLAN ID (u16), priority (u8), state (u8), port list type (u8), port list (64).
        /// </summary>
        private static byte[] ASVConfiguration(Device device)
        {
            return new PacketWriter().U16(device.ASVVlanID).U8(device.ASVPriority).U8(device.ASVState)
                .U8(device.ASVPortListType).Str(device.ASVPortList, 64).ToArray();
        }

        private static void SetASVConfiguration(Device device, byte[] data)
        {
            device.ASVVlanID = PacketWriter.ReadU16BE(data, 0);
            device.ASVPriority = data[2];
            device.ASVState = data[3];
            device.ASVPortListType = data[4];
            device.ASVPortList = Text(data, 5, 64);
        }

        /// <summary>
        /// GetUserDefineMAC's reply: a count (u8), then the entries.
        /// </summary>
        private static byte[] UserDefinedMACs(Device device)
        {
            PacketWriter body = new PacketWriter().U8((byte)device.UserDefinedMACs.Count);
            device.UserDefinedMACs.ForEach(o => body.Bytes(o));
            return body.ToArray();
        }

        /// <summary>
        /// UserDefineMAC: add (0) or delete (1), a count (u8), then the entries; an entry replaces,
        /// or deletes, the one with its address.
        /// </summary>
        private static void UserDefineMAC(Device device, byte[] data)
        {
            for (int i = 0; i < data[1]; i++)
            {
                byte[] entry = Bytes(data, 2 + i * 28, 28);
                device.UserDefinedMACs.RemoveAll(o => Device.FormatMac(o, 2) == Device.FormatMac(entry, 2));
                if (data[0] == 0)
                {
                    device.UserDefinedMACs.Add(entry);
                }
            }
        }

        /// <summary>
        /// DISCOVER_SET_REQUEST, the records of the tool's CDPSetBasicSettingData: the old password
        /// (record 9) must be the device's, else PasswordError; the names, addresses, IP mode and
        /// group timer are applied. The reply carries the device's records, as discovery's does.
        /// </summary>
        private static byte[] SetCdpBasicSettings(Device device, ReceivedRequest request)
        {
            Dictionary<ushort, byte[]> records = new Dictionary<ushort, byte[]>();
            for (int offset = CdpHeaderLength; offset + 4 <= request.Packet.Length; offset += PacketWriter.ReadU16LE(request.Packet, offset + 2))
            {
                records[PacketWriter.ReadU16LE(request.Packet, offset)] = Bytes(request.Packet, offset + 4, PacketWriter.ReadU16LE(request.Packet, offset + 2) - 4);
            }
            ushort status = CdpPasswordError;
            if (Encoding.ASCII.GetString(records[9]) == device.Password)
            {
                device.ProductName = Encoding.ASCII.GetString(records[1]);
                device.SystemName = Encoding.ASCII.GetString(records[2]);
                device.Location = Encoding.ASCII.GetString(records[3]);
                device.IP = new IPAddress(records[4]);
                device.SubnetMask = new IPAddress(records[5]);
                device.Gateway = new IPAddress(records[6]);
                device.DHCP = records[10][0];
                device.GroupTimer = BitConverter.ToUInt32(records[22], 0);
                device.WebPort = BitConverter.ToUInt16(records[21], 0);
                status = CdpNoError;
            }
            return CdpReply(device, request, CdpDiscoverSetResponse, status, DiscoverRecords(device));
        }

        private static byte[] Bytes(byte[] data, int offset, int count)
        {
            return data.Skip(offset).Take(count).ToArray();
        }

        /// <summary>
        /// A fixed-width ASCII field, up to its first zero byte.
        /// </summary>
        private static string Text(byte[] data, int offset, int width)
        {
            return Encoding.ASCII.GetString(data, offset, width).Split('\0')[0];
        }
    }
}
