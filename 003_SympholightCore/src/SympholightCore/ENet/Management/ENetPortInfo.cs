using A;
using Torverex.Contracts.Internal.Controllers.Temperature;
using Torverex.Devices.ENet.Management;
using Torverex.Devices.ENet.Protocol;

namespace SympholightCore.ENet.Management
{
	/// <summary>
	/// The ENet manager's record of one open ENet port: the port with this program's local ENet2
	/// endpoint on it. Only the port with the lowest address of a subnet announces this instance
	/// and takes the devices it finds; the others stay quiet, so that each device is found once.
	/// </summary>
	internal sealed class ENetPortInfo : LocalSympholightENet2Device
	{
		public ENetPortInfo(ENetPort port, bool lowestIpInSubnet, VersionNo softwareVersion, VersionNo hardwareVersion, IENetSympholightDataProvider dataProvider,
			IControllerTemperatureProvider calibrationProvider, IInstanceSelectedEventSource instanceSelectedEventSource, ENetDeviceType deviceType)
			: base(port, lowestIpInSubnet, hardwareVersion, softwareVersion, dataProvider, calibrationProvider, instanceSelectedEventSource, deviceType)
		{
		}

		public void Start()
		{
			ActivateSympholight();
		}

		public void Stop()
		{
			DeactivateSympholight();
		}
	}
}
