using Torverex.Contracts.Internal.Devices;
using Torverex.Devices.Contracts.Internal.Enet.Protocol;
using Torverex.Devices.ENet.Protocol;

namespace Torverex.Devices.ENet.Management
{
	/// <summary>
	/// Configuration of a controller of the Sympl family: that of an ENet2 controller, with the
	/// runlevels of the family and the ENet version its device info reports.
	/// </summary>
	public sealed class ENet2DeviceConfigurationSympl : ENet2DeviceConfigurationLegacy
	{
		public new static readonly PropertyDescriptor<ECubeRunlevel> RunlevelProperty = new PropertyDescriptor<ECubeRunlevel>("Runlevel", PropertyAccess.ReadOnly, false, "{0}", ECubeRunlevel.Kernel);
		public static readonly PropertyDescriptor<IVersionNo> ProtocolVersionProperty = new PropertyDescriptor<IVersionNo>("ProtocolVersion", PropertyAccess.ReadOnly, false, "{0}", VersionNo.Empty);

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

		internal override void UpdateFromDeviceInfoMessage(ENetDeviceInfo deviceInfo)
		{
			base.UpdateFromDeviceInfoMessage(deviceInfo);
			SetPropertyValueInternal(ProtocolVersionProperty, deviceInfo.ENetVersionNo);
		}
	}
}
