/*
 * Builds raw TFTP packets as byte arrays (requests, ACKs, DATA) with the block number given as two
 * bytes, and advances that two-byte counter.
 */
namespace TFTPClient
{
	class PacketBuilder
	{


		public byte[] Request(TFTPSession.OpCodes OpCode, string RemoteFileName, TFTPSession.Modes Mode, int BlockSize, long TransferSize, int Timeout)
		{

			string RequestString = "";
			int RequestLength = 0;
			byte[] Request;

			string Operation = Mode.ToString().ToLower();
			string Zero = "\0"; // 0

			switch (OpCode)
			{

				case TFTPSession.OpCodes.RRQ:
					RequestString = Zero + (char)TFTPSession.OpCodes.RRQ;
					break;

				case TFTPSession.OpCodes.WRQ:
					RequestString = Zero + (char)TFTPSession.OpCodes.WRQ;
					break;


			}


			// ASCII encoding turns non-ASCII characters in the name into '?'.
			RequestString += RemoteFileName + Zero + Operation + Zero;

			RequestLength = RequestString.Length;

			Request = new byte[RequestLength];
			Request = System.Text.Encoding.ASCII.GetBytes(RequestString);


			return Request;
		}

		public byte[] Ack(int Block1, int Block2)
		{
			// Block1 is the high byte and Block2 the low byte, in network order.
			return new byte[] { 0, (byte)TFTPSession.OpCodes.ACK, (byte)Block1, (byte)Block2 };
		}

		public byte[] Data(byte[] SendData, int Block1, int Block2)
		{

			byte[] Packet;


			Packet = new byte[SendData.Length + 4];
			Packet[1] = (byte)TFTPSession.OpCodes.DATA;
			Packet[2] = (byte)Block1;
			Packet[3] = (byte)Block2;

			for (int i = 4; i < SendData.Length + 4; i++)
			{
				Packet[i] = SendData[i - 4];
			}

			return Packet;
		}

		public int[] IncrementBock(byte[] ReceivedData, int[] Block)
		{

			// A low byte of 255 carries into the high byte: 0x01,0xFF gives {2,0} and 0xFF,0xFF
			// wraps to {0,0}; otherwise only Block[1] changes.
			if (ReceivedData[3] == 255)
			{
				if (ReceivedData[2] < 255)
				{
					Block[0] = ReceivedData[2] + 1;
					Block[1] = 0;

				}
				else
				{
					Block[0] = 0;
					Block[1] = 0;
				}
			}
			else
			{
				Block[1] = ReceivedData[3] + 1;
			}
			return Block;
		}
	}
}
