namespace Torverex.Devices.Rdm.Enum
{
	/// <summary>
	/// The status types of an RDM status message (ANSI E1.20, STATUS_MESSAGES).
	/// </summary>
	public enum RdmStatusMessageType : byte
	{
		ESTA_SD_ADVISORY = 0x02,
		ESTA_SD_WARNING = 0x03,
		ESTA_SD_ERROR = 0x04
	}
}
