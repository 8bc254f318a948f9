using System.IO;

namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// A slave's answer to a published data set; the offset tells how far the suggested time is off.
	/// </summary>
	public class ENetSympholightPublishDataSetResponse : ENetSympholightCooperation
	{
		public ENetSympholightPublishDataSetResponse()
			: base(MessageLayer2Sympholight.SympholightPublishDataSetResponse)
		{
		}

		public CooperationResponseStatus ResponseStatus { get; set; }

		public PublishDataSetResponseErrorCode ErrorCode { get; set; }

		public long Offset { get; set; }

		protected override void WriteCooperation(BinaryWriter writer)
		{
			writer.Write((ushort) ResponseStatus);
			writer.Write((ushort) ErrorCode);
			writer.Write(Offset);
		}

		protected override void ReadCooperation(BinaryReader reader)
		{
			ResponseStatus = (CooperationResponseStatus) reader.ReadUInt16();
			ErrorCode = (PublishDataSetResponseErrorCode) reader.ReadUInt16();
			Offset = reader.ReadInt64();
		}
	}
}
