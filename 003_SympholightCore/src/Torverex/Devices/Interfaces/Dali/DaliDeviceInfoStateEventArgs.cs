using System;
using Torverex.Devices.Interfaces.Dali.Topology;

namespace Torverex.Devices.Interfaces.Dali
{
	/// <summary>
	/// A DALI device came online, was lost or answers as a slave.
	/// </summary>
	public sealed class DaliDeviceInfoStateEventArgs : DaliDeviceStateEventArgs
	{
		public enum DeviceStateConnectionType
		{
			None,
			DeviceOnline,
			DeviceLost,
			DeviceSlave
		}

		public DaliDeviceInfoStateEventArgs(DeviceStateConnectionType connectionState, Guid deviceId, DaliDeviceAddress address)
			: base(DeviceStateType.InfoState, deviceId, address)
		{
			ConnectionState = connectionState;
		}

		public DeviceStateConnectionType ConnectionState { get; }
	}
}
