using System.IO;

namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// Bytes for a serial (RS-485) port of a device, or, coming from the device, bytes the port
	/// received.
	/// </summary>
	public class ENetSerialData : ENet2Message
	{
		internal const ushort Layer2Value = 1;

		public ENetSerialData()
		{
			MessageLayer1 = MessageLayer1ENet.Serial;
			Layer2        = Layer2Value;
		}

		public MacAddress AddressMacTarget { get; set; }

		public byte Port { get; set; }

		public byte[] Data { get; set; } = new byte[0];

		protected override void WritePayload(BinaryWriter writer)
		{
			writer.Write(AddressMacTarget);
			writer.Write(Port);
			writer.Write((ushort) Data.Length);
			writer.Write(Data);
		}

		protected override void ReadPayload(BinaryReader reader)
		{
			AddressMacTarget = reader.ReadMacAddress();
			Port             = reader.ReadByte();
			Data             = reader.ReadBytesExactly(reader.ReadUInt16());
		}
	}
}
