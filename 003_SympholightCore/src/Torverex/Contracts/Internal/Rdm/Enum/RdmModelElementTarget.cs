namespace Torverex.Contracts.Internal.Rdm.Enum
{
	/// <summary>
	/// The level of the RDM topology an element stands for: controller, DMX port of the
	/// controller, RDM device (root device) on the port, and its sub-devices.
	/// </summary>
	public enum RdmModelElementTarget
	{
		Controller,
		Port,
		DeviceParent,
		DeviceRootElement,
		Subdevice,
		VirtualSubdevice,
		SensorRootElement,

		/// <summary>
		/// Another name of <see cref="DeviceRootElement"/>: the element of a fixture.
		/// </summary>
		Fixture = DeviceRootElement
	}
}
