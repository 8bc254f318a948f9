namespace Torverex.Devices.Rdm.Enum
{
	/// <summary>
	/// The RDM protocol version of a device (DEVICE_INFO, ANSI E1.20: major version in the high
	/// byte, minor in the low byte).
	/// </summary>
	public enum RdmVersion : ushort
	{
	}
}
