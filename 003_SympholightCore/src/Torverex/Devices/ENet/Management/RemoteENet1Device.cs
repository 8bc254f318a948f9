using System.Net;
using System.Net.NetworkInformation;
using Torverex.Base.Devices;
using Torverex.Devices.ENet.Protocol;

namespace Torverex.Devices.ENet.Management
{
	/// <summary>
	/// A device of the first ENet generation, known by its hardware address. It takes no ENet2
	/// messages.
	/// </summary>
	public class RemoteENet1Device : RemoteENetDevice
	{
		public RemoteENet1Device(LocalENet2Device discoveryDevice, ENetDeviceType deviceType, PhysicalAddress mac, IPAddress ipAddress, DeviceConfiguration deviceConfiguration)
			: base(discoveryDevice, deviceType, mac, ipAddress, deviceConfiguration)
		{
		}

		public override bool IsTargetOf(ENetDeviceInfo message)
		{
			return false;
		}

		public override void HandleENet2Message(IENet2Message msg)
		{
		}

		protected override void Disconnect()
		{
		}
	}
}
