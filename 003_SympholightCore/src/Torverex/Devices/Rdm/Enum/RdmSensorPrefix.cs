namespace Torverex.Devices.Rdm.Enum
{
	/// <summary>
	/// The prefix of an RDM sensor's unit (SENSOR_DEFINITION, ANSI E1.20 table A-14), as the device
	/// reports it in one byte. The members from 0x80 on are the program's own: a unit folded into
	/// the prefix, as the authoring tool's sensor value text reads them; no device reports them.
	/// </summary>
	public enum RdmSensorPrefix : byte
	{
		None = 0x00,
		Deci = 0x01,
		Milli = 0x03,
		Micro = 0x04,
		Pico = 0x06,
		Femto = 0x07,
		Mega = 0x14,

		CentiDegree = 0x80,
		Ampere = 0x81,
		Amp = 0x82,
		Milliampere = 0x83,
		Microampere = 0x84,
		Watt = 0x85,
		Kilowatt = 0x86,
		Decibell = 0x87
	}
}
