// Stand-in for a switch's file jobs: firmware upgrade, configuration backup and restore over TFTP
// (DDP), and the firmware put of a CDP device.
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace StandInSwitch
{
    public partial class Switch
    {
        private const ushort OpFirmwareUpgrade = 0x100;
        private const ushort OpConfigurationBackup = 0x101;
        private const ushort OpConfigurationUpgrade = 0x102;

        private const ushort CdpFwUpdateRequest = 0x0A;
        private const ushort CdpFwUpdateAccept = 0x0B;

        /// <summary>
        /// A DDP file command. Body: user 64, password 64, server type u8, server IP type u8,
        /// server IP 16 (IPv4 read), file name 128. The device fetches (firmware, restore) or
        /// writes (backup) the file over TFTP from its own IP, on a thread of its own, and answers
        /// once when that has ended: ReplyStatus u8 and fail text 128. The copy of the request from
        /// the tool's other address is left unanswered.
        /// </summary>
        private byte[] AnswerFileCommand(Device device, ReceivedRequest request)
        {
            if (IsTwin("DDP file " + request.Sequence + " " + request.OPCode, request.From.Address.GetHashCode()))
            {
                return null;
            }
            new Thread(() => RunFileCommand(device, request)) { IsBackground = true }.Start();
            return null;
        }

        private void RunFileCommand(Device device, ReceivedRequest request)
        {
            byte[] packet = request.Packet;
            int body = DdpHeaderLength;
            ushort retCode = RetFailInAuthorization;
            string error = null;
            if (Text(packet, body, 64) == device.User && Text(packet, body + 64, 64) == device.Password)
            {
                IPAddress server = new IPAddress(new[] { packet[body + 130], packet[body + 131], packet[body + 132], packet[body + 133] });
                string name = Text(packet, body + 146, 128);
                byte[] data;
                if (request.OPCode == OpConfigurationBackup)
                {
                    error = Tftp.Put(device.IP, server, name, device.Configuration);
                }
                else
                {
                    error = Tftp.Get(device.IP, server, name, out data);
                    if (request.OPCode == OpFirmwareUpgrade)
                    {
                        device.Firmware = data ?? device.Firmware;
                    }
                    else
                    {
                        device.Configuration = data ?? device.Configuration;
                    }
                }
                retCode = error == null ? RetSuccess : RetFailed;
            }
            Write("file command 0x" + request.OPCode.ToString("X") + " for " + device.MAC + ": " + (error ?? "ret " + retCode));
            byte[] reply = DdpReply(device, request, retCode, new PacketWriter().U8(retCode == RetSuccess ? (byte)0 : (byte)1).Str(error, 128).ToArray());
            SendFromDevice(device, reply, request.From);
        }

        /// <summary>
        /// FW_UPDATE_REQUEST: the password (the first record) is checked; the device opens its TFTP
        /// receiver on its own IP, port 69, accepts from that IP (the tool puts to the sender of
        /// the accept) and keeps the image it receives.
        /// </summary>
        private byte[] AnswerFirmwareRequest(Device device, ReceivedRequest request)
        {
            int length = PacketWriter.ReadU16LE(request.Packet, CdpHeaderLength + 2) - 4;
            if (Encoding.ASCII.GetString(request.Packet, CdpHeaderLength + 4, length) != device.Password)
            {
                SendFromDevice(device, CdpReply(device, request, CdpFwUpdateAccept, CdpPasswordError, null), request.From);
                return null;
            }
            Socket receiver = Tftp.Bind(device.IP, 69);
            new Thread(() =>
            {
                using (receiver)
                {
                    device.Firmware = Tftp.Receive(receiver) ?? device.Firmware;
                }
            }) { IsBackground = true }.Start();
            SendFromDevice(device, CdpReply(device, request, CdpFwUpdateAccept, CdpNoError, null), request.From);
            return null;
        }

        /// <summary>
        /// From the device's IPv4 address; an IPv6 request (a DDP device the tool reached over
        /// IPv6) is answered from any.
        /// </summary>
        private static void SendFromDevice(Device device, byte[] reply, IPEndPoint to)
        {
            using (UdpClient client = to.AddressFamily == AddressFamily.InterNetwork ? new UdpClient(new IPEndPoint(device.IP, 0)) : new UdpClient(to.AddressFamily))
            {
                client.Send(reply, reply.Length, to);
            }
        }
    }
}
