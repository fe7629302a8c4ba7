using System;
using System.Collections.Generic;
using System.Linq;
using RennoNor.DNA.Common;

namespace RennoNor.DNA.DNALib
{
    /// <summary>
    /// The setting jobs. Each command goes to one device; its reply raises
    /// ShowSettingResultEvent (Command: the command's OPCode) or, for a query, the query's event.
    /// A setting's body starts with the 128-byte authentication block (DDPAuthentication); DDP
    /// numbers are big-endian.
    /// </summary>
    public partial class LibManager
    {
        /// <summary>
        /// To every row: DDP v1 SetBasicInformation, DDP v2 SetDeviceInformation,
        /// SetIPV4Address (and SetIPV6Address), CDP CDPSetBasicSettingData; one step per command.
        /// With DDP rows among them the wizard showed the DDP pages, which fill no CDPConfig: the
        /// CDP rows then end at once as a command error, with nothing sent.
        /// </summary>
        public void SendBasicConfig(BasicConfigParam param)
        {
            byte[] auth = new DDPAuthentication(param.UserName, param.Password).ToBytes();
            bool ddpPages = param.ExecuteList.Any(o => o.IsDDPSupported);
            foreach (ASVExecution_StatusInfo row in param.ExecuteList)
            {
                if (!row.IsDDPSupported)
                {
                    row.StartSteps(OPCodeType.SetBasicInformation);
                    if (ddpPages)
                    {
                        row.SetStepResult(new Execution_Status { Command = OPCodeType.SetBasicInformation, RectCode = -4, Extension = (ushort)CDPStatusType.CommandError });
                        continue;
                    }
                    CDPSetBasicSettingData data = new CDPSetBasicSettingData(param.CDPConfig);
                    byte[] packet = data.ToBytes(row.DeviceMAC, row.DeviceIP);
                    CDPServer.Single.SendData(packet, data.Sequence);
                }
                else if (row.DDPVersion == 1)
                {
                    row.StartSteps(OPCodeType.SetBasicInformation);
                    SendCommand(row, OPCodeType.SetBasicInformation, auth, SystemName(param), IPv4Settings(param));
                }
                else
                {
                    // The IPv6 tab sets something: an address, DHCPv6, IPv6 off or its DNS servers.
                    bool ipv6 = !string.IsNullOrEmpty(param.IPv6Address) || param.DHCPv6 || !param.IPv6Enable || param.SpecifyCustomizedDNSv6;
                    row.StartSteps(ipv6
                        ? new[] { OPCodeType.SetDeviceInformation, OPCodeType.SetIPV4Address, OPCodeType.SetIPV6Address }
                        : new[] { OPCodeType.SetDeviceInformation, OPCodeType.SetIPV4Address });
                    SendCommand(row, OPCodeType.SetDeviceInformation, auth, SystemName(param));
                    SendCommand(row, OPCodeType.SetIPV4Address, auth, IPv4Settings(param));
                    if (ipv6)
                        SendCommand(row, OPCodeType.SetIPV6Address, auth, IPv6Settings(param));
                }
            }
        }

        /// <summary>
        /// ChangeIDAndPassword to every row; body: the current authentication, then the new
        /// (user 64 + password 64).
        /// </summary>
        public void ChangeAuthentication(ChangeAuthentication param)
        {
            byte[] current = new DDPAuthentication(param.OldUserName, param.OldPassword).ToBytes();
            byte[] next = new DDPAuthentication(param.NewUserName, param.NewPassword).ToBytes();
            foreach (Execution_Status_Result row in param.ExecuteList)
            {
                Execute(row, OPCodeType.ChangeIDAndPassword, current, next);
            }
        }

        /// <summary>
        /// Reboot, or ResetToFactorySettings, to every row, in the form RebootPacket picks.
        /// </summary>
        public void SendReboot(RebootParam param)
        {
            foreach (Execution_Status_Result row in param.ExecuteList)
            {
                ushort sequence;
                byte[] packet = RebootPacket(param, row, out sequence);
                row.Command = param.ResetToFactory ? OPCodeType.ResetToFactorySettings : OPCodeType.Reboot;
                row.IsExecuting = true;
                DDPServer.Single.SendData(packet, sequence, row.DeviceIP);
            }
        }

        /// <summary>
        /// The reboot or reset packet for a device: from DDP sub-version x.24 on, the
        /// authentication and DelayTime; before it, the authentication alone; a DDP v1 device's
        /// reboot carries no body (ResetToFactory picks its own two forms the same way).
        /// </summary>
        internal static byte[] RebootPacket(RebootParam param, Execution_Status_Result row, out ushort sequence)
        {
            DDPAuthentication auth = new DDPAuthentication(param.UserName, param.Password);
            if (param.ResetToFactory)
            {
                ResetToFactory reset = new ResetToFactory(param);
                byte[] resetPacket = reset.ToBytes(row.DeviceMAC, row.DeviceIP, row.DDPVersion, row.DDPSubVersion, auth);
                sequence = reset.Sequence;
                return resetPacket;
            }
            RebootData reboot = new RebootData(param);
            byte[] packet;
            if (row.DDPVersion == 1)
                packet = reboot.ToBytes(row.DeviceMAC, row.DeviceIP, row.DDPVersion);
            else if (!string.IsNullOrEmpty(row.DDPSubVersion) && new Version(row.DDPSubVersion).Minor >= 24)
                packet = reboot.ToNewBytes(row.DeviceMAC, row.DeviceIP, row.DDPVersion, auth);
            else
                packet = reboot.ToBytes(row.DeviceMAC, row.DeviceIP, row.DDPVersion, auth);
            sequence = reboot.Sequence;
            return packet;
        }

        /// <summary>
        /// GetSystemDatetime, no body; the reply raises ShowSystemTimeResultEvent.
        /// </summary>
        public void GetSystemTime(DDPDeviceInfo device)
        {
            SendCommand(device.DeviceMAC, device.DeviceIP, device.DDPVersion, OPCodeType.GetSystemDatetime);
        }

        /// <summary>
        /// SetSystemDatetime to every row; body: authentication, then SystemTimeInfo.ToBytes.
        /// </summary>
        public void SetSystemTime(SetSystemTimeInfo param)
        {
            byte[] auth = new DDPAuthentication(param.UserName, param.Password).ToBytes();
            byte[] time = param.SystemTime_Info.ToBytes();
            foreach (Execution_Status_Result row in param.ExecuteList)
            {
                Execute(row, OPCodeType.SetSystemDatetime, auth, time);
            }
        }

        /// <summary>
        /// GetSNMPConfiguration, no body; the reply raises ShowSNMPConfigurationEvent.
        /// </summary>
        public void GetSNMPConfig(DDPDeviceInfo device)
        {
            SendCommand(device.DeviceMAC, device.DeviceIP, device.DDPVersion, OPCodeType.GetSNMPConfiguration);
        }

        /// <summary>
        /// SNMPConfiguration to every row; body: authentication, then the state (u8).
        /// </summary>
        public void SendSNMPConfig(SNMPInfo param)
        {
            byte[] auth = new DDPAuthentication(param.UserName, param.Password).ToBytes();
            foreach (Execution_Status_Result row in param.ExecuteList)
            {
                Execute(row, OPCodeType.SNMPConfiguration, auth, new[] { param.SNMPState });
            }
        }

        /// <summary>
        /// GetASVConfiguration, no body; the reply raises ShowASVConfigurationEvent.
        /// </summary>
        public void GetASVConfig(Execution_Status_Result device)
        {
            SendCommand(device.DeviceMAC, device.DeviceIP, device.DDPVersion, OPCodeType.GetASVConfiguration);
        }

        /// <summary>
        /// GetUserDefineMAC, no body; the reply raises ShowUserDefinMACAddressEvent.
        /// </summary>
        public void GetUserDefineMAC(Execution_Status_Result device)
        {
            SendCommand(device.DeviceMAC, device.DeviceIP, device.DDPVersion, OPCodeType.GetUserDefineMAC);
        }

        /// <summary>
        /// Deletes one user-defined MAC from a device (UserDefineMAC, DelDefine).
        /// </summary>
        public void DelUserDefineMACList(MacAddress mac, MyIPAddress ip, ushort ddpVersion, string subVersion, DDPAuthentication auth, UserDefineMAC item)
        {
            SendCommand(mac, ip, ddpVersion, OPCodeType.UserDefineMAC, auth.ToBytes(), UserDefineMACs(SubServiceTypeMode.DelDefine, new[] { item }));
        }

        /// <summary>
        /// To every row: SetASVConfiguration, then, when UserDefineMACList has entries with an
        /// address, UserDefineMAC (AddDefine) with them; one step each. currentDic, the settings
        /// read from the device, is not needed: the port list is always sent as text.
        /// </summary>
        public void SendASVConfig(AutoSurveillanceVLAN param, Dictionary<string, CurrentASVConfiguration> currentDic)
        {
            byte[] auth = new DDPAuthentication(param.UserName, param.Password).ToBytes();
            List<UserDefineMAC> added = param.UserDefineMACList.Where(o => o.IsChecked && o.SubServiceType == SubServiceTypeMode.AddDefine).ToList();
            foreach (ASVExecution_StatusInfo row in param.ExecuteList)
            {
                row.StartSteps(added.Count > 0
                    ? new[] { OPCodeType.SetASVConfiguration, OPCodeType.UserDefineMAC }
                    : new[] { OPCodeType.SetASVConfiguration });
                SendCommand(row, OPCodeType.SetASVConfiguration, auth, ASVSettings(param));
                if (added.Count > 0)
                    SendCommand(row, OPCodeType.UserDefineMAC, auth, UserDefineMACs(SubServiceTypeMode.AddDefine, added));
            }
        }

        /// <summary>
        /// A row's command: the row executes until its result comes.
        /// </summary>
        private static void Execute(Execution_Status_Result row, OPCodeType opcode, params byte[][] body)
        {
            row.Command = opcode;
            row.IsExecuting = true;
            SendCommand(row, opcode, body);
        }

        private static void SendCommand(Execution_Status_Result row, OPCodeType opcode, params byte[][] body)
        {
            SendCommand(row.DeviceMAC, row.DeviceIP, row.DDPVersion, opcode, body);
        }

        /// <summary>
        /// The header, then the body's parts in order; DDPServer resends it until the reply.
        /// </summary>
        private static void SendCommand(MacAddress mac, MyIPAddress ip, ushort ddpVersion, OPCodeType opcode, params byte[][] body)
        {
            int length = body.Sum(o => o.Length);
            DDPHeader header = OperateHeader.CreateCommonHeader(mac, ip, ddpVersion, opcode, length);
            byte[] packet = new byte[header.Lenght + length];
            int offset = 0;
            Utility.AppendByte(header.ToBytes(), ref packet, ref offset);
            foreach (byte[] part in body)
            {
                Utility.AppendByte(part, ref packet, ref offset);
            }
            DDPServer.Single.SendData(packet, header.Sequence, ip);
        }

        /// <summary>
        /// SetDeviceInformation's body after the authentication, and SetBasicInformation's first
        /// field: the system name (64).
        /// </summary>
        private static byte[] SystemName(BasicConfigParam param)
        {
            byte[] buffer = new byte[64];
            int offset = 0;
            Utility.AppendByte(param.SystemName, 64, ref buffer, ref offset);
            return buffer;
        }

        /// <summary>
        /// SetIPV4Address's body after the authentication, and the rest of SetBasicInformation's:
        /// DHCP (u8: 0 static, 1 DHCP, 2 BootP), then the address, mask, gateway and primary and
        /// secondary DNS (4 each; empty text is 0.0.0.0), SpecifyCustomizedDNS (u8) and IPv4Enable
        /// (u8).
        /// </summary>
        private static byte[] IPv4Settings(BasicConfigParam param)
        {
            byte[] buffer = new byte[23];
            int offset = 0;
            Utility.AppendByte(new[] { (byte)param.DHCP }, ref buffer, ref offset);
            foreach (string ip in new[] { param.DeviceIPv4, param.SubnetMask, param.DefaultGateway, param.PrimaryDNS, param.SecondaryDNS })
            {
                Utility.AppendByte(MyIPAddress.Parse(ip).GetAddressBytes(), ref buffer, ref offset);
            }
            Utility.AppendByte(new[] { (byte)(param.SpecifyCustomizedDNS ? 1 : 0), (byte)(param.IPv4Enable ? 1 : 0) }, ref buffer, ref offset);
            return buffer;
        }

        /// <summary>
        /// SetIPV6Address's body after the authentication: the address (16), the prefix length
        /// (u8), the gateway (16), DHCPv6 (u8), IPv6Enable (u8), SpecifyCustomizedDNSv6 (u8), then
        /// the primary and secondary DNS (16 each); empty text is ::.
        /// </summary>
        private static byte[] IPv6Settings(BasicConfigParam param)
        {
            byte[] buffer = new byte[68];
            int offset = 0;
            byte prefix;
            byte.TryParse(param.IPv6Prefix, out prefix);
            Utility.AppendByte(IPv6Bytes(param.IPv6Address), ref buffer, ref offset);
            Utility.AppendByte(new[] { prefix }, ref buffer, ref offset);
            Utility.AppendByte(IPv6Bytes(param.IPv6Gateway), ref buffer, ref offset);
            Utility.AppendByte(new[] { (byte)(param.DHCPv6 ? 1 : 0), (byte)(param.IPv6Enable ? 1 : 0), (byte)(param.SpecifyCustomizedDNSv6 ? 1 : 0) }, ref buffer, ref offset);
            Utility.AppendByte(IPv6Bytes(param.PrimaryDNSv6), ref buffer, ref offset);
            Utility.AppendByte(IPv6Bytes(param.SecondaryDNSv6), ref buffer, ref offset);
            return buffer;
        }

        private static byte[] IPv6Bytes(string ip)
        {
            return MyIPAddress.Parse(string.IsNullOrEmpty(ip) ? "::" : ip).GetAddressBytes();
        }

        /// <summary>
        /// SetASVConfiguration's body after the authentication, laid out as GetASV reads the
        /// reply: VLAN ID (u16), priority (u8), state (u8, 1 enabled), the port list's type (u8,
        /// StringPort) and the port list (64).
        /// </summary>
        private static byte[] ASVSettings(AutoSurveillanceVLAN param)
        {
            byte[] buffer = new byte[69];
            int offset = 0;
            Utility.AppendByte(ushort.Parse(param.SurveillanceVLANID), ref buffer, ref offset);
            Utility.AppendByte(new[] { (byte)param.SurveillanceVLANPriority, (byte)(param.SurveillanceVLANState == true ? 1 : 0), (byte)PortListTypeMode.StringPort }, ref buffer, ref offset);
            Utility.AppendByte(param.TagPortlist, 64, ref buffer, ref offset);
            return buffer;
        }

        /// <summary>
        /// UserDefineMAC's body after the authentication: the sub-service (u8: add or delete), a
        /// count (u8), then per entry as GetUserDefineMAC reads them: type (u8, MAC or OUI),
        /// category (u8), address (6; an OUI fills the first 3) and description (20).
        /// </summary>
        private static byte[] UserDefineMACs(SubServiceTypeMode service, IList<UserDefineMAC> items)
        {
            byte[] buffer = new byte[2 + items.Count * 28];
            int offset = 0;
            Utility.AppendByte(new[] { (byte)service, (byte)items.Count }, ref buffer, ref offset);
            foreach (UserDefineMAC item in items)
            {
                bool oui = item.UserDefineMACAddressType != UserDefineMACAddressTypeMode.MAC;
                Utility.AppendByte(new[] { (byte)item.UserDefineMACAddressType, (byte)item.UserDefineAddressCategory }, ref buffer, ref offset);
                Utility.AppendByte(MacAddress.Parse(item.UserDefineMACAddress + (oui ? ":00:00:00" : "")).GetByte(), ref buffer, ref offset);
                Utility.AppendByte(item.DescUserDefine, 20, ref buffer, ref offset);
            }
            return buffer;
        }
    }
}
