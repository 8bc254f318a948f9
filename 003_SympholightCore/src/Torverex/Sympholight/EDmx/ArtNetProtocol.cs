using System;
using System.Text;

namespace Torverex.Sympholight.EDmx
{
	/// <summary>
	/// The parts of Art-Net 4 packets the program writes and reads: the header ("Art-Net", op
	/// code little endian, protocol version 14 big endian) and the fixed-length names.
	/// </summary>
	internal static class ArtNetProtocol
	{
		public const ushort OpPoll = 0x2000;
		public const ushort OpPollReply = 0x2100;
		public const ushort OpAddress = 0x6000;
		private const ushort ProtocolVersion = 14;
		private static readonly byte[] Id = Encoding.ASCII.GetBytes("Art-Net\0");

		public static byte[] Header(ushort opCode, int length)
		{
			var packet = new byte[length];
			Buffer.BlockCopy(Id, 0, packet, 0, Id.Length);
			packet[8] = (byte) opCode;
			packet[9] = (byte) (opCode >> 8);
			if (opCode != OpPollReply)
			{
				packet[10] = ProtocolVersion >> 8;
				packet[11] = ProtocolVersion & 0xFF;
			}

			return packet;
		}

		/// <summary>
		/// The op code of an Art-Net packet; 0 for anything else.
		/// </summary>
		public static ushort OpCode(byte[] packet, int length)
		{
			if (length < 10)
				return 0;
			for (var i = 0; i < Id.Length; i++)
				if (packet[i] != Id[i])
					return 0;
			return (ushort) (packet[8] | packet[9] << 8);
		}

		public static void WriteString(byte[] packet, int offset, int length, string text)
		{
			var bytes = Encoding.ASCII.GetBytes(text ?? string.Empty);
			Buffer.BlockCopy(bytes, 0, packet, offset, Math.Min(length - 1, bytes.Length));
		}

		public static string ReadString(byte[] packet, int offset, int length)
		{
			var end = offset;
			while (end < offset + length && packet[end] != 0)
				end++;
			return Encoding.ASCII.GetString(packet, offset, end - offset);
		}
	}
}
