namespace Torverex.Devices.Rdm.Enum
{
	/// <summary>
	/// Whether the value of an RDM attribute has been read from the device.
	/// </summary>
	public enum RdmValueState
	{
		/// <summary>Not read yet, or the device did not answer.</summary>
		Unknown,

		/// <summary>Read from the device.</summary>
		Valid
	}
}
