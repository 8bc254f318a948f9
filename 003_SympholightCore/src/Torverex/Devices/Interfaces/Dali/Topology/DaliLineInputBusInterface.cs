using Torverex.Devices.Configuration;
using Torverex.Devices.Configuration.Attributes;

namespace Torverex.Devices.Interfaces.Dali.Topology
{
	/// <summary>
	/// The DALI input of a device on a DALI line (ballast or input device), a slave of the line:
	/// DeviceAddress tells where on the line it answers.
	/// </summary>
	public static class DaliLineInputBusInterface
	{
		// The attributes are made before the type that lists them.
		public static readonly AttributeDescriptor<DaliDeviceAddress> AttributeDeviceAddress = new DaliDeviceAddressAttributeDescriptor("DeviceAddress");

		public static readonly BusInterfaceType Type = new BusInterfaceType(nameof(DaliLineInputBusInterface), AttributeDeviceAddress);
	}
}
