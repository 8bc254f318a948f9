using System.Net.NetworkInformation;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.DeviceManagement;
using Torverex.Devices.ENet.Management;

namespace Torverex.Devices.Interfaces.Protocols.ENet.Management
{
	/// <summary>
	/// A controller of the first ENet generation, known by its hardware address.
	/// </summary>
	public class LiveENet1Interface : LiveENetInterface<PhysicalAddress>
	{
		public LiveENet1Interface(DevicesManager devicesManager, RemoteENet1Device device)
			: base(devicesManager, device, LiveDeviceType.ENet1)
		{
			Identifier = device.Mac;
			SetDevice(device);
		}

		public void SetDevice(RemoteENet1Device device)
		{
			SetRemoteDevice(device);
		}

		public override bool Represents(RemoteENetDevice device)
		{
			return device is RemoteENet1Device && device.Mac.Equals(Identifier);
		}
	}
}
