using System.IO;

namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// An RDM packet for a DMX port of a device, or, coming from the device, what the port
	/// received in answer (with its status).
	/// </summary>
	public class ENetRdmData : ENet2Message
	{
		internal const ushort Layer2Value = 2;

		public ENetRdmData()
		{
			MessageLayer1 = MessageLayer1ENet.Dmx;
			Layer2        = Layer2Value;
		}

		public MacAddress AddressMacTarget { get; set; }

		public byte Port { get; set; }

		public ENetLineStatus Status { get; set; }

		public byte[] Data { get; set; } = new byte[0];

		protected override void WritePayload(BinaryWriter writer)
		{
			writer.Write(AddressMacTarget);
			writer.Write(Port);
			writer.Write((byte) Status);
			writer.Write((ushort) Data.Length);
			writer.Write(Data);
		}

		protected override void ReadPayload(BinaryReader reader)
		{
			AddressMacTarget = reader.ReadMacAddress();
			Port             = reader.ReadByte();
			Status           = (ENetLineStatus) reader.ReadByte();
			Data             = reader.ReadBytesExactly(reader.ReadUInt16());
		}
	}
}
