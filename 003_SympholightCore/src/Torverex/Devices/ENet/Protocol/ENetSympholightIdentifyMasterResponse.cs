namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// The master's answer to an identify request.
	/// </summary>
	public class ENetSympholightIdentifyMasterResponse : ENetSympholightCooperation
	{
		public ENetSympholightIdentifyMasterResponse()
			: base(MessageLayer2Sympholight.SympholightIdentifyMasterResponse)
		{
		}
	}
}
