using System.IO;

namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// The refusal (or acceptance) of a master declaration.
	/// </summary>
	public class ENetSympholightDeclareMasterResponse : ENetSympholightCooperation
	{
		public ENetSympholightDeclareMasterResponse()
			: base(MessageLayer2Sympholight.SympholightDeclareMasterResponse)
		{
		}

		public CooperationResponseStatus ResponseStatus { get; set; }

		public DeclareMasterResponseErrorCode ErrorCode { get; set; }

		protected override void WriteCooperation(BinaryWriter writer)
		{
			writer.Write((ushort) ResponseStatus);
			writer.Write((ushort) ErrorCode);
		}

		protected override void ReadCooperation(BinaryReader reader)
		{
			ResponseStatus = (CooperationResponseStatus) reader.ReadUInt16();
			ErrorCode = (DeclareMasterResponseErrorCode) reader.ReadUInt16();
		}
	}
}
