using System.IO;

namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// An instance declares itself master of a feature handler; the others compare priority, performance and id.
	/// </summary>
	public class ENetSympholightDeclareMaster : ENetSympholightCooperation
	{
		public ENetSympholightDeclareMaster()
			: base(MessageLayer2Sympholight.SympholightDeclareMaster)
		{
		}

		public uint Revision { get; set; }

		public uint Priority { get; set; }

		public int PerformanceIndicator { get; set; }

		protected override void WriteCooperation(BinaryWriter writer)
		{
			writer.Write(Revision);
			writer.Write(Priority);
			writer.Write(PerformanceIndicator);
		}

		protected override void ReadCooperation(BinaryReader reader)
		{
			Revision = reader.ReadUInt32();
			Priority = reader.ReadUInt32();
			PerformanceIndicator = reader.ReadInt32();
		}
	}
}
