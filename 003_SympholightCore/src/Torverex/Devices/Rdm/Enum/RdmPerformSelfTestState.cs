namespace Torverex.Devices.Rdm.Enum
{
	/// <summary>
	/// The answer of a device to a PERFORM_SELFTEST GET (ANSI E1.20): whether a self test is running.
	/// </summary>
	public enum RdmPerformSelfTestState : byte
	{
		NotInProgress = 0x00,

		InProgress = 0x01
	}
}
