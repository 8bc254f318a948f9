using System.IO;

namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// A change a slave pushes to the master of its feature handler: the serialized synchronization model of the change and its checksum.
	/// </summary>
	public class ENetSympholightPushChange : ENetSympholightCooperation
	{
		public ENetSympholightPushChange()
			: base(MessageLayer2Sympholight.SympholightPushChange)
		{
		}

		public uint Revision { get; set; }

		public int Checksum { get; set; }

		public byte[] Data { get; set; } = new byte[0];

		protected override void WriteCooperation(BinaryWriter writer)
		{
			writer.Write(Revision);
			writer.Write(Checksum);
			writer.Write(Data.Length);
			writer.Write(Data);
		}

		protected override void ReadCooperation(BinaryReader reader)
		{
			Revision = reader.ReadUInt32();
			Checksum = reader.ReadInt32();
			Data = reader.ReadBytes(reader.ReadInt32());
		}
	}
}
