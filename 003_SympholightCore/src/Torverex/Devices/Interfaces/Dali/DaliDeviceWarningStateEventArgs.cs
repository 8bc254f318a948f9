using System;
using Torverex.Devices.Interfaces.Dali.Topology;

namespace Torverex.Devices.Interfaces.Dali
{
	/// <summary>
	/// A DALI device reported a warning.
	/// </summary>
	public sealed class DaliDeviceWarningStateEventArgs : DaliDeviceStateEventArgs
	{
		public enum DeviceStateWarningType
		{
			None,
			ParameterOutsideRange
		}

		public DaliDeviceWarningStateEventArgs(DeviceStateWarningType warningState, Guid deviceId, DaliDeviceAddress address)
			: base(DeviceStateType.WarningState, deviceId, address)
		{
			WarningState = warningState;
		}

		public DeviceStateWarningType WarningState { get; }
	}
}
