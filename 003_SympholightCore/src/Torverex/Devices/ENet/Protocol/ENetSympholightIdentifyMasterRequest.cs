namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// Asks which instance is master of a feature handler.
	/// </summary>
	public class ENetSympholightIdentifyMasterRequest : ENetSympholightCooperation
	{
		public ENetSympholightIdentifyMasterRequest()
			: base(MessageLayer2Sympholight.SympholightIdentifyMasterRequest)
		{
		}
	}
}
