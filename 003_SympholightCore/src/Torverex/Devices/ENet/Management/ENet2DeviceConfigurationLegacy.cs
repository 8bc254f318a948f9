using System.Net;
using System.Net.NetworkInformation;
using Torverex.Base.Devices;
using Torverex.Contracts.Internal.Devices;
using Torverex.Devices.ENet.Protocol;

namespace Torverex.Devices.ENet.Management
{
	/// <summary>
	/// Configuration of an ENet2 controller, filled from its device infos; temperature and
	/// runlevel keep their defaults while the device reports none. Name, address and subnet mask
	/// can be edited and saved to the controller.
	/// </summary>
	public class ENet2DeviceConfigurationLegacy : DeviceConfiguration
	{
		public static readonly PropertyDescriptor<IPAddress> IpAddressProperty = new PropertyDescriptor<IPAddress>("IpAddress", PropertyAccess.Write, false, "{0}", IPAddress.None);
		public static readonly PropertyDescriptor<IPAddress> SubnetMaskProperty = new PropertyDescriptor<IPAddress>("SubnetMask", PropertyAccess.Write, false, "{0}", IPAddress.None);
		public static readonly PropertyDescriptor<PhysicalAddress> MacAddressProperty = new PropertyDescriptor<PhysicalAddress>("MacAddress", PropertyAccess.ReadOnly, false, "{0}", PhysicalAddress.None);
		public static readonly PropertyDescriptor<IPAddress> ConnectedToIpAddressProperty = new PropertyDescriptor<IPAddress>("ConnectedToIpAddress", PropertyAccess.ReadOnly, false, "{0}", IPAddress.None);
		public static readonly PropertyDescriptor<PhysicalAddress> ConnectedToMacAddressProperty = new PropertyDescriptor<PhysicalAddress>("ConnectedToMacAddress", PropertyAccess.ReadOnly, false, "{0}", PhysicalAddress.None);
		public static readonly PropertyDescriptor<VersionNo> SoftwareVersionProperty = new PropertyDescriptor<VersionNo>("SoftwareVersion", PropertyAccess.ReadOnly, false, "{0}", VersionNo.Empty);
		public static readonly PropertyDescriptor<VersionNo> HardwareVersionProperty = new PropertyDescriptor<VersionNo>("HardwareVersion", PropertyAccess.ReadOnly, false, "{0}", VersionNo.Empty);
		public static readonly PropertyDescriptor<ENetTemperature> TemperatureProperty = new PropertyDescriptor<ENetTemperature>("Temperature", PropertyAccess.ReadOnly, false, "{0}", null);
		public static readonly PropertyDescriptor<ENetDeviceInfoButlerXtRunlevel> RunlevelProperty = new PropertyDescriptor<ENetDeviceInfoButlerXtRunlevel>("Runlevel", PropertyAccess.ReadOnly, false, "{0}", ENetDeviceInfoButlerXtRunlevel.Kernel);
		public static readonly PropertyDescriptor<ENetDeviceType> HardwareTypeProperty = new PropertyDescriptor<ENetDeviceType>("HardwareType", PropertyAccess.ReadOnly, false, "{0}", default(ENetDeviceType));
		public static readonly PropertyDescriptor<byte> DeviceGroupIdProperty = new PropertyDescriptor<byte>("DeviceGroupId", PropertyAccess.ReadOnly, false, "{0}", 0);

		// Values the device info of this tree does not carry: they are not registered, so they
		// read their defaults and the property grid leaves them out.
		public static readonly PropertyDescriptor<int> PortProperty = new PropertyDescriptor<int>("Port", PropertyAccess.ReadOnly, false, "{0}", 0);
		public static readonly PropertyDescriptor<System.DateTime> DateTimeProperty = new PropertyDescriptor<System.DateTime>("DateTime", PropertyAccess.ReadOnly, false, "{0}", default(System.DateTime));
		public static readonly PropertyDescriptor<string> FanTypeProperty = new PropertyDescriptor<string>("FanType", PropertyAccess.ReadOnly, false, "{0}", string.Empty);
		public static readonly PropertyDescriptor<int> FanRpmProperty = new PropertyDescriptor<int>("FanRpm", PropertyAccess.ReadOnly, false, "{0}", 0);
		public static readonly PropertyDescriptor<string> HardwareUniqueIdProperty = new PropertyDescriptor<string>("HardwareUniqueId", PropertyAccess.ReadOnly, false, "{0}", string.Empty);

		private bool _saveSent;

		public ENet2DeviceConfigurationLegacy(ENetDeviceInfo deviceInfo, StringPropertyDescriptor nameProperty)
			: base(nameProperty)
		{
			DeviceType = deviceInfo.DeviceTypeSender;
			RegisterProperty(NameProperty);
			RegisterProperty(IpAddressProperty);
			RegisterProperty(SubnetMaskProperty);
			RegisterProperty(MacAddressProperty);
			RegisterProperty(ConnectedToIpAddressProperty);
			RegisterProperty(ConnectedToMacAddressProperty);
			RegisterProperty(SoftwareVersionProperty);
			RegisterProperty(HardwareVersionProperty);
			RegisterProperty(TemperatureProperty);
			RegisterProperty(RunlevelProperty);
			RegisterProperty(HardwareTypeProperty);
			RegisterProperty(DeviceGroupIdProperty);
			UpdateFromDeviceInfoMessage(deviceInfo);
		}

		public ENetDeviceType DeviceType { get; }

		/// <summary>
		/// The controller the configuration is saved to.
		/// </summary>
		internal RemoteENet2Controller Controller { get; set; }

		/// <summary>
		/// Sends name, address and subnet mask to the controller when one of them was edited.
		/// </summary>
		public override void StartSaveConfiguration()
		{
			var controller = Controller;
			if (controller == null || !IsPropertyDirty(NameProperty) && !IsPropertyDirty(IpAddressProperty) && !IsPropertyDirty(SubnetMaskProperty))
				return;

			controller.SendMessage(new ENetDeviceConfiguration
			{
				AddressMacTarget = new MacAddress(controller.Mac),
				DeviceName       = GetPropertyValue(NameProperty),
				AddressIp        = new IpAddress(GetPropertyValue(IpAddressProperty)),
				IpSubNetMask     = new IpAddress(GetPropertyValue(SubnetMaskProperty))
			});
			_saveSent = true;
		}

		internal virtual void UpdateFromDeviceInfoMessage(ENetDeviceInfo deviceInfo)
		{
			// The first device info after a save answers it: the edits sent end, and the values
			// the controller reports are taken (an address it did not take reads back as its own).
			// The name's edit ends last: its Changed shows the live name, and an edit made after
			// that must not be ended too.
			if (_saveSent)
			{
				_saveSent = false;
				SetPropertyDirtyFlag(IpAddressProperty, false);
				SetPropertyDirtyFlag(SubnetMaskProperty, false);
				SetPropertyDirtyFlag(NameProperty, false);
			}

			SetPropertyValueInternal(NameProperty, deviceInfo.DeviceName);
			SetPropertyValueInternal(IpAddressProperty, deviceInfo.AddressIpSender.ManagedAddress);
			SetPropertyValueInternal(SubnetMaskProperty, deviceInfo.IpSubNetMaskSender.ManagedAddress);
			SetPropertyValueInternal(MacAddressProperty, deviceInfo.AddressMacSender.PhysicalAddress);
			SetPropertyValueInternal(ConnectedToIpAddressProperty, deviceInfo.AddressIpConnectedTo.ManagedAddress);
			SetPropertyValueInternal(ConnectedToMacAddressProperty, deviceInfo.AddressMacConnectedTo.PhysicalAddress);
			SetPropertyValueInternal(SoftwareVersionProperty, deviceInfo.VersionSoftware);
			SetPropertyValueInternal(HardwareVersionProperty, deviceInfo.VersionHardware);
			SetPropertyValueInternal(HardwareTypeProperty, deviceInfo.DeviceTypeSender);
			SetPropertyValueInternal(DeviceGroupIdProperty, deviceInfo.DeviceGroupId);
		}
	}
}
