using System;
using Torverex.Contracts.Internal.Common;
using Torverex.Devices.Contracts.Internal.Interfaces.RemoteControl;

namespace Torverex.Devices.Contracts.Internal.Interfaces.Protocols.ENet.Management
{
	/// <summary>
	/// The remote-control clients of the other Sympholight instances found on the network, one per
	/// instance; the events of every client are raised here with the client as value.
	/// </summary>
	public interface IRemoteInstanceManager
	{
		event EventHandler<ValueEventArgs<IRemoteControlClient>> LoginFailed;

		event EventHandler<ValueEventArgs<IRemoteControlClient>> LoginSucceeded;

		event EventHandler<ValueEventArgs<IRemoteControlClient>> ShareLicenseChanged;

		/// <summary>
		/// The client of the instance shown by <paramref name="liveDevice"/>, or null when the
		/// device is no Sympholight instance.
		/// </summary>
		IRemoteControlClient GetRemoteControl(Torverex.Devices.DeviceManagement.LiveDevice liveDevice);

		IRemoteControlClient GetRemoteControl(Torverex.Devices.Contracts.Internal.DeviceManagement.ILiveDevice liveDevice);
	}
}
