namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// How far a request is meant to travel.
	/// </summary>
	public enum ENetNetworkArea : byte
	{
		LocalNet = 0
	}
}
