namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// Operating state a controller of the Sympl family reports.
	/// </summary>
	public enum ECubeRunlevel : byte
	{
		Kernel = 0,
		Boot = 1,
		Rescue = 2,
		Service = 3,
		Start = 4,
		Production = 5,
		Error = 6,
		DeviceDownloadError = 7,
		BlueScreen = 8
	}
}
