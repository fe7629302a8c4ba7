/*
 * Builds the packet for a reset-to-factory-settings command: a common header, the authentication
 * block and, for newer firmware, the uint delay time from the reboot parameters. ToBytes picks the
 * layout from the subversion string, and each builder stores the header's sequence number in
 * Sequence for callers to read afterwards.
 */
using System;
using RennoNor.DNA.Common;

namespace RennoNor.DNA.DNALib
{
    public class ResetToFactory
    {
        public const int bodylength = 132;
        /// <summary>
        /// The old body is 4 bytes shorter because it leaves out the uint DelayTime.
        /// </summary>
        public const int oldbodylength = bodylength - 4;


        private uint DelayTime;
        public ushort Sequence;

        public ResetToFactory(RebootParam param)
        {
            this.DelayTime = param.DelayTime;
        }

        public byte[] ToBytes(MacAddress mac, MyIPAddress ip, UInt16 ddpversion, string subversion, DDPAuthentication auth)
        {
            if (!string.IsNullOrEmpty(subversion))
            {
                Version v = new Version(subversion);
                // Only the minor number is checked, so "1.24" takes the new layout while "2.3"
                // falls back to the old one; a string Version cannot parse throws.
                if (v.Minor >= 24)
                {
                    return this.ToNewBytes(mac, ip, ddpversion,auth);
                }
                
            }
            return this.ToOldBytes(mac, ip, ddpversion,auth);

        }

        private byte[] ToNewBytes(MacAddress mac, MyIPAddress ip, UInt16 ddpversion, DDPAuthentication auth)
        {
            DDPHeader header = OperateHeader.CreateCommonHeader(mac, ip, ddpversion, OPCodeType.ResetToFactorySettings, ResetToFactory.bodylength);
            Sequence = header.Sequence;
            // The header length plus the body length gives the whole packet, which the appends
            // fill in order from offset 0.
            byte[] buffer = new byte[ResetToFactory.bodylength + header.Lenght];
            int start = 0;
            Utility.AppendByte(header.ToBytes(), ref buffer, ref start);
            Utility.AppendByte(auth.ToBytes(), ref buffer, ref start);
            Utility.AppendByte(DelayTime, ref buffer, ref start);
            return buffer;
        }

        private byte[] ToOldBytes(MacAddress mac, MyIPAddress ip, UInt16 ddpversion, DDPAuthentication auth)
        {
            DDPHeader header = OperateHeader.CreateCommonHeader(mac, ip, ddpversion, OPCodeType.ResetToFactorySettings, ResetToFactory.oldbodylength);
            Sequence = header.Sequence;
            byte[] buffer = new byte[ResetToFactory.oldbodylength + header.Lenght];
            int start = 0;
            Utility.AppendByte(header.ToBytes(), ref buffer, ref start);
            Utility.AppendByte(auth.ToBytes(), ref buffer, ref start);
            return buffer;
        }
    }
}
