namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// How a device passes on messages to the devices connected to it.
	/// </summary>
	public enum ENetRoutingMode : byte
	{
		Forwarding = 0,
		Routing = 1
	}
}
