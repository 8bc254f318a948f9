using System;

namespace Torverex.Devices.Contracts.Internal.Interfaces.Protocols.ENet.Management
{
	/// <summary>
	/// Another Sympholight instance found on the network through ENet 2, with the state of the
	/// controllers of its show as it reports them.
	/// </summary>
	public interface ILiveENet2InterfaceSympholight : IManagedENetInterface
	{
		Guid Identifier { get; }

		bool IsMuted { get; }

		int ControllersInShow { get; }

		int ConnectedControllers { get; }

		/// <summary>
		/// True for the entry that stands for this instance itself.
		/// </summary>
		bool IsSelf { get; }

		System.Collections.Generic.IEnumerable<System.Net.IPAddress> AlternativeIpAddresses { get; }

		event EventHandler<Torverex.Base.Utils.ValueChangedEventArgs<string>> DeviceNameChanged;

		event EventHandler DeviceNotificationOccurred;

		event EventHandler<Torverex.Base.Utils.ValueChangedEventArgs<Tuple<int, int, bool>>> DeviceStatusChanged;
	}
}
