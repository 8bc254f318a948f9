namespace Torverex.Devices.Rdm.Enum
{
	/// <summary>
	/// The values of an RDM device's POWER_STATE (ANSI E1.20).
	/// </summary>
	public enum RdmPowerState : byte
	{
		FullOff = 0x00,
		Shutdown = 0x01,
		Standby = 0x02,
		Normal = 0xFF
	}
}
