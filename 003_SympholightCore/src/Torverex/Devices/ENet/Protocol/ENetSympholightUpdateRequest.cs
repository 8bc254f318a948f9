using System.IO;

namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// A slave asks the master for the packets of its whole model (revision and packet id -1 start a transfer).
	/// </summary>
	public class ENetSympholightUpdateRequest : ENetSympholightCooperation
	{
		public ENetSympholightUpdateRequest()
			: base(MessageLayer2Sympholight.SympholightUpdateRequest)
		{
		}

		public int Revision { get; set; }

		public int PacketId { get; set; }

		protected override void WriteCooperation(BinaryWriter writer)
		{
			writer.Write(Revision);
			writer.Write(PacketId);
		}

		protected override void ReadCooperation(BinaryReader reader)
		{
			Revision = reader.ReadInt32();
			PacketId = reader.ReadInt32();
		}
	}
}
