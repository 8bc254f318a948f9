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
	/// An occupancy sensor instance of a DALI-2 input device: its timers and which events it
	/// sends.
	/// </summary>
	public class LiveDaliInputOccupancySensor : LiveDaliInputInstance, ILiveDaliInputOccupancySensor
	{
		public LiveDaliInputOccupancySensor(DevicesManager devicesManager, ILiveDaliDevice parentLiveDevice, DaliDeviceAddress realDeviceAddress, IDaliLineEngine lineEngine,
			ISystemDeviceType type, StringPropertyDescriptor statusProperty, bool isCollisionDetected)
			: base(devicesManager, parentLiveDevice, realDeviceAddress, lineEngine, type, statusProperty, isCollisionDetected)
		{
		}

		public double DeadtimeTimer { get; private set; }

		public int ReportTimer { get; private set; }

		public int HoldTimer { get; private set; }

		public bool IsOccupiedEventEnabled { get; private set; }

		public bool IsVacantEventEnabled { get; private set; }

		public bool IsRepeatEventEnabled { get; private set; }

		public bool IsMovementEventEnabled { get; private set; }

		public bool IsNoMovementEventEnabled { get; private set; }

		public void SetDeadtimeTimer(double seconds) => DeadtimeTimer = seconds;

		public void SetReportTimer(int seconds) => ReportTimer = seconds;

		public void SetHoldTimer(int seconds) => HoldTimer = seconds;

		public void SetEnableOccupiedEvent(bool enable) => IsOccupiedEventEnabled = enable;

		public void SetEnableVacantEvent(bool enable) => IsVacantEventEnabled = enable;

		public void SetEnableRepeatEvent(bool enable) => IsRepeatEventEnabled = enable;

		public void SetEnableMovementEvent(bool enable) => IsMovementEventEnabled = enable;

		public void SetEnableNoMovementEvent(bool enable) => IsNoMovementEventEnabled = enable;
	}
}
