using System;
using Torverex.Devices.Interfaces.Dali.Topology;

namespace Torverex.Devices.Interfaces.Dali
{
	/// <summary>
	/// A DALI device reported a change of its state: connection (info), a warning or an error.
	/// </summary>
	public abstract class DaliDeviceStateEventArgs : EventArgs
	{
		public enum DeviceStateType
		{
			None,
			InfoState,
			WarningState,
			ErrorState,
			Info = InfoState,
			Warning = WarningState,
			Error = ErrorState
		}

		protected DaliDeviceStateEventArgs(DeviceStateType state, Guid deviceId, DaliDeviceAddress address)
		{
			State = state;
			DeviceId = deviceId;
			Address = address;
		}

		public DeviceStateType State { get; }

		/// <summary>
		/// The device of the system model (Guid.Empty when the device is not in the show).
		/// </summary>
		public Guid DeviceId { get; }

		public DaliDeviceAddress Address { get; }
	}
}
