namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// Asks the addressed instance for the ids of all instances it knows in the cooperation; sent
	/// once per instance after its first device info.
	/// </summary>
	public class ENetSympholightKnownInstancesRequest : ENetSympholightCommand
	{
		public ENetSympholightKnownInstancesRequest()
			: base(MessageLayer2Sympholight.SympholightKnownInstancesRequest)
		{
		}
	}
}
