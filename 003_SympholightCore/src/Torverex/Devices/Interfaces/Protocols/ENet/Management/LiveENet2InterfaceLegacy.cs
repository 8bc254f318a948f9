using System.Net.NetworkInformation;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.DeviceManagement;
using Torverex.Devices.ENet.Management;

namespace Torverex.Devices.Interfaces.Protocols.ENet.Management
{
	/// <summary>
	/// An ENet2 controller, known by its hardware address. It sends DMX frames to its ports and
	/// can be made to blink.
	/// </summary>
	public class LiveENet2InterfaceLegacy : LiveENetInterface<PhysicalAddress>
	{
		public LiveENet2InterfaceLegacy(DevicesManager devicesManager, RemoteENet2DeviceLegacy device)
			: base(devicesManager, device, LiveDeviceType.ENet2Legacy)
		{
			Identifier = device.Mac;
			SetDevice(device);
		}

		public RemoteENet2DeviceLegacy RemoteDevice => Device as RemoteENet2DeviceLegacy;

		public void SetDevice(RemoteENet2DeviceLegacy device)
		{
			SetRemoteDevice(device);
		}

		public override bool Represents(RemoteENetDevice device)
		{
			return device is RemoteENet2DeviceLegacy && device.Mac.Equals(Identifier);
		}

		/// <summary>
		/// Sends one DMX frame to a DMX port of the controller; false while it is offline.
		/// </summary>
		public bool SendDmxFrame(int port, byte startByte, byte[] data, uint frameId)
		{
			var device = RemoteDevice;
			if (device == null || !device.Available || !device.CanUseIp)
				return false;

			device.SendDmxFrame(port, startByte, data, frameId);
			return true;
		}

	}
}
