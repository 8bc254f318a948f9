namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// Operating mode of a device.
	/// </summary>
	public enum ENetRunlevel : byte
	{
		Unknown = 0,
		Bootloader = 1,
		Operational = 2,
		Testmode = 3,
		// the run level the controllers' file upload requires of a file when none is picked
		Mixed = 4
	}
}
