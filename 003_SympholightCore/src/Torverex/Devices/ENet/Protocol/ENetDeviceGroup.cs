namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// Group of devices a device belongs to.
	/// </summary>
	public enum ENetDeviceGroup : byte
	{
		Unspecified = 0
	}
}
