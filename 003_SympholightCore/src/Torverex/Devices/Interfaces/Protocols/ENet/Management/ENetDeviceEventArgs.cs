using System;
using Torverex.Devices.Contracts.Internal.Interfaces.Protocols.ENet.Management;

namespace Torverex.Devices.Interfaces.Protocols.ENet.Management
{
	/// <summary>
	/// An ENet controller was found or lost.
	/// </summary>
	public class ENetDeviceEventArgs : EventArgs
	{
		public ENetDeviceEventArgs(IManagedENetInterface device)
		{
			Device = device;
		}

		public IManagedENetInterface Device { get; }
	}
}
