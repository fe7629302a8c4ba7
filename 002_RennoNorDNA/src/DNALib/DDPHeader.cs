/*
 * Builds and reads the fixed headers of two device protocols. The DDP header is 38 bytes, written
 * through Utility.AppendByte and read back through Utility.GetUshort and GetBytes. The CDP header
 * is 16 bytes, written with BitConverter and read through Utility.GetLTBUshort. OperateHeader and
 * CDPOPerateHeader fill headers for discovery and for requests to one device. Every header they
 * build draws its sequence from the one static counter in DDPHeader.NextSequence, so DDP and CDP
 * numbers come from the same run. DDPAuthentication builds the 128-byte block that setting
 * commands put right after the header, and DeviceInformation holds the fields of a v1 discovery
 * reply.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using RennoNor.DNA.Common;

namespace RennoNor.DNA.DNALib
{
    /// <summary>
    /// The 38-byte DDP header, big-endian: Identifier, OPCode, Sequence, the device's MAC,
    /// DDPVersion, RetCode, the device's IP (16 bytes; IPv4 in the first 4), BodyLength and 4
    /// reserved bytes.
    /// </summary>
    public class DDPHeader
    {
        /// <summary>
        /// The fields add up to 2+2+2+6+2+2+16+2 = 34 bytes. ToBytes writes only those, so the last
        /// 4 bytes of the new buffer stay zero as the reserved part.
        /// </summary>
        public const int HeaderLength = 38;

        public IdentifierType Identifier;
        public OPCodeType OPCode;
        public ushort Sequence;
        /// <summary>
        /// With these defaults, a header made without a device, as a discovery header is, still
        /// serializes as the broadcast MAC and 0.0.0.0.
        /// </summary>
        public MacAddress DeviceMAC = MacAddress.BroadcastMac;
        public ushort DDPVersion;
        public RetCodeType RetCode;
        public MyIPAddress DeviceIP = MyIPAddress.Parse("0.0.0.0");
        public ushort BodyLength;

        /// <summary>
        /// SendCommand sizes its packet as Lenght plus the body length, so this must equal what
        /// ToBytes returns.
        /// </summary>
        public int Lenght
        {
            get { return HeaderLength; }
        }

        public byte[] ToBytes()
        {
            byte[] buffer = new byte[HeaderLength];
            int offset = 0;
            Utility.AppendByte((ushort)Identifier, ref buffer, ref offset);
            Utility.AppendByte((ushort)OPCode, ref buffer, ref offset);
            Utility.AppendByte(Sequence, ref buffer, ref offset);
            Utility.AppendByte(DeviceMAC.GetByte(), ref buffer, ref offset);
            Utility.AppendByte(DDPVersion, ref buffer, ref offset);
            Utility.AppendByte((ushort)RetCode, ref buffer, ref offset);
            // The IP field is always 16 bytes. An IPv4 address fills the first 4 and leaves 12
            // zeros, and an IPv6 address fills all 16.
            byte[] ip = new byte[16];
            byte[] address = DeviceIP.GetAddressBytes();
            Array.Copy(address, ip, address.Length);
            Utility.AppendByte(ip, ref buffer, ref offset);
            Utility.AppendByte(BodyLength, ref buffer, ref offset);
            return buffer;
        }

        /// <summary>
        /// Reads the header at offset and moves offset past it; null for a packet that is too
        /// short or whose Identifier is not DDP's.
        /// </summary>
        public static DDPHeader GetDDPHeader(byte[] packet, ref int offset)
        {
            // The check counts the bytes left after offset, not the packet's total length, so a
            // header that starts deep in a buffer is checked correctly.
            if (packet == null || packet.Length - offset < HeaderLength)
                return null;
            // Fields are read through a copy of offset, so a packet rejected at the identifier
            // check leaves the caller's offset where it was.
            int start = offset;
            IdentifierType identifier = (IdentifierType)Utility.GetUshort(packet, ref start);
            // Enum.IsDefined accepts only named IdentifierType values. Any other first ushort, for
            // example from a CDP packet, gives null.
            if (!Enum.IsDefined(typeof(IdentifierType), identifier))
                return null;
            DDPHeader header = new DDPHeader();
            header.Identifier = identifier;
            header.OPCode = (OPCodeType)Utility.GetUshort(packet, ref start);
            header.Sequence = Utility.GetUshort(packet, ref start);
            header.DeviceMAC = new MacAddress(Utility.GetBytes(packet, ref start, 6));
            header.DDPVersion = Utility.GetUshort(packet, ref start);
            header.RetCode = (RetCodeType)Utility.GetUshort(packet, ref start);
            byte[] ip = Utility.GetBytes(packet, ref start, 16);
            // The high byte of an IPv4 identifier is 0xF?, of an IPv6 one 0x0?.
            header.DeviceIP = ((ushort)identifier & 0xF000) == 0xF000 ? new MyIPAddress(new byte[] { ip[0], ip[1], ip[2], ip[3] }) : new MyIPAddress(ip);
            header.BodyLength = Utility.GetUshort(packet, ref start);
            // Offset moves by the whole 38 bytes, which skips the 4 reserved bytes after
            // BodyLength that are never read.
            offset += HeaderLength;
            return header;
        }

        /// <summary>
        /// This is shared by every thread that builds a header. Interlocked keeps two concurrent
        /// requests from getting the same number.
        /// </summary>
        private static int m_sequence = 0;

        /// <summary>
        /// One counter for DDP and CDP requests, so that no two pending requests share a number.
        /// </summary>
        internal static ushort NextSequence()
        {
            // The int counter is cast to ushort, so it wraps. The first call gives 1, the 65535th
            // gives 65535, and the 65536th gives 0.
            return (ushort)Interlocked.Increment(ref m_sequence);
        }
    }

    public class OperateHeader
    {
        public static DDPHeader CreateDiscoveryV1Header()
        {
            // Discovery headers keep the broadcast MAC and a BodyLength of 0, with
            // RequestAllRennoNorDevice as their RetCode. V1 and v2 differ only in DDPVersion.
            return CreateDiscoveryHeader(IdentifierType.IPv4Request, 1, MyIPAddress.Parse("0.0.0.0"));
        }

        public static DDPHeader CreateDiscoveryV2Header()
        {
            return CreateDiscoveryHeader(IdentifierType.IPv4Request, 2, MyIPAddress.Parse("0.0.0.0"));
        }

        public static DDPHeader CreateDiscoveryV2IPV6Header()
        {
            // An IPv6 discovery carries :: as its IP, so all 16 bytes of the IP field are zero.
            return CreateDiscoveryHeader(IdentifierType.IPv6Request, 2, MyIPAddress.Parse("::"));
        }

        private static DDPHeader CreateDiscoveryHeader(IdentifierType identifier, ushort ddpversion, MyIPAddress ip)
        {
            return new DDPHeader()
            {
                Identifier = identifier,
                OPCode = OPCodeType.Discovery,
                Sequence = DDPHeader.NextSequence(),
                DDPVersion = ddpversion,
                RetCode = RetCodeType.RequestAllRennoNorDevice,
                DeviceIP = ip
            };
        }

        /// <summary>
        /// A request to one device, by its MAC and IP; bodylength is the bytes that follow the
        /// header.
        /// </summary>
        public static DDPHeader CreateCommonHeader(MacAddress mac, MyIPAddress ip, ushort ddpversion, OPCodeType opcode, int bodylength)
        {
            // The request identifier follows the address family of ip, so the device's IP alone
            // decides between IPv4Request and IPv6Request. bodylength is stored as a ushort.
            return new DDPHeader()
            {
                Identifier = ip.AddressFamily == AddressFamily.InterNetworkV6 ? IdentifierType.IPv6Request : IdentifierType.IPv4Request,
                OPCode = opcode,
                Sequence = DDPHeader.NextSequence(),
                DeviceMAC = mac,
                DDPVersion = ddpversion,
                RetCode = RetCodeType.RequestSpecifiedDevice,
                DeviceIP = ip,
                BodyLength = (ushort)bodylength
            };
        }
    }

    /// <summary>
    /// The 128-byte authentication block: the user name and the password, 64 bytes each.
    /// </summary>
    public class DDPAuthentication
    {
        public const int Lenght = 128;

        private string userName;
        private string password;

        public DDPAuthentication(string user, string password)
        {
            this.userName = user;
            this.password = password;
        }

        public byte[] ToBytes()
        {
            // Each name is cut at 64 ASCII bytes and padded with zeros. A null user or password
            // becomes 64 zero bytes, because AppendByte reads null as empty text.
            byte[] buffer = new byte[Lenght];
            int offset = 0;
            Utility.AppendByte(userName, 64, ref buffer, ref offset);
            Utility.AppendByte(password, 64, ref buffer, ref offset);
            return buffer;
        }
    }

    /// <summary>
    /// The 16-byte CDP header, little-endian: InterfaceVersion, OPCode, SequenceNumber, the
    /// device's MAC, Status and 2 reserved bytes.
    /// </summary>
    public class CDPHeader
    {
        public const int HeaderLength = 16;

        public InterfaceVersionType InterfaceVersion = InterfaceVersionType.DefaultInitialValue;
        public OPCodeType OPCode;
        public ushort SequenceNumber;
        public MacAddress DeviceMAC = MacAddress.BroadcastMac;
        public CDPStatusType Status = CDPStatusType.NoError;

        public byte[] ToBytes()
        {
            byte[] buffer = new byte[HeaderLength];
            // BitConverter writes in the host's byte order, which is little-endian on x86 and x64.
            // Layout: version at 0, OPCode at 2, sequence at 4, MAC at 6 to 11, status at 12, and
            // 2 zero bytes at 14 and 15.
            BitConverter.GetBytes((ushort)InterfaceVersion).CopyTo(buffer, 0);
            BitConverter.GetBytes((ushort)OPCode).CopyTo(buffer, 2);
            BitConverter.GetBytes(SequenceNumber).CopyTo(buffer, 4);
            DeviceMAC.GetByte().CopyTo(buffer, 6);
            BitConverter.GetBytes((ushort)Status).CopyTo(buffer, 12);
            return buffer;
        }

        /// <summary>
        /// Reads the header at offset and moves offset past it; null for a packet that is too
        /// short.
        /// </summary>
        public static CDPHeader GetCDPHeader(byte[] packet, ref int offset)
        {
            // Unlike GetDDPHeader, this checks no identifier. Any 16 bytes parse, and offset moves
            // as each field is read.
            if (packet == null || packet.Length - offset < HeaderLength)
                return null;
            CDPHeader header = new CDPHeader();
            header.InterfaceVersion = (InterfaceVersionType)Utility.GetLTBUshort(packet, ref offset);
            header.OPCode = (OPCodeType)Utility.GetLTBUshort(packet, ref offset);
            header.SequenceNumber = Utility.GetLTBUshort(packet, ref offset);
            header.DeviceMAC = new MacAddress(Utility.GetBytes(packet, ref offset, 6));
            header.Status = (CDPStatusType)Utility.GetLTBUshort(packet, ref offset);
            // This skips the 2 reserved bytes, so offset ends exactly 16 past where it started.
            offset += 2;
            return header;
        }
    }

    public class CDPOPerateHeader
    {
        public static CDPHeader CreateDiscoveryHeader()
        {
            // A CDP discovery keeps the broadcast MAC, NoError and the default InterfaceVersion,
            // and only the OPCode and sequence are set.
            return new CDPHeader() { OPCode = OPCodeType.DISCOVER_REQUEST, SequenceNumber = DDPHeader.NextSequence() };
        }

        public static CDPHeader CreateCommonHeader(string mac, OPCodeType opcode)
        {
            // The device is named by its MAC text, which MacAddress.Parse turns into the 6 header
            // bytes.
            return new CDPHeader() { OPCode = opcode, SequenceNumber = DDPHeader.NextSequence(), DeviceMAC = MacAddress.Parse(mac) };
        }
    }

    /// <summary>
    /// What a device reports of itself in a DDP v1 discovery reply (DeviceInfromationV1).
    /// </summary>
    public class DeviceInformation
    {
        public string BrandName;
        public string ProductName;
        public string ModelName;
        public string Version;
        public ushort ProductType;
        public uint ProductHWSpecification;
        public MacAddress MACAddress;
        public string SystemName;
        public MyIPAddress DeviceIPaddress;
        public ushort WebPortNumber;
        public byte Reserved;
        public byte SpecifyCustomizedDNS;
        public MyIPAddress SubnetMask;
        public MyIPAddress DefaultGateway;
        public MyIPAddress PrimaryDNS;
        public MyIPAddress SecondaryDNS;
        public byte DHCP;
        public string Datetime;
        public ushort Timezone;
        public byte DaylightSavingTime;
    }
}
