using System.IO;

namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// A slave's answer to a suggested apply time.
	/// </summary>
	public class ENetSympholightSuggestTimeResponse : ENetSympholightCooperation
	{
		public ENetSympholightSuggestTimeResponse()
			: base(MessageLayer2Sympholight.SympholightSuggestTimeResponse)
		{
		}

		public uint Revision { get; set; }

		public CooperationResponseStatus ResponseStatus { get; set; }

		public SuggestTimeResponseErrorCode ErrorCode { get; set; }

		public long Offset { get; set; }

		protected override void WriteCooperation(BinaryWriter writer)
		{
			writer.Write(Revision);
			writer.Write((ushort) ResponseStatus);
			writer.Write((ushort) ErrorCode);
			writer.Write(Offset);
		}

		protected override void ReadCooperation(BinaryReader reader)
		{
			Revision = reader.ReadUInt32();
			ResponseStatus = (CooperationResponseStatus) reader.ReadUInt16();
			ErrorCode = (SuggestTimeResponseErrorCode) reader.ReadUInt16();
			Offset = reader.ReadInt64();
		}
	}
}
