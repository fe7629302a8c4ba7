using System;
namespace RennoNor.DNA.Common
{
    /// <summary>
    /// OP Code
    /// </summary>
    public enum OPCodeType : ushort
    {
        /// <summary>
        /// Codes 0x0001 to 0x0010 are the older message set; the 2.0 set below uses separate values
        /// and does not follow one numeric order.
        /// </summary>
        DISCOVER_REQUEST = 0x0001,
        DISCOVER__RESPONSE = 0x0002,
        DISCOVER_SET_REQUEST = 0x0003,
        DISCOVER_SET_RESPONSE = 0x0004,
        MONITOR_REQUEST = 0x0005,
        MONITOR_RESPONSE = 0x0006,
        MONITOR_SET_REQUEST = 0x0007,
        MONITOR_SET_RESPONSE = 0x0008,
        TRAP_ADVERTISEMENT = 0x0009,
        FW_UPDATE_REQUEST = 0x000A,
        FW_UPDATE_ACCEPT = 0x000B,
        AGENT_LOADER_RESPONSE = 0x000C,
        DHCP_UPDATE_REQUEST = 0x000D,
        LOADER_DISCOVER_SET_REQUEST = 0x000E,
        LOADER_DISCOVER_SET_RESPONSE = 0x000F,
        TRAP_ADVERTISEMENT_EX = 0x0010,

        #region Version 2.0 Start
        /// <summary>
        /// 0xA0 - General Report
        /// </summary>
        GeneralReport = 0xA0,
        /// <summary>
        /// 0xA1 - Discovery
        /// </summary>
        Discovery = 0xA1,
        /// <summary>
        /// 0xA2 - Set Basic Information
        /// </summary>
        SetBasicInformation = 0xA2,
        /// <summary>
        /// 0x 200-Get Devices Alert Information
        /// </summary>
        GetDevicesAlertInformation = 0x200,
        /// <summary>
        /// 0xA4 - Change ID and Password
        /// </summary>
        ChangeIDAndPassword = 0xA4,
        /// <summary>
        /// 0xA5 - Query Supported Function
        /// </summary>
        QuerySupportedFunction = 0xA5,
        /// <summary>
        /// 0x 100-Firmware Upgrade
        /// </summary>
        FirmwareUpgrade = 0x100,
        /// <summary>
        /// 0x 101-Configuration Backup
        /// </summary>
        ConfigurationBackup = 0x101,
        /// <summary>
        /// 0x 102-Configuration Upgrade
        /// </summary>
        ConfigurationUpgrade = 0x102,
        /// <summary>
        /// 0x 103-Reboot
        /// </summary>
        Reboot = 0x103,
        /// <summary>
        /// 0xAA-Reset
        /// </summary>
        Reset = 0xAA,
        /// <summary>
        /// 0xAB-Reset to factory settings
        /// </summary>
        ResetToFactorySettings = 0xAB,
        /// <summary>
        /// 0xAC-Get System Date/Time
        /// </summary>
        GetSystemDatetime = 0xAC,
        /// <summary>
        /// 0xAD-Set System Date/Time
        /// </summary>
        SetSystemDatetime = 0xAD,
        /// <summary>
        /// 0xD3-Set ASV configuration
        /// </summary>
        SetASVConfiguration = 0xD3,
        /// <summary>
        /// 0xDB- Get ASV configuration
        /// </summary>
        GetASVConfiguration = 0xDB,
        /// <summary>
        /// 0xD4-SNMP configuration
        /// </summary>
        SNMPConfiguration = 0xD4,
        /// <summary>
        /// 0xDA-Get SNMP configuration
        /// </summary>
        GetSNMPConfiguration = 0xDA,
        /// <summary>
        /// 0xD7-Get Device Port Number
        /// </summary>
        GetDevicePortNumber = 0xD7,
        /// <summary>
        /// 0xD5-User Defined MAC
        /// </summary>
        UserDefineMAC = 0xD5,
        /// <summary>
        /// 0xD6-Get User Defined MAC
        /// </summary>
        GetUserDefineMAC = 0xD6,
                
        /// <summary>
        /// 0xE0-Get DDP Information
        /// </summary>
        GetDDPInformation = 0xE0,

        /// <summary>
        /// 0xE1-Set IPV4 Address
        /// </summary>
        SetIPV4Address = 0xE1,

        /// <summary>
        /// 0xE2-Set IPV6 Address
        /// </summary>
        SetIPV6Address = 0xE2,

        /// <summary>
        /// 0xE3-Set device information
        /// </summary>
        SetDeviceInformation = 0xE3
        #endregion 
    };

    /// <summary>
    /// ret code
    /// </summary>
    public enum RetCodeType : ushort
    {
        /// <summary>
        /// Several names share 0x0000, so converting a value back to a name can return any of them;
        /// compare numbers, not names.
        /// </summary>
        RequestAllRennoNorDevice = 0x0000,
        /// <summary>
        /// Asks only the targeted device to answer, rather than every device.
        /// </summary>
        RequestSpecifiedDevice = 0x7777,
        ReplySuccessful = 0x0000,
        ReplyFailed = 0x0001,
        ReplyFailInAuthorization = 0x0002,
        ReplyNoSupport = 0x0003,
        Report = 0x0000
    }

    /// <summary>
    /// Interface Version
    /// </summary>
    public enum InterfaceVersionType : ushort
    {
        /// <summary>
        /// Each value is a separate level, not a bit flag; values must not be combined.
        /// </summary>
        DefaultInitialValue = 0x0000,
        ExtendWaitTimeForFirmwareUpgrade = 0x0001,
        DHCPFunction = 0x0002,
        UsedForSpecifiedModels =  0x0003,
        ExtendFunction_UPGRADE_DELAY_TIME_BIT = 0x0004,
        ExtendFunction_UPGRADE_EREASE_FLASH_TIME_BIT = 0x0005
    }
        

    /// <summary>
    /// Identifier
    /// </summary>
    public enum IdentifierType : ushort
    {
        /// <summary>
        /// The high byte tells the address family apart: 0xF? for IPv4 and 0x0? for IPv6, with the
        /// same low bits for each role. For example, 0xFDFD and 0x0DFD are both requests.
        /// </summary>
        IPv4Request = 0xFDFD,
        IPv4Reply = 0xFEEE,
        IPv4Report = 0xFFFF,
        IPv4Relay = 0xFDDD,
        IPv6Request = 0x0DFD,
        IPv6Reply = 0x0EEE,
        IPv6Report = 0x0FFF,
        IPv6Relay = 0x0DDD
    }

    /// <summary>
    /// Device Type
    /// </summary>
    public enum ProductTypeMode : ushort
    {
        /// <summary>
        /// Zero means no product type; the other values are device types carried on the wire.
        /// </summary>
        None = 0x00,
        Switch = 0x01,
        AccessPoint = 0x02,
        NetworkCamera = 0x03,
        VideoEncoder = 0x04,
        NetworkVideoRecorder = 0x05,
        NAS = 6,
        ServiceRouter = 0x07,
        WirelessController = 0x08,
        WirelessSwitch = 0x09,
        WirelessRouter = 0x0A,
        EPOS = 0x0B,
    };

    /// <summary>
    /// NTP Server Format Type
    /// </summary>
    public enum NTPServerFormatType : int
    {
        DomainName = 0,
        IPv4Address = 1,
        IPv6Address = 2
    }

    /// <summary>
    /// DalightSavingTime
    /// </summary>
    public enum DaylightSavingTime : int
    {
        Disable = 0,
        Enable = 0x01,
        /// <summary>
        /// 0xFF means the device does not support the setting, as distinct from it being disabled.
        /// </summary>
        NotSupport = 0xFF
    };

    /// <summary>
    /// CDP Error Status Type
    /// </summary>
    public enum CDPStatusType : ushort
    {
        NoError = 0x0000,
        InterfaceVersionNotSupport = 0x0001,
        PasswordError = 0x0002,
        CommandError = 0x0003,
        ParameterError = 0x0004,
        ACLEnabled = 0x0005,
        DHCPServerNoResponse = 0x0006,
        ProtocolVersionDoesNotSupport = 0x0007,
        /// <summary>
        /// Only this status is followed by an error text in the reply.
        /// </summary>
        AppendAErrorString = 0xFF
    };
       
    /// <summary>
    /// Replay status of DDP
    /// </summary>
    public enum ReplyStatusMode : int
    {
        /// <summary>
        /// UnderProcessing shows a long task is still running; ProcessDone marks its end.
        /// </summary>
        Success = 0x00,
        Fail = 0x01,
        UnderProcessing = 0x02,
        ProcessDone = 0x03
    }

    /// <summary>
    /// Operation status
    /// </summary>
    public enum OperationStatusMode : int
    {
        /// <summary>
        /// Renewal and Wait mean the operation is not yet finished.
        /// </summary>
        Done = 0x00,
        Renewal = 0x01,
        Wait = 0x02
    }
}
