using Torverex.Devices.Configuration.Attributes;

namespace Torverex.Devices.Interfaces.Dali.Topology
{
	/// <summary>
	/// The attribute that holds where a device answers on its DALI line (the DeviceAddress of the
	/// DALI input of a ballast or input device); a change of it moves the device on the line.
	/// </summary>
	public sealed class DaliDeviceAddressAttributeDescriptor : AttributeDescriptor<DaliDeviceAddress>
	{
		public DaliDeviceAddressAttributeDescriptor(string identifier)
			: base(identifier, default(DaliDeviceAddress))
		{
		}
	}
}
