using Torverex.Contracts.Internal.Devices;
using Torverex.Devices.Contracts.Internal.Configuration.Types;
using Torverex.Devices.Contracts.Internal.Dali.Engine;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Interfaces.Dali;
using Torverex.Devices.DeviceManagement;
using Torverex.Devices.Interfaces.Dali.Topology;

namespace Torverex.Devices.Interfaces.Dali
{
	/// <summary>
	/// Makes the live device of a device a DALI line reported, after its system device type: a
	/// ballast, a DALI-2 input device or one of its instances (push button, absolute input,
	/// occupancy or light sensor, generic), or an input device of the manufacturer's protocol.
	/// </summary>
	public sealed class LiveDaliDeviceFactory : ILiveDaliDeviceFactory
	{
		public ILiveDaliDevice Create(IDevicesManager devicesManager, ILiveDaliDevice parentLiveDevice, DaliDeviceAddress realDeviceAddress,
			IDaliLineEngine lineEngine, ISystemDeviceType systemDeviceType, StringPropertyDescriptor statusProperty, bool isCollisionDetected)
		{
			var manager = devicesManager as DevicesManager;
			if (systemDeviceType == DaliBallastType.DaliBallast)
				return new LiveDaliBallast(manager, parentLiveDevice, realDeviceAddress, lineEngine, systemDeviceType, statusProperty, isCollisionDetected);
			if (systemDeviceType == DaliStdInputTypes.DaliStdInputGeneric)
				return new LiveDaliInputGeneric(manager, parentLiveDevice, realDeviceAddress, lineEngine, systemDeviceType, statusProperty, isCollisionDetected);
			if (systemDeviceType == DaliStdInputTypes.DaliStdInputPushButton)
				return new LiveDaliInputPushButton(manager, parentLiveDevice, realDeviceAddress, lineEngine, systemDeviceType, statusProperty, isCollisionDetected);
			if (systemDeviceType == DaliStdInputTypes.DaliStdInputAbsolute)
				return new LiveDaliInputAbsolute(manager, parentLiveDevice, realDeviceAddress, lineEngine, systemDeviceType, statusProperty, isCollisionDetected);
			if (systemDeviceType == DaliStdInputTypes.DaliStdInputOccupancySensor)
				return new LiveDaliInputOccupancySensor(manager, parentLiveDevice, realDeviceAddress, lineEngine, systemDeviceType, statusProperty, isCollisionDetected);
			if (systemDeviceType == DaliStdInputTypes.DaliStdInputLightSensor)
				return new LiveDaliInputLightSensor(manager, parentLiveDevice, realDeviceAddress, lineEngine, systemDeviceType, statusProperty, isCollisionDetected);
			if (systemDeviceType == DaliStdInputTypes.DaliStdInputDevice || DaliOsmInputTypes.IsDaliOsmInputDeviceType(systemDeviceType))
				return new LiveDaliInputDevice(manager, parentLiveDevice, realDeviceAddress, lineEngine, systemDeviceType, statusProperty, isCollisionDetected);
			return new LiveDaliDevice(manager, parentLiveDevice, realDeviceAddress, lineEngine, systemDeviceType, statusProperty, isCollisionDetected);
		}
	}
}
