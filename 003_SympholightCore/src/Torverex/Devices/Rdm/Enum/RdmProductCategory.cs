namespace Torverex.Devices.Rdm.Enum
{
	/// <summary>
	/// The product category of an RDM device (DEVICE_INFO, ANSI E1.20 table A-5), as the device
	/// reports it in two bytes.
	/// </summary>
	public enum RdmProductCategory : ushort
	{
	}
}
