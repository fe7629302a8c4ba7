using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using RennoNor.DNA.Common;

namespace RennoNor.DNA.DNALib
{
    /// <summary>
    /// The file jobs over TFTP (firmware upgrade, configuration backup, restore). The
    /// tool's TFTP server (Transfer) is started and its root set by the caller.
    /// </summary>
    public partial class LibManager
    {
        /// <summary>
        /// DDP devices are told to fetch their image (the file name of their row's FileNameOrURL)
        /// from the TFTP server; CDP devices are asked with FW_UPDATE_REQUEST and, when they
        /// accept, PutCDPFirmware puts the image to them.
        /// </summary>
        public void SendFirmwareUpgrade(CommonConfigParam param)
        {
            foreach (ReplyStatusInfo row in param.ExecuteList)
            {
                row.IsExecuting = ExecutionStatusMode.Executing;
                if (row.IsDDPSupported)
                {
                    SendFileCommand(param, row, OPCodeType.FirmwareUpgrade, Path.GetFileName(row.FileNameOrURL));
                    continue;
                }
                lock (cdpUpgrades)
                {
                    cdpUpgrades[row.DeviceMAC.ToString()] = row;
                }
                CDPFirewareUpgradeData data = new CDPFirewareUpgradeData();
                byte[] packet = data.ToBytes(row.DeviceMAC, row.DeviceIP, param.Password);
                CDPServer.Single.SendData(packet, data.Sequence);
            }
        }

        /// <summary>
        /// ConfigBackup: the next row still waiting writes its configuration to the TFTP server
        /// under the name NameRule gives (ConfigBackupDialog asks again after each result).
        /// ConfigRenew: every waiting row fetches its own file, FileNameOrURL. CDP devices have
        /// neither and are answered at once with a command error.
        /// </summary>
        public void SendCommonConfig(CommonConfigParam param)
        {
            bool backup = param.ConfigType == ConfigTypeMode.ConfigBackup;
            OPCodeType command = backup ? OPCodeType.ConfigurationBackup : OPCodeType.ConfigurationUpgrade;
            IEnumerable<ReplyStatusInfo> rows = param.ExecuteList.Where(o => o.IsExecuting == ExecutionStatusMode.NotExecuting).ToList();
            foreach (ReplyStatusInfo row in backup ? rows.Take(1) : rows)
            {
                row.IsExecuting = ExecutionStatusMode.Executing;
                if (!row.IsDDPSupported)
                {
                    ReplyStatusInfo result = new ReplyStatusInfo(row.DeviceMAC, row.DeviceIP, row.ModelName, row.SerialNumber, false, 0, "");
                    result.Command = command;
                    result.RectCode = (int)CDPStatusType.CommandError;
                    result.ReplyStatus = ReplyStatusMode.Fail;
                    result.IsExecuting = ExecutionStatusMode.IsCompleted;
                    RaiseCommonConfigResult(result);
                    continue;
                }
                if (backup)
                    row.FileNameOrURL = BackupFileName(row, param.NameRule);
                SendFileCommand(param, row, command, row.FileNameOrURL);
            }
        }

        /// <summary>
        /// After the last backup: clears the ARP cache, hidden, as the installer runs netsh.
        /// </summary>
        public void ClearARPTable()
        {
            ProcessStartInfo info = new ProcessStartInfo("cmd.exe", "/c arp -d *");
            info.UseShellExecute = false;
            info.CreateNoWindow = true;
            using (Process process = Process.Start(info))
            {
                process.WaitForExit();
            }
        }

        /// <summary>
        /// A file command to one DDP device. Body, 274 bytes: DDPAuthentication (128), server type
        /// (u8, ServerTypeMode.TFTP), server IP type (u8, ServerIPTypeMode), the TFTP server's
        /// address (16; IPv4 in the first 4), the file name (128). The device answers once its
        /// transfer has ended (ReceiveMethod.GetReplyStatus).
        /// </summary>
        private void SendFileCommand(CommonConfigParam param, ReplyStatusInfo row, OPCodeType command, string fileName)
        {
            byte[] body = new byte[274];
            int offset = 0;
            bool ipv6 = param.ServerIP.AddressFamily == AddressFamily.InterNetworkV6;
            byte[] server = new byte[16];
            param.ServerIP.GetAddressBytes().CopyTo(server, 0);
            Utility.AppendByte(new DDPAuthentication(param.UserName, param.Password).ToBytes(), ref body, ref offset);
            Utility.AppendByte(new byte[] { (byte)ServerTypeMode.TFTP, (byte)(ipv6 ? ServerIPTypeMode.IPV6 : ServerIPTypeMode.IPV4) }, ref body, ref offset);
            Utility.AppendByte(server, ref body, ref offset);
            Utility.AppendByte(fileName, 128, ref body, ref offset);

            DDPHeader header = OperateHeader.CreateCommonHeader(row.DeviceMAC, row.DeviceIP, row.DDPVersion, command, body.Length);
            DDPServer.Single.SendData(header.ToBytes().Concat(body).ToArray(), header.Sequence, row.DeviceIP);
        }

        private static string BackupFileName(ReplyStatusInfo row, BackupNameRuleMode rule)
        {
            switch (rule)
            {
                case BackupNameRuleMode.BackupName_IP:
                    return row.DeviceIP + ".cfg";
                case BackupNameRuleMode.BackupName_ModelSerial:
                    return row.ModelName + "_" + row.SerialNumber + ".cfg";
                default:
                    return row.DeviceMAC.ToLineString() + ".cfg";
            }
        }
    }
}
