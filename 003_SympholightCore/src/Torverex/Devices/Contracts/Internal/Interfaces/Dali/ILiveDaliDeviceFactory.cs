using Torverex.Contracts.Internal.Devices;
using Torverex.Devices.Contracts.Internal.Configuration.Types;
using Torverex.Devices.Contracts.Internal.Dali.Engine;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Interfaces.Dali.Topology;

namespace Torverex.Devices.Contracts.Internal.Interfaces.Dali
{
	/// <summary>
	/// Makes the live device for a device a DALI line reported, after its system device type.
	/// </summary>
	public interface ILiveDaliDeviceFactory
	{
		ILiveDaliDevice Create(IDevicesManager devicesManager, ILiveDaliDevice parentLiveDevice, DaliDeviceAddress realDeviceAddress,
			IDaliLineEngine lineEngine, ISystemDeviceType systemDeviceType, StringPropertyDescriptor statusProperty, bool isCollisionDetected);
	}
}
