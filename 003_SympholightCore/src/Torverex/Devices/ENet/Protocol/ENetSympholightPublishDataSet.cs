using System.IO;

namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// The master publishes a data set (serialized synchronization model) to the slaves, with the apply time it suggests and the time it was published.
	/// </summary>
	public class ENetSympholightPublishDataSet : ENetSympholightCooperation
	{
		public ENetSympholightPublishDataSet()
			: base(MessageLayer2Sympholight.SympholightPublishDataSet)
		{
		}

		public uint Revision { get; set; }

		public int Checksum { get; set; }

		public byte[] DataSet { get; set; } = new byte[0];

		public ulong ApplyTime { get; set; }

		public ulong PublishTime { get; set; }

		protected override void WriteCooperation(BinaryWriter writer)
		{
			writer.Write(Revision);
			writer.Write(Checksum);
			writer.Write(DataSet.Length);
			writer.Write(DataSet);
			writer.Write(ApplyTime);
			writer.Write(PublishTime);
		}

		protected override void ReadCooperation(BinaryReader reader)
		{
			Revision = reader.ReadUInt32();
			Checksum = reader.ReadInt32();
			DataSet = reader.ReadBytes(reader.ReadInt32());
			ApplyTime = reader.ReadUInt64();
			PublishTime = reader.ReadUInt64();
		}
	}
}
