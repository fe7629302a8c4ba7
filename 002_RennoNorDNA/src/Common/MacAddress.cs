/*
 * Holds a six-byte hardware address, parsed from text split on colons, spaces or hyphens and
 * printed in upper-case hex with colons or hyphens. Equality and ordering both work on the colon
 * text form.
 */
using System;

namespace RennoNor.DNA.Common
{
    public class MacAddress : IComparable
    {
        /// <summary>
        /// Null or "" returns null, and anything other than six parts throws ArgumentException.
        /// Each part is read as hex: "00-1a-2B-3c-4d-5e" gives bytes 0x00,0x1A,0x2B,0x3C,0x4D,0x5E,
        /// while a part such as "1FF" overflows a byte and throws.
        /// </summary>
        public static MacAddress Parse(String mac)
        {
            if (String.IsNullOrEmpty(mac))
                return null;

            String[] macNodes = mac.Split(new String[] { ":", " ", "-" }, StringSplitOptions.RemoveEmptyEntries);
            if (macNodes.Length != 6)
                throw new ArgumentException();

            byte[] macBytes = new byte[6];

            for (int i = 0; i < macNodes.Length; i++)
                macBytes[i] = byte.Parse(macNodes[i], System.Globalization.NumberStyles.HexNumber);

            return new MacAddress(macBytes);

        }

        private byte[] val = new byte[6];

        public static MacAddress BroadcastMac
        {
            get
            {
                return new MacAddress(new byte[] { 255, 255, 255, 255, 255, 255 });
            }
        }

        public MacAddress(byte[] mac)
        {
            Array.Copy(mac, val, 6);
        }

        public MacAddress(byte[] mac, int start)
        {
            Array.Copy(mac, start, val, 0, 6);
        }

        public override String ToString()
        {
            return String.Format("{0:X2}:{1:X2}:{2:X2}:{3:X2}:{4:X2}:{5:X2}", val[0], val[1], val[2], val[3], val[4], val[5]);
        }
        public String ToLineString()
        {
            return String.Format("{0:X2}-{1:X2}-{2:X2}-{3:X2}-{4:X2}-{5:X2}", val[0], val[1], val[2], val[3], val[4], val[5]);
        }

        /// <summary>
        /// Compares text forms, so any object whose ToString gives the same colon string, even a
        /// plain string, counts as equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj != null && this.ToString().Equals(obj.ToString());
        }

        /// <summary>
        /// Returns a copy, so changing it leaves this address unchanged.
        /// </summary>
        public byte[] GetByte()
        {
            byte[] retVal = new byte[6];
            Array.Copy(val, retVal, 6);
            return retVal;
        }

        public int CompareTo(object obj)
        {
            return this.ToString().CompareTo(obj.ToString());
        }
    }
}
