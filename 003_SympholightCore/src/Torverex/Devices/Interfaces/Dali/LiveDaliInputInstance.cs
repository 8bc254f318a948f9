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
	/// One instance of a DALI-2 input device, with the settings the line read from it.
	/// </summary>
	public class LiveDaliInputInstance : LiveDaliDevice, ILiveDaliInputInstance
	{
		public LiveDaliInputInstance(DevicesManager devicesManager, ILiveDaliDevice parentLiveDevice, DaliDeviceAddress realDeviceAddress, IDaliLineEngine lineEngine,
			ISystemDeviceType type, StringPropertyDescriptor statusProperty, bool isCollisionDetected)
			: base(devicesManager, parentLiveDevice, realDeviceAddress, lineEngine, type, statusProperty, isCollisionDetected)
		{
		}

		public int ValuePollRateInSeconds { get; private set; }

		public int Resolution { get; private set; }

		public int EventFilter { get; private set; }

		public int EventPriority { get; private set; }

		public void SetValuePollRateInSeconds(int seconds) => ValuePollRateInSeconds = seconds;

		public void SetResolution(int resolution) => Resolution = resolution;

		public void SetEventFilter(int eventFilter) => EventFilter = eventFilter;

		public void SetEventPriority(int eventPriority) => EventPriority = eventPriority;
	}
}
