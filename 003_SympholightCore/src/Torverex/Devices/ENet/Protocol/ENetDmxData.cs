using System.IO;

namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// One DMX frame for one DMX port of a device: start byte and up to 512 slots.
	/// </summary>
	public class ENetDmxData : ENet2Message
	{
		internal const ushort Layer2Value = 1;

		public ENetDmxData()
		{
			MessageLayer1 = MessageLayer1ENet.Dmx;
			Layer2        = Layer2Value;
		}

		public MacAddress AddressMacTarget { get; set; }

		public byte Port { get; set; }

		public byte StartByte { get; set; }

		public uint FrameId { get; set; }

		public byte[] Data { get; set; } = new byte[0];

		protected override void WritePayload(BinaryWriter writer)
		{
			writer.Write(AddressMacTarget);
			writer.Write(Port);
			writer.Write(StartByte);
			writer.Write(FrameId);
			writer.Write((ushort) Data.Length);
			writer.Write(Data);
		}

		protected override void ReadPayload(BinaryReader reader)
		{
			AddressMacTarget = reader.ReadMacAddress();
			Port             = reader.ReadByte();
			StartByte        = reader.ReadByte();
			FrameId          = reader.ReadUInt32();
			Data             = reader.ReadBytesExactly(reader.ReadUInt16());
		}
	}
}
