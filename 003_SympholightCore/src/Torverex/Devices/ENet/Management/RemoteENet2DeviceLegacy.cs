using Torverex.Contracts.Internal.Devices;
using Torverex.Devices.ENet.Protocol;

namespace Torverex.Devices.ENet.Management
{
	/// <summary>
	/// An ENet2 controller of the older kind (not of the Sympl family).
	/// </summary>
	public class RemoteENet2DeviceLegacy : RemoteENet2Controller
	{
		public RemoteENet2DeviceLegacy(LocalENet2Device localDevice, ENetDeviceInfo deviceInfo, StringPropertyDescriptor nameProperty)
			: base(localDevice, deviceInfo, new ENet2DeviceConfigurationLegacy(deviceInfo, nameProperty))
		{
		}
	}
}
