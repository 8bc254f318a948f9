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
	/// An absolute input instance (rotary or switch) of a DALI-2 input device.
	/// </summary>
	public class LiveDaliInputAbsolute : LiveDaliInputInstance, ILiveDaliInputAbsolute
	{
		public LiveDaliInputAbsolute(DevicesManager devicesManager, ILiveDaliDevice parentLiveDevice, DaliDeviceAddress realDeviceAddress, IDaliLineEngine lineEngine,
			ISystemDeviceType type, StringPropertyDescriptor statusProperty, bool isCollisionDetected)
			: base(devicesManager, parentLiveDevice, realDeviceAddress, lineEngine, type, statusProperty, isCollisionDetected)
		{
		}

		public DaliStdInputAbsoluteMode Mode { get; private set; }

		public double DeadtimeTimer { get; private set; }

		public int ReportTimer { get; private set; }

		public void SetMode(DaliStdInputAbsoluteMode mode) => Mode = mode;

		public void SetDeadtimeTimer(double seconds) => DeadtimeTimer = seconds;

		public void SetReportTimer(int seconds) => ReportTimer = seconds;
	}
}
