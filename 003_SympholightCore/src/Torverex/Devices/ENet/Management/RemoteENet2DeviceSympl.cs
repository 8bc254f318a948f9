using Torverex.Contracts.Internal.Devices;
using Torverex.Devices.ENet.Protocol;

namespace Torverex.Devices.ENet.Management
{
	/// <summary>
	/// An ENet2 controller of the Sympl family: a controller whose hardware type tells the model.
	/// </summary>
	public class RemoteENet2DeviceSympl : RemoteENet2Controller
	{
		public RemoteENet2DeviceSympl(LocalENet2Device localDevice, ENetDeviceInfo deviceInfo, StringPropertyDescriptor nameProperty, int hardwareType)
			: base(localDevice, deviceInfo, new ENet2DeviceConfigurationSympl(deviceInfo, nameProperty))
		{
			HardwareType = hardwareType;
		}

		public int HardwareType { get; }
	}
}
