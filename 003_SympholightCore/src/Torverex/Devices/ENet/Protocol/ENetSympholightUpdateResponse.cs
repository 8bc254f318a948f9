using System.IO;

namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// One packet of the master's model for a slave that recovers.
	/// </summary>
	public class ENetSympholightUpdateResponse : ENetSympholightCooperation
	{
		public ENetSympholightUpdateResponse()
			: base(MessageLayer2Sympholight.SympholightUpdateResponse)
		{
		}

		public int Revision { get; set; }

		public uint PacketId { get; set; }

		public uint PacketCount { get; set; }

		public int Checksum { get; set; }

		public byte[] Data { get; set; } = new byte[0];

		public uint PacketLength { get; set; }

		public uint TotalLength { get; set; }

		protected override void WriteCooperation(BinaryWriter writer)
		{
			writer.Write(Revision);
			writer.Write(PacketId);
			writer.Write(PacketCount);
			writer.Write(Checksum);
			writer.Write(Data.Length);
			writer.Write(Data);
			writer.Write(PacketLength);
			writer.Write(TotalLength);
		}

		protected override void ReadCooperation(BinaryReader reader)
		{
			Revision = reader.ReadInt32();
			PacketId = reader.ReadUInt32();
			PacketCount = reader.ReadUInt32();
			Checksum = reader.ReadInt32();
			Data = reader.ReadBytes(reader.ReadInt32());
			PacketLength = reader.ReadUInt32();
			TotalLength = reader.ReadUInt32();
		}
	}
}
