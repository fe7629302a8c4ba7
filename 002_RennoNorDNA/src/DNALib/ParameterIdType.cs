using System;

namespace RennoNor.DNA.DNALib
{
    #region Bit map
    /// <summary>
    /// Parameter ID Type
    /// </summary>
    public enum ParameterIdType : ushort
    {
        /// <summary>
        /// Numbers are the parameter IDs on the wire and have gaps (13 to 20 are not used here), so
        /// never renumber.
        /// </summary>
        ProductName = 1,
        SystemName = 2,
        Location = 3,
        IPAddress = 4,
        NetMask = 5,
        Gateway = 6,
        TrapIPAddress = 7,
        NewPassword = 8,
        OldPassword = 9,
        IPMode = 10,
        FirmwareVersion = 11,
        ProductType = 12,
        HTTPPort = 21,
        GroupTimer = 22,
        AP3014 = 23,
        LLDPmode = 24,
        LLDPAuthenkey = 25,
        SNMPMode = 26,

        /// <summary>
        /// When user update firmware for AT-Test, this field is used to set the delay time between agent detect FW file and inital upgrade process.
        /// </summary>
        UPGRADE_DELAY_TIME = 27,
        
        /// <summary>
        /// When user update firmware for AT-Test, this field is used to set the reboot delay time between two steps: Burn FW to flash and boot. 
        /// </summary>
        UPGRADE_REBOOT_TIME = 28,
        
        /// <summary>
        /// When user update firmware for AT-Test, this field is used to set the wait time for step: erase flash. 
        /// </summary>
        ATT_UPGRADE_EREASE_FLASH_TIME = 29,


        /// <summary>
        /// 0x 1E - Agent get the AT Test error string
        /// </summary>
        ATT_ERR_STRING = 30,
        
        /// <summary>
        /// 0x 1F - This is for SNMP Trap string
        /// </summary>
        TRAP_STRING = 31,
        
        /// <summary>
        /// 129 and 255 lie outside the run of ordinary IDs and are kept apart from it.
        /// </summary>
        EthernetNumber = 32,
        FiberNumber = 33,
        isShow = 34,
        Not_Process_End = 35,
        FunctionBitmap = 129,
        ErrorString = 255
    };
    #endregion
}
