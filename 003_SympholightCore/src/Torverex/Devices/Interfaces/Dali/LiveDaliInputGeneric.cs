using Torverex.Contracts.Internal.Devices;
using Torverex.Devices.Contracts.Internal.Configuration.Types;
using Torverex.Devices.Contracts.Internal.Dali.Engine;
using Torverex.Devices.Contracts.Internal.Interfaces.Dali;
using Torverex.Devices.Contracts.Internal.Interfaces.Dali.Model;
using Torverex.Devices.DeviceManagement;
using Torverex.Devices.Interfaces.Dali.Topology;

namespace Torverex.Devices.Interfaces.Dali
{
	/// <summary>
	/// A generic instance of a DALI-2 input device.
	/// </summary>
	public class LiveDaliInputGeneric : LiveDaliInputInstance, ILiveDaliInputGeneric
	{
		public LiveDaliInputGeneric(DevicesManager devicesManager, ILiveDaliDevice parentLiveDevice, DaliDeviceAddress realDeviceAddress, IDaliLineEngine lineEngine,
			ISystemDeviceType type, StringPropertyDescriptor statusProperty, bool isCollisionDetected)
			: base(devicesManager, parentLiveDevice, realDeviceAddress, lineEngine, type, statusProperty, isCollisionDetected)
		{
		}
	}
}
