using System.IO;

namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// The master tells the slaves that every slave accepted the apply time of the data set with this transaction number.
	/// </summary>
	public class ENetSympholightApplyAccept : ENetSympholightCooperation
	{
		public ENetSympholightApplyAccept()
			: base(MessageLayer2Sympholight.SympholightApplyAccept)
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
