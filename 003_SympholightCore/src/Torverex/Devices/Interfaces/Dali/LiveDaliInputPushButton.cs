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
	/// A push button instance of a DALI-2 input device: its timers and which button events it
	/// sends.
	/// </summary>
	public class LiveDaliInputPushButton : LiveDaliInputInstance, ILiveDaliInputPushButton
	{
		public LiveDaliInputPushButton(DevicesManager devicesManager, ILiveDaliDevice parentLiveDevice, DaliDeviceAddress realDeviceAddress, IDaliLineEngine lineEngine,
			ISystemDeviceType type, StringPropertyDescriptor statusProperty, bool isCollisionDetected)
			: base(devicesManager, parentLiveDevice, realDeviceAddress, lineEngine, type, statusProperty, isCollisionDetected)
		{
		}

		public int ShortTimer { get; private set; }

		public int DoubleTimer { get; private set; }

		public int RepeatTimer { get; private set; }

		public int StuckTimer { get; private set; }

		public bool IsButtonReleasedEventEnabled { get; private set; }

		public bool IsButtonPressedEventEnabled { get; private set; }

		public bool IsShortPressEventEnabled { get; private set; }

		public bool IsDoublePressEventEnabled { get; private set; }

		public bool IsLongPressStartEventEnabled { get; private set; }

		public bool IsLongPressRepeatEventEnabled { get; private set; }

		public bool IsLongPressStopEventEnabled { get; private set; }

		public bool IsButtonStuckFreeEventEnabled { get; private set; }

		public void SetShortTimer(int milliseconds) => ShortTimer = milliseconds;

		public void SetDoubleTimer(int milliseconds) => DoubleTimer = milliseconds;

		public void SetRepeatTimer(int milliseconds) => RepeatTimer = milliseconds;

		public void SetStuckTimer(int seconds) => StuckTimer = seconds;

		public void SetEnableButtonReleasedEvent(bool enable) => IsButtonReleasedEventEnabled = enable;

		public void SetEnableButtonPressedEvent(bool enable) => IsButtonPressedEventEnabled = enable;

		public void SetEnableShortPressEvent(bool enable) => IsShortPressEventEnabled = enable;

		public void SetEnableDoublePressEvent(bool enable) => IsDoublePressEventEnabled = enable;

		public void SetEnableLongPressStartEvent(bool enable) => IsLongPressStartEventEnabled = enable;

		public void SetEnableLongPressRepeatEvent(bool enable) => IsLongPressRepeatEventEnabled = enable;

		public void SetEnableLongPressStopEvent(bool enable) => IsLongPressStopEventEnabled = enable;

		public void SetEnableButtonStuckFreeEvent(bool enable) => IsButtonStuckFreeEventEnabled = enable;
	}
}
