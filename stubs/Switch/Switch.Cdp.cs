// Stand-in for a switch's CDP agent (UDP 64515, multicast 239.255.255.100): decodes the tool's CDP
// requests and answers for each addressed CDP device, per /tmp/spec/wire.md (little-endian).
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace StandInSwitch
{
    public partial class Switch
    {
        public const int CdpHeaderLength = 16;

        private const ushort CdpDiscoverRequest = 0x01;
        private const ushort CdpDiscoverResponse = 0x02;

        private const ushort CdpNoError = 0;
        private const ushort CdpPasswordError = 2;
        private const ushort CdpCommandError = 3;
        private const ushort CdpParameterError = 4;

        /// <summary>
        /// Opcodes of CDP replies, which a device does not answer.
        /// </summary>
        private static readonly ushort[] CdpResponses = { 0x02, 0x04, 0x06, 0x08, 0x0B, 0x0C, 0x0F };

        /// <summary>
        /// Handles one datagram on 64515: requests only.
        /// </summary>
        private void OnCdp(UdpClient client, byte[] packet, IPEndPoint from)
        {
            if (packet.Length < CdpHeaderLength)
            {
                return;
            }
            ushort opcode = PacketWriter.ReadU16LE(packet, 2);
            if (Array.IndexOf(CdpResponses, opcode) >= 0)
            {
                return;
            }
            ReceivedRequest request = new ReceivedRequest
            {
                Protocol = "CDP",
                OPCode = opcode,
                Sequence = PacketWriter.ReadU16LE(packet, 4),
                TargetMAC = Device.FormatMac(packet, 6),
                Version = PacketWriter.ReadU16LE(packet, 0),
                RetCode = PacketWriter.ReadU16LE(packet, 12),
                From = from,
                Packet = packet,
                Time = DateTime.Now
            };
            // The tool sends every CDP request twice, by broadcast from port 64513 and by multicast
            // from 64519: the copy from the other port is the twin, left unanswered.
            request.Duplicate = IsTwin("CDP " + request.Sequence + " " + opcode, from.Port);
            byte[] target = new byte[6];
            Array.Copy(packet, 6, target, 0, 6);

            List<byte[]> replies = new List<byte[]>();
            if (!request.Duplicate)
            {
                // Discovery (to FF:FF:FF:FF:FF:FF) goes to every CDP device, other requests to the
                // device with that MAC.
                List<Device> addressed = DevicesWhere(d => d.Kind == DeviceKind.CDP
                    && (opcode == CdpDiscoverRequest || d.HasMac(target)));
                foreach (Device device in addressed)
                {
                    byte[] reply = AnswerCdp(device, request);
                    if (reply != null)
                    {
                        replies.Add(reply);
                    }
                }
            }
            Finish(client, request, replies);
        }

        /// <summary>
        /// The reply of one device to one request (null: no reply). The request's records start
        /// at request.Packet[CdpHeaderLength]. Add new commands here.
        /// </summary>
        private byte[] AnswerCdp(Device device, ReceivedRequest request)
        {
            switch (request.OPCode)
            {
                case CdpDiscoverRequest:
                    return CdpReply(device, request, CdpDiscoverResponse, CdpNoError, DiscoverRecords(device));
                case CdpDiscoverSetRequest:
                    return SetCdpBasicSettings(device, request);

                case CdpFwUpdateRequest:
                    return AnswerFirmwareRequest(device, request);

                default:
                    // Replies carry the request's opcode + 1 (1/2, 3/4, 0x0A/0x0B ...).
                    return CdpReply(device, request, (ushort)(request.OPCode + 1), CdpCommandError, null);
            }
        }

        /// <summary>
        /// Header (16 bytes) and records of a reply: the request's sequence, the device's MAC.
        /// </summary>
        private static byte[] CdpReply(Device device, ReceivedRequest request, ushort opcode, ushort status, byte[] records)
        {
            PacketWriter packet = new PacketWriter { LittleEndian = true };
            packet.U16(0)
                .U16(opcode)
                .U16(request.Sequence)
                .Bytes(device.MacBytes, 6)
                .U16(status)
                .U16(0)
                .Bytes(records);
            return packet.ToArray();
        }

        /// <summary>
        /// DISCOVER__RESPONSE records.
        /// </summary>
        private static byte[] DiscoverRecords(Device device)
        {
            PacketWriter records = new PacketWriter { LittleEndian = true };
            CdpRecord(records, 1, Ascii(device.ProductName));
            CdpRecord(records, 2, Ascii(device.SystemName));
            CdpRecord(records, 3, Ascii(device.Location));
            CdpRecord(records, 4, new PacketWriter().Ip4(device.IP).ToArray());
            CdpRecord(records, 5, new PacketWriter().Ip4(device.SubnetMask).ToArray());
            CdpRecord(records, 6, new PacketWriter().Ip4(device.Gateway).ToArray());
            CdpRecord(records, 10, new PacketWriter { LittleEndian = true }.U16(device.DHCP == 1 ? (ushort)1 : (ushort)0).ToArray());
            CdpRecord(records, 11, Ascii(device.FirmwareVersion));
            CdpRecord(records, 12, new PacketWriter { LittleEndian = true }.U16(device.ProductType).ToArray());
            CdpRecord(records, 21, new PacketWriter { LittleEndian = true }.U16(device.WebPort).ToArray());
            CdpRecord(records, 22, new PacketWriter { LittleEndian = true }.U32(device.GroupTimer).ToArray());
            CdpRecord(records, 129, new PacketWriter().Bytes(device.FunctionBitmap, 16).ToArray());
            return records.ToArray();
        }

        /// <summary>
        /// One record: u16 id, u16 length counting these 4 bytes, value.
        /// </summary>
        private static void CdpRecord(PacketWriter records, ushort id, byte[] value)
        {
            records.U16(id).U16((ushort)(value.Length + 4)).Bytes(value);
        }

        private static byte[] Ascii(string value)
        {
            return Encoding.ASCII.GetBytes(value ?? "");
        }
    }
}
