/*
 * Defines enumerations for server address and server kinds, per-field setting error codes, device
 * families, port-list formats, priorities, reset kinds, user-defined MAC entries and configuration
 * operations. Each enum gives its members explicit numbers on a chosen underlying type, so those
 * numbers, not member order, are what a cast to or from an integer yields.
 */
using System;
using System.Collections.Generic;
namespace RennoNor.DNA.Common
{
    #region DDP Server Type
    /// <summary>
    /// Server Type
    /// </summary>
    public enum ServerIPTypeMode : int
    {
        /// <summary>
        /// IPV4 and IPV6 start at 1, so a zero value cast to this type matches no named member.
        /// </summary>
        IPV4 = 1,
        IPV6 = 2
    }

    /// <summary>
    /// server type
    /// </summary>
    public enum ServerTypeMode : int
    {
        TFTP = 1,
        HTTP = 2
    }
    #endregion

    #region Return Code

    /// <summary>
    /// Error Setting Mode
    /// </summary>
    public enum ErrorSettingMode : int
    {
        /// <summary>
        /// Codes are grouped by field area in decimal blocks: 0x65 is 101, 0xc9 is 201, 0x12d is
        /// 301, 0x3e9 is 1001 and 0x7d1 is 2001, while 0x01 to 0x08 cover the basic network fields.
        /// </summary>
        ALL_FIELD_SUCCESS = 0x00,
        INVALID_FIELD_NAME = 0x01,
        INVALID_FIELD_IP = 0x02,
        INVALID_FIELD_PORT = 0x03,
        INVALID_FIELD_NETMASK = 0x04,
        INVALID_FIELD_GATEWAY = 0x05,
        INVALID_FIELD_PRIMARY_DNS = 0x06,
        INVALID_FIELD_SECONDARY_DNS = 0x07,
        INVALID_FIELD_DHCP = 0x08,

        INVALID_FIELD_DATETIME = 0x65,
        INVALID_FIELD_TIMEZONE = 0x66,
        INVALID_FIELD_DL_SAVING = 0x67,
        INVALID_FIELD_NTP_ENABLE = 0x68,
        INVALID_FIELD_NTP_SERVER = 0x69,

        INVALID_FIELD_WIRELESS_ENABLE = 0xc9,
        INVALID_FIELD_CHANNEL = 0xca,
        INVALID_FIELD_ESSID = 0xcb,
        INVALID_FIELD_WIRELESS_MODE = 0xcc,
        INVALID_FIELD_WIRELESS_ENCRYPTION = 0xcd,
        INVALID_FIELD_WIRELESS_AUTH = 0xce,
        INVALID_FIELD_WIRELESS_KEY_LEN = 0xcf,
        INVALID_FIELD_WIRELESS_KEY_FORMAT = 0xd0,
        INVALID_FIELD_WIRELESS_TX_RATE = 0xd1,
        INVALID_FIELD_WIRELESS_WPA_KEY = 0xd2,
        INVALID_FIELD_WIRELESS_WEP_KEY = 0xd3,
        INVALID_FIELD_WIRELESS_KEY = 0xd4,

        INVALID_FIELD_PPPOE_ENABLE = 0x12d,
        INVALID_FIELD_PPPOE_USERNAME = 0x12e,
        INVALID_FIELD_PPPOE_PASSWORD = 0x12f,

        /// <summary>
        /// The DDNS codes continue the PPPoE block at 0x130 (304) rather than opening a new
        /// hundred.
        /// </summary>
        INVALID_FIELD_DDNS_INDEX = 0x130,
        INVALID_FIELD_DDNS_USERNAME = 0x131,
        INVALID_FIELD_DDNS_PASSWORD = 0x132,
        INVALID_FIELD_DDNS_HOSTNAME = 0x133,

        /// <summary>
        /// Admin codes run 0x3e9 to 0x3eb (1001 to 1003) and password codes run 0x3f3 to 0x3f5
        /// (1011 to 1013), leaving a gap between them.
        /// </summary>
        INVALID_FIELD_CHANGEID_ADMIN = 0x3e9,
        INVALID_FIELD_CHANGEID_ADMIN_LENGTH = 0x3ea,
        INVALID_FIELD_CHANGEID_ADMIN_ILLEGAL_CHAR = 0x3eb,
        INVALID_FIELD_CHANGEID_PASSWORD = 0x3f3,
        INVALID_FIELD_CHANGEID_PASSWORD_LENGTH = 0x3f4,
        INVALID_FIELD_CHANGEID_PASSWORD_ILLEGAL_CHAR = 0x3f5,

        INVALID_FIELD_SNMP_VIEWNAME_LOST = 0x7d1,
        /// <summary>
        /// The four generic failures take the top of the 16-bit range, 0xFFFC to 0xFFFF; because
        /// the enum is int-based, these values stay positive.
        /// </summary>
        INVALID_FIELD_EXCEED_SIZE = 0xFFFC,
        INVALID_FIELD_EXECUTE_FAIL = 0xFFFD,
        INVALID_FIELD_DUPLICATED_ENTRY = 0xFFFE,
        INVALID_FIELD_SERVER_MESSAGE_TYPE_ERROR = 0xFFFF
    };    
    #endregion

    /// <summary>
    /// Family Type
    /// </summary>
    public enum FamilyTypeEnum : ushort
    {
        /// <summary>
        /// AllFamily is zero, which is the default value of a new instance of this enum.
        /// </summary>
        AllFamily = 0x00,
        Switch = 0x01,
        Router = 0x02
    };

    /// <summary>
    /// Port List Type
    /// </summary>
    public enum PortListTypeMode : byte
    {
        StringPort = 0x00,
        BitmapPort = 0x01
    };

    /// <summary>
    /// Priority
    /// </summary>
    public enum PriorityMode : byte
    {
        /// <summary>
        /// Each member's value equals its digit, so p5 casts to byte 5.
        /// </summary>
        p0 = 0x00,
        p1 = 0x01,
        p2 = 0x02,
        p3 = 0x03,
        p4 = 0x04,
        p5 = 0x05,
        p6 = 0x06,
        p7 = 0x07
    };

    /// <summary>
    /// Set Type
    /// </summary>
    public enum SetTypeMode : int
    {
        Reboot = 0x00,
        Reset = 0x01,
        ResetToFactory = 0x02
    };

    /// <summary>
    /// UserDefineMACAddressType
    /// </summary>
    public enum UserDefineMACAddressTypeMode : byte
    {
        MAC = 0x00,
        OUI = 0x01
    }

    /// <summary>
    /// UserDefineAddressCategory
    /// </summary>
    public enum UserDefineAddressCategoryMode : byte
    {
        VMS = 0x00,
        VMSClient = 0x01,
        VideoEncoder = 0x02,
        NetworkStorage = 0x03,
        OtherSurveillanceDevice = 0x04
    }

    /// <summary>
    /// sub service 
    /// </summary>
    public enum SubServiceTypeMode : byte
    {
        AddDefine = 0x00,
        DelDefine = 0x01
    }

    /// <summary>
    /// Configuration Operation
    /// </summary>
    public enum ConfigTypeMode : int
    {
        /// <summary>
        /// Values start at zero, so an uninitialized ConfigTypeMode field reads as FirmwareUpdate.
        /// </summary>
        FirmwareUpdate = 0,
        ConfigBackup = 1,
        ConfigRenew = 2
    }
}
