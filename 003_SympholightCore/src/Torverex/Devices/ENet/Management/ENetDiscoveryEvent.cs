namespace Torverex.Devices.ENet.Management
{
	/// <summary>
	/// What happened to a remote device seen on an ENet port.
	/// </summary>
	public enum ENetDiscoveryEvent
	{
		Discovered,
		Lost
	}
}
