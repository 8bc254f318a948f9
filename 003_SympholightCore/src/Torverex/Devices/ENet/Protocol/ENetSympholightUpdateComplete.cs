using System.IO;

namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// A slave tells the master that it holds the model of this revision.
	/// </summary>
	public class ENetSympholightUpdateComplete : ENetSympholightCooperation
	{
		public ENetSympholightUpdateComplete()
			: base(MessageLayer2Sympholight.SympholightUpdateComplete)
		{
		}

		public int Revision { get; set; }

		protected override void WriteCooperation(BinaryWriter writer)
		{
			writer.Write(Revision);
		}

		protected override void ReadCooperation(BinaryReader reader)
		{
			Revision = reader.ReadInt32();
		}
	}
}
