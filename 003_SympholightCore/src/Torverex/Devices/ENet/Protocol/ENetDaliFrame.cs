using System.IO;

namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// A DALI forward frame for a DALI line of a device (line number, bit count, send twice,
	/// priority, up to three data bytes), or, coming from the device, the backward frame the
	/// line received in answer (with its status).
	/// </summary>
	public class ENetDaliFrame : ENet2Message
	{
		internal const ushort Layer2Value = 1;

		public ENetDaliFrame()
		{
			MessageLayer1 = MessageLayer1ENet.Dali;
			Layer2        = Layer2Value;
		}

		public MacAddress AddressMacTarget { get; set; }

		public byte Line { get; set; }

		public byte BitCount { get; set; }

		public bool SendTwice { get; set; }

		public byte Priority { get; set; }

		public ENetLineStatus Status { get; set; }

		public byte[] Data { get; set; } = new byte[0];

		protected override void WritePayload(BinaryWriter writer)
		{
			writer.Write(AddressMacTarget);
			writer.Write(Line);
			writer.Write(BitCount);
			writer.Write((byte) (SendTwice ? 1 : 0));
			writer.Write(Priority);
			writer.Write((byte) Status);
			writer.Write((byte) Data.Length);
			writer.Write(Data);
		}

		protected override void ReadPayload(BinaryReader reader)
		{
			AddressMacTarget = reader.ReadMacAddress();
			Line             = reader.ReadByte();
			BitCount         = reader.ReadByte();
			SendTwice        = reader.ReadByte() != 0;
			Priority         = reader.ReadByte();
			Status           = (ENetLineStatus) reader.ReadByte();
			Data             = reader.ReadBytesExactly(reader.ReadByte());
		}
	}
}
