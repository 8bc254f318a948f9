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

		/// <summary>
		/// Whether the controller takes its address by DHCP. No controller of this tree reports
		/// the setting, so it is not registered: it reads its default and cannot be written.
		/// </summary>
		public static readonly PropertyDescriptor<bool> EnableDhcpProperty = new PropertyDescriptor<bool>("EnableDhcp", PropertyAccess.Write, false, "{0}", false);

		public ENet2DeviceConfigurationSympl(ENetDeviceInfo deviceInfo, StringPropertyDescriptor nameProperty)
			: base(deviceInfo, nameProperty)
		{
			RegisterProperty(RunlevelProperty);
		}
	}
}
