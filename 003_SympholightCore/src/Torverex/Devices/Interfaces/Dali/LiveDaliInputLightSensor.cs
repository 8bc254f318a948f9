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
	/// A light sensor instance of a DALI-2 input device: its timers and hysteresis.
	/// </summary>
	public class LiveDaliInputLightSensor : LiveDaliInputInstance, ILiveDaliInputLightSensor
	{
		public LiveDaliInputLightSensor(DevicesManager devicesManager, ILiveDaliDevice parentLiveDevice, DaliDeviceAddress realDeviceAddress, IDaliLineEngine lineEngine,
			ISystemDeviceType type, StringPropertyDescriptor statusProperty, bool isCollisionDetected)
			: base(devicesManager, parentLiveDevice, realDeviceAddress, lineEngine, type, statusProperty, isCollisionDetected)
		{
		}

		public double DeadtimeTimer { get; private set; }

		public int ReportTimer { get; private set; }

		public int Hysteresis { get; private set; }

		public int HysteresisMin { get; private set; }

		public void SetDeadtimeTimer(double seconds) => DeadtimeTimer = seconds;

		public void SetReportTimer(int seconds) => ReportTimer = seconds;

		public void SetHysteresis(int percent) => Hysteresis = percent;

		public void SetHysteresisMin(int lux) => HysteresisMin = lux;
	}
}
