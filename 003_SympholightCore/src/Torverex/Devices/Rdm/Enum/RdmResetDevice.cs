namespace Torverex.Devices.Rdm.Enum
{
	/// <summary>
	/// The reset a RESET_DEVICE command asks for (ANSI E1.20), as the one byte of its parameter data.
	/// </summary>
	public enum RdmResetDevice : byte
	{
		/// <summary>Warm reset: the device restarts without a power cycle.</summary>
		ResetWarmReboot = 0x01
	}
}
