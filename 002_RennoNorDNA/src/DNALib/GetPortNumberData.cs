/*
 * Parses a reply payload that lists port entries into a GetPortNumberData; each entry is an
 * identifier byte followed by a port number byte.
 */
using System.Collections.Generic;
using RennoNor.DNA.Component;
using RennoNor.DNA.Common;

namespace RennoNor.DNA.DNALib
{
    public class GetPortNumberData
    {

        public byte NumberOfEntries;

        public List<PortEntry> PortEntry = new List<PortEntry>();

        public static GetPortNumberData Parse(byte[] packet, int offset)
        {
            GetPortNumberData result = new GetPortNumberData();
            // A packet exactly the DDP header length carries no entries and returns an empty
            // result with NumberOfEntries 0.
            if (packet.Length != DDPHeader.HeaderLength)
            {
                result.NumberOfEntries = Utility.GetByte(packet, ref offset);     
                // The count byte bounds the loop; for example, a count of 2 reads four more bytes
                // as two pairs through the shared ref offset.
                for (int i = 0; i < result.NumberOfEntries; i++)
                {
                    PortEntry entity = new PortEntry();
                    entity.UnitIdentifier = Utility.GetByte(packet, ref offset);
                    entity.PortNumber = Utility.GetByte(packet, ref offset);
                    result.PortEntry.Add(entity);
                }
            }
            return result;
        }
    }

   
}
