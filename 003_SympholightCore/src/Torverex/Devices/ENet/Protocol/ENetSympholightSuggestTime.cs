using System.IO;

namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// The master suggests the time at which the published data set is applied.
	/// </summary>
	public class ENetSympholightSuggestTime : ENetSympholightCooperation
	{
		public ENetSympholightSuggestTime()
			: base(MessageLayer2Sympholight.SympholightSuggestTime)
		{
		}

		public uint Revision { get; set; }

		public ulong ApplyTime { get; set; }

		protected override void WriteCooperation(BinaryWriter writer)
		{
			writer.Write(Revision);
			writer.Write(ApplyTime);
		}

		protected override void ReadCooperation(BinaryReader reader)
		{
			Revision = reader.ReadUInt32();
			ApplyTime = reader.ReadUInt64();
		}
	}
}
