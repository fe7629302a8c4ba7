using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using RennoNor.DNA.Common;

namespace RennoNor.DNA.DNALib
{
    /// <summary>
    /// Parses the replies that DDPServer and CDPServer hand on, and updates DDPDeviceCaches or
    /// raises LibManager's events.
    /// </summary>
    public class ReceiveMethod
    {
        #region Discovery
        /// <summary>
        /// A discovery reply: a DDP v1 device sends DeviceInfromationV1, a v2 device
        /// ReportInformation. Each reply also asks the device for what discovery does not carry:
        /// its functions, DDP sub-version, ports and alert state.
        /// </summary>
        public void GetDeviceInfo(DDPHeader header, byte[] packet)
        {
            int offset = header.Lenght;
            bool isNew;
            DDPDeviceInfo device;
            if (packet.Length == offset + DeviceInfromationV1.Lenght)
            {
                DeviceInfromationV1 info = DeviceInfromationV1.Parse(packet, offset);
                device = DDPDeviceCaches.Single.GetOrAddDevice(info.MACAddress, out isNew);
                device.ModelName = info.ModelName;
                device.ProductName = info.ProductName;
                device.ProductType = (ProductTypeMode)info.ProductType;
                device.ProductCategory = device.ProductType.ToString();
                device.FWVersion = info.Version;
                device.DeviceIPV4 = info.DeviceIPaddress;
                device.DeviceIP = info.DeviceIPaddress;
                device.WebPortNumber = info.WebPortNumber;
                device.DHCP = info.DHCP;
                device.DateTime = info.Datetime;
            }
            else
            {
                ReportInformation info = ReportInformation.Parse(packet, offset);
                if (info == null)
                    return;
                device = DDPDeviceCaches.Single.GetOrAddDevice(info.MACAddress, out isNew);
                device.ModelName = info.ProductName;
                device.ProductName = info.SystemName;
                device.ProductCategory = info.ProductCategory;
                ProductTypeMode productType;
                device.ProductType = Enum.TryParse(info.ProductCategory, true, out productType) ? productType : ProductTypeMode.None;
                device.FWVersion = info.Version;
                device.HardwareVersion = info.Hardwareversion;
                device.SerialNumber = info.Serialnumber;
                device.DeviceIPV4 = info.DeviceIPaddress;
                device.DeviceIPv6Address = info.DeviceIPv6address;
                // Devices that answer discovery over IPv6 as well are still talked to over IPv4;
                // only one without an IPv4 address over IPv6.
                device.DeviceIP = info.DeviceIPaddress.Equals(IPAddress.Any) ? info.DeviceIPv6address : info.DeviceIPaddress;
                // This reply carries no web port: the device is reached on HTTP's port.
                device.WebPortNumber = 80;
            }
            device.IsDDPSupported = true;
            device.DDPVersion = header.DDPVersion;

            MyIPAddress ip = device.DeviceIP;
            foreach (OPCodeType opcode in new[] { OPCodeType.QuerySupportedFunction, OPCodeType.GetDDPInformation, OPCodeType.GetDevicePortNumber, OPCodeType.GetDevicesAlertInformation })
            {
                DDPHeader query = OperateHeader.CreateCommonHeader(device.DeviceMAC, ip, device.DDPVersion, opcode, 0);
                DDPServer.Single.SendData(query.ToBytes(), query.Sequence, ip);
            }
        }

        /// <summary>
        /// The functions a device supports: a count, then that many OPCodes.
        /// </summary>
        public void GetSupportedFunction(DDPHeader header, byte[] packet)
        {
            DDPDeviceInfo device = GetReplyingDevice(header);
            if (device == null || header.RetCode != RetCodeType.ReplySuccessful)
                return;
            int offset = header.Lenght;
            int count = Utility.GetUshort(packet, ref offset);
            List<OPCodeType> functions = new List<OPCodeType>();
            for (int i = 0; i < count; i++)
            {
                functions.Add((OPCodeType)Utility.GetUshort(packet, ref offset));
            }
            device.OptionFunction = new OptionFunction(functions);
        }

        public void GetDDPInformation(DDPHeader header, byte[] packet)
        {
            DDPDeviceInfo device = GetReplyingDevice(header);
            if (device == null || header.RetCode != RetCodeType.ReplySuccessful)
                return;
            device.DDPSubVersion = DDPInformationData.Parse(packet, header.Lenght).ddpversion;
        }

        /// <summary>
        /// The device's ports: the sum over its units.
        /// </summary>
        public void GetPortNumber(DDPHeader header, byte[] packet)
        {
            DDPDeviceInfo device = GetReplyingDevice(header);
            if (device == null || header.RetCode != RetCodeType.ReplySuccessful)
                return;
            GetPortNumberData data = GetPortNumberData.Parse(packet, header.Lenght);
            device.PortNumber = data.PortEntry.Sum(o => o.PortNumber).ToString();
        }

        /// <summary>
        /// A device that answers its alert query is online.
        /// </summary>
        public void GetAlertInformation(DDPHeader header, byte[] packet)
        {
            DDPDeviceInfo device = GetReplyingDevice(header);
            if (device == null)
                return;
            device.IsOnline = true;
        }

        /// <summary>
        /// A CDP discovery (or set) reply: the device's records. CDP devices have no model or
        /// serial fields; the product name stands for the model.
        /// </summary>
        public void GetCDPDeviceInfo(CDPHeader header, IPAddress address, byte[] packet)
        {
            CDPDataInformation info = CDPDataInformation.Parse(packet, CDPHeader.HeaderLength);
            bool isNew;
            DDPDeviceInfo device = DDPDeviceCaches.Single.GetOrAddDevice(header.DeviceMAC, out isNew);
            device.IsDDPSupported = false;
            device.ModelName = info.ProductName;
            device.ProductName = info.SystemName;
            device.ProductType = (ProductTypeMode)info.ProductType;
            device.ProductCategory = device.ProductType.ToString();
            device.FWVersion = info.FirmwareVersion;
            device.DeviceIP = info.IPAddress ?? new MyIPAddress(address.GetAddressBytes());
            device.DeviceIPV4 = device.DeviceIP;
            device.WebPortNumber = info.HTTPPort;
            device.DHCP = info.IPMode;
            device.IsOnline = true;
        }
        #endregion

        #region Command replies
        /// <summary>
        /// The reply to a setting command: ErrorSetting (u16), OperationStatus (u8) and WaitTime
        /// (u16, seconds), then, for the v2 basic settings, the device's fail text (128 bytes).
        /// A reply that is not successful may have no body.
        /// </summary>
        public void GetExecutionStatus(DDPHeader header, byte[] packet)
        {
            Execution_Status_Result result = CreateResult(header);
            if (result == null)
                return;
            int offset = header.Lenght;
            if (packet.Length - offset >= 5)
            {
                result.ErrorSetting = (ErrorSettingMode)Utility.GetUshort(packet, ref offset);
                result.OperationStatus = (OperationStatusMode)Utility.GetByte(packet, ref offset);
                result.WaitTime = Utility.GetUshort(packet, ref offset);
            }
            if (packet.Length - offset >= 128)
            {
                result.FailReason = Utility.GetString(packet, ref offset, 128);
            }
            LibManager.mSingle.RaiseSettingResult(result);
        }

        /// <summary>
        /// SetDeviceInformation, SetIPV4Address and SetIPV6Address: the same body, whose fail text
        /// the result page shows as the device wrote it.
        /// </summary>
        public void GetBasicReplyStatus(DDPHeader header, byte[] packet)
        {
            GetExecutionStatus(header, packet);
        }

        /// <summary>
        /// The reply to a file command (firmware upgrade, configuration backup or restore):
        /// ReplyStatus (u8), then the device's fail text (128 bytes). The device answers once,
        /// when its transfer has ended; the tool's TFTP server reports the progress.
        /// </summary>
        public void GetReplyStatus(DDPHeader header, byte[] packet)
        {
            DDPDeviceInfo device = GetReplyingDevice(header);
            if (device == null)
                return;
            ReplyStatusInfo result = new ReplyStatusInfo(device.DeviceMAC, device.DeviceIP, device.ModelName, device.SerialNumber, true, device.DDPVersion, device.DDPSubVersion);
            result.Command = header.OPCode;
            result.RectCode = (int)header.RetCode;
            int offset = header.Lenght;
            if (packet.Length - offset >= 1)
            {
                result.ReplyStatus = (ReplyStatusMode)Utility.GetByte(packet, ref offset);
            }
            else if (header.RetCode != RetCodeType.ReplySuccessful)
            {
                result.ReplyStatus = ReplyStatusMode.Fail;
            }
            if (packet.Length - offset >= 128)
            {
                result.FailReason = Utility.GetString(packet, ref offset, 128);
            }
            result.IsExecuting = ExecutionStatusMode.IsCompleted;
            LibManager.mSingle.RaiseCommonConfigResult(result);
        }

        public void GetSNMPConfiguration(DDPHeader header, byte[] packet)
        {
            if (header.RetCode != RetCodeType.ReplySuccessful)
                return;
            GetSNMPConfigurationData data = GetSNMPConfigurationData.Parse(packet, header.Lenght);
            LibManager.mSingle.RaiseSNMPConfiguration(header.DeviceMAC.ToString(), new SNMPViewInfo() { SNMPState = data.GlobalState });
        }

        /// <summary>
        /// The device's clock and time settings, laid out as SystemTimeInfo.ToBytes writes them.
        /// </summary>
        public void GetSystemDateTime(DDPHeader header, byte[] packet)
        {
            if (header.RetCode != RetCodeType.ReplySuccessful)
                return;
            SystemTimeResult result = new SystemTimeResult();
            result.DeviceMAC = header.DeviceMAC;
            result.SystemTime_Info = SystemTimeInfo.Parse(packet, header.Lenght);
            LibManager.mSingle.RaiseSystemTimeResult(result);
        }

        /// <summary>
        /// The ASV settings: VLAN ID (u16), priority (u8), state (u8, 1 enabled), the port list's
        /// type (u8) and the port list (64 bytes).
        /// </summary>
        public void GetASV(DDPHeader header, byte[] packet)
        {
            if (header.RetCode != RetCodeType.ReplySuccessful)
                return;
            int offset = header.Lenght;
            CurrentASVConfiguration asv = new CurrentASVConfiguration();
            asv.DeviceMAC = header.DeviceMAC.ToString();
            asv.SurveillanceVLANID = Utility.GetUshort(packet, ref offset).ToString();
            asv.SurveillanceVLANPriority = (PriorityMode)Utility.GetByte(packet, ref offset);
            asv.SurveillanceVLANState = Utility.GetByte(packet, ref offset) == 1;
            asv.TagPortlistType = (PortListTypeMode)Utility.GetByte(packet, ref offset);
            asv.TagPortlist = Utility.GetString(packet, ref offset, 64);
            LibManager.mSingle.RaiseASVConfiguration(asv.DeviceMAC, asv);
        }

        /// <summary>
        /// The user-defined MACs: a count (u8), then per entry its type (u8, MAC or OUI), category
        /// (u8), address (6 bytes; an OUI fills the first 3) and description (20 bytes).
        /// </summary>
        public void GetUserDefineMAC(DDPHeader header, byte[] packet)
        {
            if (header.RetCode != RetCodeType.ReplySuccessful)
                return;
            int offset = header.Lenght;
            int count = Utility.GetByte(packet, ref offset);
            ObservableCollection<UserDefineMAC> list = new ObservableCollection<UserDefineMAC>();
            for (int i = 0; i < count; i++)
            {
                UserDefineMAC item = new UserDefineMAC();
                item.UserDefineMACAddressType = (UserDefineMACAddressTypeMode)Utility.GetByte(packet, ref offset);
                item.UserDefineAddressCategory = (UserDefineAddressCategoryMode)Utility.GetByte(packet, ref offset);
                MacAddress mac = new MacAddress(Utility.GetBytes(packet, ref offset, 6));
                item.UserDefineMACAddress = item.UserDefineMACAddressType == UserDefineMACAddressTypeMode.MAC ? mac.ToString() : mac.ToString().Substring(0, 8);
                item.DescUserDefine = Utility.GetString(packet, ref offset, 20);
                list.Add(item);
            }
            LibManager.mSingle.RaiseUserDefinMACAddress(header.DeviceMAC.ToString(), SequencingService.SetCollectionSequence(list));
        }

        /// <summary>
        /// A CDP device's answer to its basic settings: a status (CDPStatusType) other than
        /// NoError gives RectCode -4 with the status in Extension.
        /// </summary>
        public void GetCDPSetBasicSetting(CDPHeader header, IPAddress address, byte[] packet)
        {
            DDPDeviceInfo device = DDPDeviceCaches.Single.GetOneDevice(header.DeviceMAC.ToString());
            if (device == null)
                return;
            Execution_Status_Result result = new Execution_Status_Result(device.DeviceMAC, device.DeviceIP, device.ModelName, device.SerialNumber, false, 0, "");
            result.Command = OPCodeType.SetBasicInformation;
            if (header.Status != CDPStatusType.NoError)
            {
                result.RectCode = -4;
                result.Extension = (ushort)header.Status;
            }
            LibManager.mSingle.RaiseSettingResult(result);
        }

        /// <summary>
        /// A CDP device accepts (or refuses) a firmware upgrade; on acceptance the tool puts the
        /// image to it over TFTP.
        /// </summary>
        public void GetCDPFirmwareUpgrade(CDPHeader header, IPAddress address, byte[] packet)
        {
            LibManager.mSingle.PutCDPFirmware(header, address);
        }

        /// <summary>
        /// A result row for the device that sent this reply, with its outcome; null when the
        /// device is not known.
        /// </summary>
        private Execution_Status_Result CreateResult(DDPHeader header)
        {
            DDPDeviceInfo device = GetReplyingDevice(header);
            if (device == null)
                return null;
            Execution_Status_Result result = new Execution_Status_Result(device.DeviceMAC, device.DeviceIP, device.ModelName, device.SerialNumber, true, device.DDPVersion, device.DDPSubVersion);
            result.Command = header.OPCode;
            result.RectCode = (int)header.RetCode;
            return result;
        }
        #endregion

        private DDPDeviceInfo GetReplyingDevice(DDPHeader header)
        {
            return DDPDeviceCaches.Single.GetOneDevice(header.DeviceMAC.ToString());
        }
    }
}
