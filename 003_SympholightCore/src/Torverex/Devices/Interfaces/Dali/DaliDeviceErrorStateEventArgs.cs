using System;
using Torverex.Devices.Interfaces.Dali.Topology;

namespace Torverex.Devices.Interfaces.Dali
{
	/// <summary>
	/// A DALI device reported an error.
	/// </summary>
	public sealed class DaliDeviceErrorStateEventArgs : DaliDeviceStateEventArgs
	{
		public enum DeviceStateErrorType
		{
			None,
			LampFailure,
			BatteryError,
			BatteryFullyDischarged,
			CouldNotAssignShortAddress
		}

		public DaliDeviceErrorStateEventArgs(DeviceStateErrorType errorState, Guid deviceId, DaliDeviceAddress address)
			: base(DeviceStateType.ErrorState, deviceId, address)
		{
			ErrorState = errorState;
		}

		public DeviceStateErrorType ErrorState { get; }
	}
}
