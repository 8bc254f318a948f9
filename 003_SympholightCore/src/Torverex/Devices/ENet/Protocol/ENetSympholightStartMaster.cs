using System.IO;

namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// The elected master tells the other instances that it is master now.
	/// </summary>
	public class ENetSympholightStartMaster : ENetSympholightCooperation
	{
		public ENetSympholightStartMaster()
			: base(MessageLayer2Sympholight.SympholightStartMaster)
		{
		}

		public uint Revision { get; set; }

		protected override void WriteCooperation(BinaryWriter writer)
		{
			writer.Write(Revision);
		}

		protected override void ReadCooperation(BinaryReader reader)
		{
			Revision = reader.ReadUInt32();
		}
	}
}
