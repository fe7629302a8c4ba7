/*
 * Decodes one fixed-size device information record from a received packet into a
 * DeviceInfromationV1 object, reading its fields one after another from a starting offset.
 */
using System;

using System.Text;
using RennoNor.DNA.Common;

namespace RennoNor.DNA.DNALib
{
    public class DeviceInfromationV1 : DeviceInformation
    {
         /// <summary>
         /// Record size in bytes: the text fields read in Parse take 64, 64, 32, 32, 64 and 16
         /// bytes, 272 in all, and the numbers, the six MAC bytes and the five 4-byte addresses
         /// take the other 40.
         /// </summary>
         public const int Lenght = 312;
        public static DeviceInfromationV1 Parse(byte[] packet, int offset)
        {
            // The reads advance a copy of the offset, so the caller's offset stays where it was.
            // The initializer assignments run in the order written, which is the order of the
            // fields in the packet, so reordering them would shift every later field.
            int newoffset = offset;
            return new DeviceInfromationV1()
            {
                BrandName = Common.Utility.GetString(packet, ref newoffset, 64),
                ProductName = Common.Utility.GetString(packet, ref newoffset, 64),
                ModelName = Common.Utility.GetString(packet, ref newoffset, 32),
                Version = Common.Utility.GetString(packet, ref newoffset, 32),
                ProductType = Common.Utility.GetUshort(packet, ref newoffset),
                ProductHWSpecification = Common.Utility.GetUInt(packet, ref newoffset),
                MACAddress = new MacAddress(Common.Utility.GetBytes(packet, ref newoffset, 6)),
                SystemName = Common.Utility.GetString(packet, ref newoffset, 64),
                DeviceIPaddress = new MyIPAddress(Common.Utility.GetBytes(packet, ref newoffset, 4)),
                WebPortNumber = Common.Utility.GetUshort(packet, ref newoffset),
                Reserved = Common.Utility.GetByte(packet, ref newoffset),
                SpecifyCustomizedDNS = Common.Utility.GetByte(packet, ref newoffset),
                SubnetMask = new MyIPAddress(Common.Utility.GetBytes(packet, ref newoffset, 4)),
                DefaultGateway = new MyIPAddress(Common.Utility.GetBytes(packet, ref newoffset, 4)),
                PrimaryDNS = new MyIPAddress(Common.Utility.GetBytes(packet, ref newoffset, 4)),
                SecondaryDNS = new MyIPAddress(Common.Utility.GetBytes(packet, ref newoffset, 4)),
                DHCP = Common.Utility.GetByte(packet, ref newoffset),
                Datetime =Common.Utility.GetString(packet, ref newoffset, 16),
                Timezone = Common.Utility.GetUshort(packet, ref newoffset),
                DaylightSavingTime = Common.Utility.GetByte(packet, ref newoffset),
            };
        }
    }
}
