using System.IO;

namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// The master's answer to a pushed change.
	/// </summary>
	public class ENetSympholightPushChangeResponse : ENetSympholightCooperation
	{
		public ENetSympholightPushChangeResponse()
			: base(MessageLayer2Sympholight.SympholightPushChangeResponse)
		{
		}

		public CooperationResponseStatus ResponseStatus { get; set; }

		public PushChangeResponseErrorCode ErrorCode { get; set; }

		protected override void WriteCooperation(BinaryWriter writer)
		{
			writer.Write((ushort) ResponseStatus);
			writer.Write((ushort) ErrorCode);
		}

		protected override void ReadCooperation(BinaryReader reader)
		{
			ResponseStatus = (CooperationResponseStatus) reader.ReadUInt16();
			ErrorCode = (PushChangeResponseErrorCode) reader.ReadUInt16();
		}
	}
}
