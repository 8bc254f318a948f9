using System.Net;
using System.Net.NetworkInformation;
using Torverex.Base.Devices;
using Torverex.Contracts.Internal.Devices;

namespace Torverex.Devices.ENet.Management
{
	/// <summary>
	/// Configuration of a device of the first ENet generation.
	/// </summary>
	public sealed class ENet1DeviceConfiguration : DeviceConfiguration
	{
		public static readonly PropertyDescriptor<IPAddress> IpAddressProperty = new PropertyDescriptor<IPAddress>("IpAddress", PropertyAccess.ReadOnly, false, "{0}", IPAddress.None);
		public static readonly PropertyDescriptor<PhysicalAddress> MacAddressProperty = new PropertyDescriptor<PhysicalAddress>("MacAddress", PropertyAccess.ReadOnly, false, "{0}", PhysicalAddress.None);
		public static readonly PropertyDescriptor<string> SoftwareVersionProperty = new PropertyDescriptor<string>("SoftwareVersion", PropertyAccess.ReadOnly, false, "{0}", null);

		public ENet1DeviceConfiguration(StringPropertyDescriptor nameProperty, string name, IPAddress ipAddress, PhysicalAddress macAddress, string softwareVersion)
			: base(nameProperty)
		{
			RegisterProperty(NameProperty);
			RegisterProperty(IpAddressProperty);
			RegisterProperty(MacAddressProperty);
			RegisterProperty(SoftwareVersionProperty);
			SetPropertyValueInternal(NameProperty, name);
			SetPropertyValueInternal(IpAddressProperty, ipAddress);
			SetPropertyValueInternal(MacAddressProperty, macAddress);
			SetPropertyValueInternal(SoftwareVersionProperty, softwareVersion);
		}
	}
}
