/*
 * Turns raw reply bytes into SNMP-configuration and DDP-version objects, and turns a
 * basic-settings form into a set-request packet. The parsers read fields in wire order from a
 * caller-given offset, passing it by ref so each read starts where the last one ended. The
 * settings class works in two steps: the constructor converts the form values into typed fields,
 * then ToBytes puts a discover-set header first and appends each field as a tagged parameter.
 */
namespace RennoNor.DNA.DNALib {

using System;
using RennoNor.DNA.Common;
using System.Collections.Generic;

    /// <summary>
    /// One community entry as Parse reads it: a single type byte followed by a fixed 32-byte name
    /// field.
    /// </summary>
    public class SNMPCummunity {
        public byte SNMPType;
        public string SNMPName;
    }

    public class GetSNMPConfigurationData {
        public byte GlobalState;
        public short Reserved;
        public ushort ENT;
        public List<SNMPCummunity> SnmpList = new List<SNMPCummunity>();  
        
        private GetSNMPConfigurationData()
        { }

        public GetSNMPConfigurationData(MacAddress mac, MyIPAddress ip, ushort ddpversion)
        {
        }      

        public static GetSNMPConfigurationData Parse(byte[] packet, int offset) {
            GetSNMPConfigurationData instance = new GetSNMPConfigurationData();
            instance.GlobalState = Utility.GetByte(packet, ref offset);
            // The reply ends with a 4-byte trailer (Reserved and ENT) and each entry takes 33
            // bytes, so the count is how many entries fit before the trailer; e.g. 70 bytes left
            // after GlobalState gives (70 - 4) / 33 = 2 entries. Integer division drops a partial
            // entry.
            int list_count = (packet.Length - offset - 4) / 33;
            for (int i = 0; i < list_count; i++)
            {
                SNMPCummunity snmp = new SNMPCummunity();
                snmp.SNMPType = Utility.GetByte(packet, ref offset);
                snmp.SNMPName = Utility.GetString(packet, ref offset, 32);
                instance.SnmpList.Add(snmp);
            }
            // Read from wherever the loop left the offset, not from the end of the packet.
            instance.Reserved = Utility.Getshort(packet, ref offset);
            instance.ENT = Utility.GetUshort(packet, ref offset);
            return instance;
        }
    }

    public class DDPInformationData//reply ddh_ddp.h  typedef struct _DDPINFO
    {
        public String ddpversion;
        public static DDPInformationData Parse(byte[] packet, int offset)
        {
            DDPInformationData _ddpInformationData = new DDPInformationData();
            // The version is a fixed 16-byte string field.
            _ddpInformationData.ddpversion = Utility.GetString(packet, ref offset, 16);
            return _ddpInformationData;
        }
    }

    public class CDPSetBasicSettingData
    {
        public MyIPAddress DeviceIP;
        public MyIPAddress NetMask;
        public MyIPAddress GateWay;
        public MyIPAddress TrapIP;

        public UInt16 IPMode;

        public UInt32 GroupTimer;
        public string ProductName;
        public string SystemName;
        public string Location;
        public string OldPass;
        public UInt16 HTTPPort;
        public UInt16 Sequence;

        public CDPSetBasicSettingData(CDPBasicConfigParam param)
        {
            this.DeviceIP = MyIPAddress.Parse(param.DeviceIPv4);
            this.NetMask = MyIPAddress.Parse(param.SubnetMask);
            this.GateWay = MyIPAddress.Parse(param.DefaultGateway);
            // The trap address does not come from the form; it is always 0.0.0.0.
            this.TrapIP = MyIPAddress.Parse("0.0.0.0");
            // DHCP on is sent as 1, off as 0.
            this.IPMode = (ushort)(param.DHCP == true ? 1 : 0);

            this.ProductName = param.ProductName;
            this.SystemName = param.SystemName;
            this.Location = param.Location;
            this.OldPass = param.Password;
            // Convert throws if a value does not fit the unsigned type, e.g. a negative interval
            // or a web port above 65535.
            this.GroupTimer = Convert.ToUInt32(param.GroupInterval);
            this.HTTPPort = Convert.ToUInt16(param.WebPortNumber);
        }

        public byte[] ToBytes(MacAddress mac, MyIPAddress ip)
        {
            CDPHeader header = CDPOPerateHeader.CreateCommonHeader(mac.ToString(), OPCodeType.DISCOVER_SET_REQUEST);//device MAC

            // Overwritten on every call, so Sequence holds the number of the most recently built
            // packet.
            Sequence = header.SequenceNumber;

            List<Byte> _result = new List<byte>();
            _result.AddRange(header.ToBytes());

            // The order of these calls is the order of the parameters in the packet, each tagged
            // with its ParameterIdType id.
            Utility.AppendBytes(OldPass, (ushort)ParameterIdType.OldPassword, ref _result);
            Utility.AppendBytes(ProductName, (ushort)ParameterIdType.ProductName, ref _result);
            Utility.AppendBytes(SystemName, (ushort)ParameterIdType.SystemName, ref _result);
            Utility.AppendBytes(Location, (ushort)ParameterIdType.Location, ref _result);
            Utility.AppendBytes(DeviceIP.GetAddressBytes(), (ushort)ParameterIdType.IPAddress, ref _result);
            Utility.AppendBytes(NetMask.GetAddressBytes(), (ushort)ParameterIdType.NetMask, ref _result);
            Utility.AppendBytes(GateWay.GetAddressBytes(), (ushort)ParameterIdType.Gateway, ref _result);
            Utility.AppendBytes(GroupTimer, (ushort)ParameterIdType.GroupTimer, ref _result);
            Utility.AppendBytes(IPMode, (ushort)ParameterIdType.IPMode, ref _result);
            Utility.AppendBytes(HTTPPort, (ushort)ParameterIdType.HTTPPort, ref _result);
            Utility.AppendBytes(TrapIP.GetAddressBytes(), (ushort)ParameterIdType.TrapIPAddress, ref _result);
            // The old password is sent a second time under the LLDP authentication-key id.
            Utility.AppendBytes(OldPass, (ushort)ParameterIdType.LLDPAuthenkey, ref _result);
            Utility.AppendBytes(100u, (ushort)ParameterIdType.UPGRADE_DELAY_TIME, ref _result);
            Utility.AppendBytes(170u, (ushort)ParameterIdType.UPGRADE_REBOOT_TIME, ref _result);
            return _result.ToArray();
        }
    }
}
