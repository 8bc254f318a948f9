using Torverex.Contracts.Internal.Devices;

namespace Torverex.Dali
{
	/// <summary>
	/// A DALI forward frame as handed to a DALI interface: the frame and the number of the line
	/// of the interface it goes to.
	/// </summary>
	public sealed class DaliInterfaceCommandFrame : IDaliCommandFrame
	{
		private DaliInterfaceCommandFrame(byte lineNo, byte[] data, byte bitCount, bool sendTwice, DaliCommandPriority commandPriority)
		{
			LineNo = lineNo;
			Data = data;
			BitCount = bitCount;
			SendTwice = sendTwice;
			CommandPriority = commandPriority;
		}

		public byte LineNo { get; }

		public byte[] Data { get; }

		public byte BitCount { get; }

		public bool SendTwice { get; }

		public DaliCommandPriority CommandPriority { get; }

		/// <summary>
		/// A frame of bitCount bits (16 or 24) taken from the three data bytes.
		/// </summary>
		public static IDaliCommandFrame CreateToControllerFrame(byte lineNo, byte data0, byte data1, byte data2, byte bitCount, bool sendTwice, byte priority)
		{
			var data = new[] { data0, data1, data2 };
			var length = (bitCount + 7) / 8;
			if (length < data.Length)
				System.Array.Resize(ref data, length);
			return new DaliInterfaceCommandFrame(lineNo, data, bitCount, sendTwice, (DaliCommandPriority) priority);
		}

		/// <summary>
		/// A frame for a line from the bytes of a frame made for no line in particular.
		/// </summary>
		public static IDaliCommandFrame CreateToControllerFrame(byte lineNo, IDaliCommandFrame frame)
		{
			var data = frame.Data;
			return CreateToControllerFrame(lineNo, data[0], data.Length > 1 ? data[1] : (byte) 0, data.Length > 2 ? data[2] : (byte) 0,
				frame.BitCount, frame.SendTwice, (byte) frame.CommandPriority);
		}
	}
}
