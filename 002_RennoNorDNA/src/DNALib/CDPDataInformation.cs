/*
 * The code decodes a run of type-length-value records from a byte packet into one
 * CDPDataInformation. Each record holds a 2-byte parameter id, then a 2-byte length that counts
 * the 4 header bytes, then its payload. The loop stops when fewer than 4 bytes remain, after 25
 * records, or when a payload would run past the packet's end. Recognised ids fill their field. The
 * others, including those with empty cases, are skipped by jumping to the next record. Fits does
 * every bounds check used here.
 */
using System.Text;
using System.Net;
using RennoNor.DNA.Common;

namespace RennoNor.DNA.DNALib
{
    /// <summary>
    /// Fields correspond to parameter ids. Any field with no matching record keeps its default of
    /// null or zero.
    /// </summary>
    public class CDPDataInformation
    {
        /// <summary>
        /// Parse never sets DeviceMAC.
        /// </summary>
        public MacAddress DeviceMAC;
        public string ProductName;
        public string SystemName;
        public string Location;
        public MyIPAddress IPAddress;
        public MyIPAddress NetMask;
        public MyIPAddress Gateway;
        public MyIPAddress TrapIPAddress;
        public string NewPassword;
        public string OldPassword;
        public ushort IPMode;
        public string FirmwareVersion;
        public ushort ProductType;
        public ushort HTTPPort;
        public uint GroupTimer;
        public ushort LLDPmode;
        public string LLDPAuthenkey;
        public ushort SNMPMode;
        public uint UPGRADE_DELAY_TIME;
        public uint UPGRADE_REBOOT_TIME;
        public uint ATT_UPGRADE_EREASE_FLASH_TIME;
        public string ATT_ERR_STRING;
        public string TRAP_STRING;
        public byte[] FunctionBitmap;
        public string ErrorString;


        /// <summary>
        /// Parse always returns an object, filled only as far as parsing got. offset is a copy, so
        /// the caller's value is unchanged. Example: a ProductName record at offset 20 with length
        /// field 10 moves offset to 24 after the header, gives paramLength 6 and next 30, and reads
        /// 6 bytes as the name.
        /// </summary>
        public static CDPDataInformation Parse(byte[] packet, int offset)
        {
            CDPDataInformation result = new CDPDataInformation();

            int count = 0;
            // The count cap bounds the loop at 25 records, however short each one is.
            while (offset <= packet.Length - 4 && count < 25)
            {
                // The id and the length each advance offset by 2.
                ParameterIdType paramId = (ParameterIdType)Utility.GetLTBUshort(packet, ref offset);
                int paramLength = Utility.GetLTBUshort(packet, ref offset);
                // The length includes the 4-byte header. A length field under 4 makes paramLength
                // negative, which Fits rejects, ending the parse. A length of 4 gives an empty
                // payload.
                paramLength -= 4;
                count++;
                // The check is against the whole packet, so a truncated final record ends the loop
                // but keeps the fields already read.
                if (!Fits(packet, offset, paramLength))
                {
                    break;
                }
                // The next record starts after this one's payload, whatever a case below reads
                // of it.
                int next = offset + paramLength;
                // Every case reads from the start of the payload.
                switch (paramId)
                {
                    case ParameterIdType.ProductName:
                        result.ProductName = Utility.GetString(packet, ref offset, paramLength);
                        break;
                    case ParameterIdType.SystemName:
                        result.SystemName = Utility.GetString(packet, ref offset, paramLength);
                        break;
                    case ParameterIdType.Location:
                        result.Location = Utility.GetString(packet, ref offset, paramLength);
                        break;
                    case ParameterIdType.IPAddress:
                        // Address records are read as 4 bytes, when the payload holds them.
                        if (paramLength >= 4)
                            result.IPAddress = new MyIPAddress(Utility.GetBytes(packet, ref offset, 4));
                        break;
                    case ParameterIdType.NetMask:
                        if (paramLength >= 4)
                            result.NetMask = new MyIPAddress(Utility.GetBytes(packet, ref offset, 4));
                        break;
                    case ParameterIdType.Gateway:
                        if (paramLength >= 4)
                            result.Gateway = new MyIPAddress(Utility.GetBytes(packet, ref offset, 4));
                        break;
                    case ParameterIdType.TrapIPAddress:
                        if (paramLength >= 4)
                            result.TrapIPAddress = new MyIPAddress(Utility.GetBytes(packet, ref offset, 4));
                        break;
                    case ParameterIdType.NewPassword:
                        result.NewPassword = Utility.GetString(packet, ref offset, paramLength);
                        break;
                    case ParameterIdType.OldPassword:
                        result.OldPassword = Utility.GetString(packet, ref offset, paramLength);
                        break;
                    case ParameterIdType.IPMode:
                        // Number records are read at their own width (2 bytes here, 4 for
                        // GetLTBUInt), when the payload holds it.
                        if (paramLength >= 2)
                            result.IPMode = Utility.GetLTBUshort(packet, ref offset);
                        break;
                    case ParameterIdType.FirmwareVersion:
                        result.FirmwareVersion = Utility.GetString(packet, ref offset, paramLength);
                        break;
                    case ParameterIdType.ProductType:
                        if (paramLength >= 2)
                            result.ProductType = Utility.GetLTBUshort(packet, ref offset);
                        break;
                    case ParameterIdType.HTTPPort:
                        if (paramLength >= 2)
                            result.HTTPPort = Utility.GetLTBUshort(packet, ref offset);
                        break;
                    case ParameterIdType.GroupTimer:
                        if (paramLength >= 4)
                            result.GroupTimer = Utility.GetLTBUInt(packet, ref offset);
                        break;
                    // Ids with empty cases read nothing. Their payload is skipped when offset is
                    // set to next.
                    case ParameterIdType.AP3014:
                        break;
                    case ParameterIdType.LLDPmode:
                        if (paramLength >= 2)
                            result.LLDPmode = Utility.GetLTBUshort(packet, ref offset);
                        break;
                    case ParameterIdType.LLDPAuthenkey:
                        // These fields are read at a fixed width, 20 bytes here and 16 or 128
                        // below, whatever paramLength says. The check is against the packet, not
                        // the record. If the packet is too short, parsing stops and returns what
                        // it has so far.
                        if (!Fits(packet, offset, 20))
                        {
                            return result;
                        }
                        result.LLDPAuthenkey = Utility.GetString(packet, ref offset, 20);
                        break;
                    case ParameterIdType.SNMPMode:
                        if (paramLength >= 2)
                            result.SNMPMode = Utility.GetLTBUshort(packet, ref offset);
                        break;
                    case ParameterIdType.UPGRADE_DELAY_TIME:
                        if (paramLength >= 4)
                            result.UPGRADE_DELAY_TIME = Utility.GetLTBUInt(packet, ref offset);
                        break;
                    case ParameterIdType.UPGRADE_REBOOT_TIME:
                        if (paramLength >= 4)
                            result.UPGRADE_REBOOT_TIME = Utility.GetLTBUInt(packet, ref offset);
                        break;
                    case ParameterIdType.ATT_UPGRADE_EREASE_FLASH_TIME:
                        if (paramLength >= 4)
                            result.ATT_UPGRADE_EREASE_FLASH_TIME = Utility.GetLTBUInt(packet, ref offset);
                        break;
                    case ParameterIdType.ATT_ERR_STRING:
                        result.ATT_ERR_STRING = Utility.GetString(packet, ref offset, paramLength);
                        break;
                    case ParameterIdType.TRAP_STRING:
                        if (!Fits(packet, offset, 128))
                        {
                            return result;
                        }
                        result.TRAP_STRING = Utility.GetString(packet, ref offset, 128);
                        break;
                    case ParameterIdType.FunctionBitmap:
                        if (!Fits(packet, offset, 16))
                        {
                            return result;
                        }
                        result.FunctionBitmap = Utility.GetBytes(packet, ref offset, 16);
                        break;
                    case ParameterIdType.ErrorString:
                        if (!Fits(packet, offset, 128))
                        {
                            return result;
                        }
                        result.ErrorString = Utility.GetString(packet, ref offset, 128);
                        break;
                    case ParameterIdType.EthernetNumber:
                        break;
                    case ParameterIdType.FiberNumber:
                        break;
                    case ParameterIdType.isShow:
                        break;
                    case ParameterIdType.Not_Process_End:
                        break;
                }
                // Reading a fixed-width field past a short payload, or nothing at all, does not
                // shift where the next record starts.
                offset = next;
            }
            return result;
        }

        /// <summary>
        /// The test is written as length &lt;= packet.Length - offset, so offset + length is never
        /// computed and cannot overflow. With a 100-byte packet and offset 90, length 10 fits but
        /// 11 does not. Negative lengths and negative offsets fail.
        /// </summary>
        private static bool Fits(byte[] packet, int offset, int length)
        {
            return length >= 0 && offset >= 0 && length <= packet.Length - offset;
        }
    }
}
