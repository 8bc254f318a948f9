namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// Second level of a device info message: the request, or the answer of a device.
	/// </summary>
	public enum MessageLayer2DeviceInfo : ushort
	{
		WhoIsThere = 1,
		MessageLayer2_2 = 2
	}
}
