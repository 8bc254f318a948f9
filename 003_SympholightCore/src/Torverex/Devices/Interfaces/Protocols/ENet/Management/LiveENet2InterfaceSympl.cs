using System.Net.NetworkInformation;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.DeviceManagement;
using Torverex.Devices.ENet.Management;

namespace Torverex.Devices.Interfaces.Protocols.ENet.Management
{
	/// <summary>
	/// An ENet2 controller of the Sympl family, known by its hardware address.
	/// </summary>
	public class LiveENet2InterfaceSympl : LiveENetInterface<PhysicalAddress>
	{
		public LiveENet2InterfaceSympl(DevicesManager devicesManager, RemoteENet2DeviceSympl device)
			: base(devicesManager, device, LiveDeviceType.ENet2Sympl)
		{
			Identifier   = device.Mac;
			HardwareType = device.HardwareType;
			SetDevice(device);
		}

		/// <summary>
		/// The model of the controller within its family.
		/// </summary>
		public int HardwareType { get; }

		public void SetDevice(RemoteENet2DeviceSympl device)
		{
			SetRemoteDevice(device);
		}

		public override bool Represents(RemoteENetDevice device)
		{
			return device is RemoteENet2DeviceSympl && device.Mac.Equals(Identifier);
		}
	}
}
