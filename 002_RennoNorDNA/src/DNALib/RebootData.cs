/*
 * Builds reboot request packets in three layouts: a bare header with no body, a header followed by
 * an authentication block, and a header, authentication block and a 4-byte delay time. Each call
 * takes a new header from OperateHeader and keeps its sequence number in Sequence for the caller
 * to read afterwards.
 */
namespace RennoNor.DNA.DNALib
{
    public class RebootData 
    {
        /// <summary>
        /// 132 is 4 bytes more than the older 128-byte body, the size of the uint DelayTime that
        /// ToNewBytes appends.
        /// </summary>
        public const int bodylength = 132;
        public const int oldbodylength = 128;

        public const int noauthlength = 0;

     
        private uint DelayTime = 0;
        public RebootData(Common.RebootParam param)
        {
            this.DelayTime = param.DelayTime;
        }
        public ushort Sequence = 0;

        public byte[] ToBytes(Common.MacAddress mac, Common.MyIPAddress ip, ushort ddpversion)
        {
            DDPHeader header = OperateHeader.CreateCommonHeader(mac, ip, ddpversion, Common.OPCodeType.Reboot, noauthlength);
            Sequence = header.Sequence;

            // The header is created with body length 0, so the buffer is header.Lenght bytes long
            // and holds the header alone.
            byte[] sendbody = new byte[header.Lenght];
            int offset = 0;
            Common.Utility.AppendByte(header.ToBytes(), ref sendbody, ref offset);
            return sendbody;
        }

        public byte[] ToBytes(Common.MacAddress mac, Common.MyIPAddress ip, ushort ddpversion, DDPAuthentication auth)
        {
            DDPHeader header = OperateHeader.CreateCommonHeader(mac, ip, ddpversion, Common.OPCodeType.Reboot, oldbodylength);
            Sequence = header.Sequence;

            byte[] sendbody = new byte[oldbodylength + header.Lenght];
            int offset = 0;
            Common.Utility.AppendByte(header.ToBytes(), ref sendbody, ref offset);
            Common.Utility.AppendByte(auth.ToBytes(), ref sendbody, ref offset);
            return sendbody;
        }

        public byte[] ToNewBytes(Common.MacAddress mac, Common.MyIPAddress ip, ushort ddpversion, DDPAuthentication auth)
        {
            DDPHeader header = OperateHeader.CreateCommonHeader(mac, ip, ddpversion, Common.OPCodeType.Reboot, bodylength);
            Sequence = header.Sequence;

            byte[] sendbody = new byte[bodylength + header.Lenght];
            int offset = 0;
            Common.Utility.AppendByte(header.ToBytes(), ref sendbody, ref offset);
            // The order is fixed: header first, then authentication, then DelayTime last.
            Common.Utility.AppendByte(auth.ToBytes(), ref sendbody, ref offset);

            Common.Utility.AppendByte(DelayTime, ref sendbody, ref offset);
            return sendbody;
        }

    }
}
