using Torverex.Contracts.Internal.Devices;
using Torverex.Devices.ENet.Protocol;

namespace Torverex.Devices.ENet.Management
{
	/// <summary>
	/// Configuration of a controller of the Sympl family: that of an ENet2 controller, with the
	/// runlevels of the family.
	/// </summary>
	public sealed class ENet2DeviceConfigurationSympl : ENet2DeviceConfigurationLegacy
	{
		public new static readonly PropertyDescriptor<ECubeRunlevel> RunlevelProperty = new PropertyDescriptor<ECubeRunlevel>("Runlevel", PropertyAccess.ReadOnly, false, "{0}", ECubeRunlevel.Kernel);

		public ENet2DeviceConfigurationSympl(ENetDeviceInfo deviceInfo, StringPropertyDescriptor nameProperty)
			: base(deviceInfo, nameProperty)
		{
			RegisterProperty(RunlevelProperty);
		}
	}
}
