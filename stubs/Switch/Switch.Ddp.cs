// Stand-in for a switch's DDP agent (UDP 62976): decodes the tool's DDP requests and answers for
// each addressed DDP device, per the wire format of /tmp/spec/wire.md (big-endian).
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

namespace StandInSwitch
{
    public partial class Switch
    {
        public const int DdpHeaderLength = 38;

        private const ushort IPv4Request = 0xFDFD;
        private const ushort IPv4Reply = 0xFEEE;
        private const ushort IPv6Request = 0x0DFD;
        private const ushort IPv6Reply = 0x0EEE;

        private const ushort RequestSpecifiedDevice = 0x7777;
        private const ushort RetSuccess = 0;
        private const ushort RetFailed = 1;
        private const ushort RetFailInAuthorization = 2;
        private const ushort RetNotSupported = 3;

        private const ushort OpDiscovery = 0xA1;
        private const ushort OpQuerySupportedFunction = 0xA5;
        private const ushort OpGetDevicePortNumber = 0xD7;
        private const ushort OpGetDDPInformation = 0xE0;
        private const ushort OpGetDevicesAlertInformation = 0x200;

        /// <summary>
        /// Handles one datagram on 62976: only IPv4 and IPv6 requests; anything else is ignored.
        /// </summary>
        private void OnDdp(UdpClient client, byte[] packet, IPEndPoint from)
        {
            if (packet.Length < DdpHeaderLength)
            {
                return;
            }
            ushort identifier = PacketWriter.ReadU16BE(packet, 0);
            if (identifier != IPv4Request && identifier != IPv6Request)
            {
                return;
            }
            ReceivedRequest request = new ReceivedRequest
            {
                Protocol = "DDP",
                Identifier = identifier,
                OPCode = PacketWriter.ReadU16BE(packet, 2),
                Sequence = PacketWriter.ReadU16BE(packet, 4),
                TargetMAC = Device.FormatMac(packet, 6),
                Version = PacketWriter.ReadU16BE(packet, 12),
                RetCode = PacketWriter.ReadU16BE(packet, 14),
                From = from,
                Packet = packet,
                Time = System.DateTime.Now
            };
            // A multicast to ff02::1 reaches this socket once per interface that hears it (both ends
            // of a veth pair): the copy with another scope id is left unanswered.
            if (from.AddressFamily == AddressFamily.InterNetworkV6)
            {
                IPAddress sender = new IPAddress(from.Address.GetAddressBytes());
                string key = "DDP " + sender + " " + from.Port + " " + request.Sequence + " " + request.OPCode;
                request.Duplicate = IsTwin(key, from.Address.ScopeId);
            }
            byte[] target = new byte[6];
            System.Array.Copy(packet, 6, target, 0, 6);

            // A targeted request goes to the device with that MAC; discovery to every device of
            // the requested DDP version.
            List<Device> addressed = DevicesWhere(d => !request.Duplicate && d.Kind != DeviceKind.CDP
                && (request.RetCode == RequestSpecifiedDevice
                    ? d.HasMac(target)
                    : request.OPCode == OpDiscovery && d.DDPVersion == request.Version));

            List<byte[]> replies = new List<byte[]>();
            foreach (Device device in addressed)
            {
                byte[] reply = AnswerDdp(device, request);
                if (reply != null)
                {
                    replies.Add(reply);
                }
            }
            Finish(client, request, replies);
        }

        /// <summary>
        /// The reply of one device to one request (null: no reply). The request body starts at
        /// request.Packet[DdpHeaderLength]. Add new commands here, and their opcodes to
        /// Device.DefaultDdpFunctions.
        /// </summary>
        private byte[] AnswerDdp(Device device, ReceivedRequest request)
        {
            if (!device.Supports(request.OPCode))
            {
                return DdpReply(device, request, RetNotSupported, null);
            }
            PacketWriter body = new PacketWriter();
            switch (request.OPCode)
            {
                case OpDiscovery:
                    if (device.Kind == DeviceKind.DDPv1)
                    {
                        WriteDeviceInformationV1(body, device);
                    }
                    else
                    {
                        WriteReportInformation(body, device);
                    }
                    return DdpReply(device, request, RetSuccess, body.ToArray());

                case OpQuerySupportedFunction:
                    body.U16((ushort)device.SupportedFunctions.Count);
                    foreach (ushort opcode in device.SupportedFunctions)
                    {
                        body.U16(opcode);
                    }
                    return DdpReply(device, request, RetSuccess, body.ToArray());

                case OpGetDDPInformation:
                    body.Str(device.DDPSubVersion, 16);
                    return DdpReply(device, request, RetSuccess, body.ToArray());

                case OpGetDevicePortNumber:
                    // No entries: a reply without body.
                    if (device.PortEntries.Count > 0)
                    {
                        body.U8((byte)device.PortEntries.Count);
                        foreach (PortEntry entry in device.PortEntries)
                        {
                            body.U8(entry.Unit).U8(entry.Ports);
                        }
                    }
                    return DdpReply(device, request, RetSuccess, body.ToArray());

                case OpGetDevicesAlertInformation:
                    body.U8(device.AlertState);
                    return DdpReply(device, request, RetSuccess, body.ToArray());

                case OpSetBasicInformation:
                    return Command(device, request, true, SetBasicInformation);
                case OpSetDeviceInformation:
                    return Command(device, request, true, SetDeviceInformation);
                case OpSetIPV4Address:
                    return Command(device, request, true, SetIPv4Address);
                case OpSetIPV6Address:
                    return Command(device, request, true, SetIPv6Address);
                case OpChangeIDAndPassword:
                    return Command(device, request, true, ChangeIDAndPassword);
                case OpReboot:
                    // A DDP v1 device's reboot carries no authentication.
                    return Command(device, request, device.Kind != DeviceKind.DDPv1, Reboot);
                case OpResetToFactorySettings:
                    return Command(device, request, true, ResetToFactorySettings);
                case OpGetSystemDatetime:
                    return DdpReply(device, request, RetSuccess, SystemDatetime(device));
                case OpSetSystemDatetime:
                    return Command(device, request, true, SetSystemDatetime);
                case OpGetSNMPConfiguration:
                    return DdpReply(device, request, RetSuccess, SNMPConfiguration(device));
                case OpSNMPConfiguration:
                    return Command(device, request, true, (d, data) => d.SNMPState = data[0]);
                case OpGetASVConfiguration:
                    return DdpReply(device, request, RetSuccess, ASVConfiguration(device));
                case OpSetASVConfiguration:
                    return Command(device, request, true, SetASVConfiguration);
                case OpGetUserDefineMAC:
                    return DdpReply(device, request, RetSuccess, UserDefinedMACs(device));
                case OpUserDefineMAC:
                    return Command(device, request, true, UserDefineMAC);
                case OpFirmwareUpgrade:
                case OpConfigurationBackup:
                case OpConfigurationUpgrade:
                    return AnswerFileCommand(device, request);

                default:
                    return DdpReply(device, request, RetNotSupported, null);
            }
        }

        /// <summary>
        /// Header (38 bytes) and body of a reply: IPv6Reply to an IPv6 request, else IPv4Reply; the
        /// request's opcode and sequence, the device's MAC, DDP version and IP.
        /// </summary>
        private static byte[] DdpReply(Device device, ReceivedRequest request, ushort retCode, byte[] body)
        {
            bool v6 = request.Identifier == IPv6Request;
            PacketWriter packet = new PacketWriter();
            packet.U16(v6 ? IPv6Reply : IPv4Reply)
                .U16(request.OPCode)
                .U16(request.Sequence)
                .Bytes(device.MacBytes, 6)
                .U16(device.DDPVersion)
                .U16(retCode);
            if (v6 && device.IPv6 != null)
            {
                packet.Bytes(device.IPv6.GetAddressBytes(), 16);
            }
            else
            {
                packet.Ip4(device.IP).Bytes(null, 12);
            }
            packet.U16((ushort)(body == null ? 0 : body.Length))
                .U32(0)
                .Bytes(body);
            return packet.ToArray();
        }

        /// <summary>
        /// DeviceInfromationV1, 312 bytes.
        /// </summary>
        private static void WriteDeviceInformationV1(PacketWriter body, Device device)
        {
            body.Str(device.BrandName, 64)
                .Str(device.ProductName, 64)
                .Str(device.ModelName, 32)
                .Str(device.FirmwareVersion, 32)
                .U16(device.ProductType)
                .U32(device.HWSpecification)
                .Bytes(device.MacBytes, 6)
                .Str(device.SystemName, 64)
                .Ip4(device.IP)
                .U16(device.WebPort)
                .U8(0)
                .U8(device.SpecifyCustomizedDNS)
                .Ip4(device.SubnetMask)
                .Ip4(device.Gateway)
                .Ip4(device.PrimaryDNS)
                .Ip4(device.SecondaryDNS)
                .U8(device.DHCP)
                .Str(device.DateTime, 16)
                .U16(device.TimeZone)
                .U8(device.DaylightSaving);
        }

        /// <summary>
        /// ReportInformation, 295 bytes.
        /// </summary>
        private static void WriteReportInformation(PacketWriter body, Device device)
        {
            string portNumber = device.PortNumber;
            if (portNumber == null)
            {
                int total = 0;
                foreach (PortEntry entry in device.PortEntries)
                {
                    total += entry.Ports;
                }
                portNumber = total.ToString();
            }
            body.Str(device.ProductName, 64)
                .Str(device.ProductCategory, 32)
                .Str(device.FirmwareVersion, 32)
                .Bytes(device.MacBytes, 6)
                .Str(device.HardwareVersion, 32)
                .Str(device.SerialNumber, 32)
                .Str(device.SystemName, 64)
                .Ip4(device.IP)
                .Ip4(device.SubnetMask)
                .Str(portNumber, 8)
                .Bytes(device.IPv6 == null ? null : device.IPv6.GetAddressBytes(), 16)
                .U8(device.IPv6Prefix);
        }
    }
}
