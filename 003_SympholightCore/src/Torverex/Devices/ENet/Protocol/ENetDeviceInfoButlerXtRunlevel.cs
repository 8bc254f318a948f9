namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// Operating state an ENet2 controller reports.
	/// </summary>
	public enum ENetDeviceInfoButlerXtRunlevel : byte
	{
		Kernel = 0,
		Boot = 1,
		Rescue = 2,
		Service = 3,
		Start = 4,
		Error = 5
	}
}
