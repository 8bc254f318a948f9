using Torverex.Devices.Configuration;

namespace Torverex.Devices.Interfaces.TorveRex.Topology
{
	/// <summary>
	/// The device type of the Torverex ToGo USB device (a USB module device); system models before
	/// version 7 stored it as "TorverexToGoUsbDevice" of manufacturer "TORVEREX".
	/// </summary>
	public sealed class ProtocolTorverexToGoUsbDeviceModuleDevice : SystemDeviceType
	{
		public ProtocolTorverexToGoUsbDeviceModuleDevice()
			: base("TORVEREX", null, null, null, nameof(ProtocolTorverexToGoUsbDeviceModuleDevice), false, null, null)
		{
		}
	}
}
