namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// Kind of device that sends an ENet message.
	/// </summary>
	public enum ENetDeviceType : ushort
	{
		Unspecified = 0,
		Agent = 1,
		Sympholight = 2,
		Sympholight384 = 3,
		Sympholight_V3 = 4,
		AdvancedDmxDevice = 5,
		DmxController = 6
	}
}
