using System;

namespace Torverex.Devices.ENet.Management
{
	/// <summary>
	/// A remote device was discovered on or lost from an ENet port.
	/// </summary>
	public class ENetPortDiscoveryEventArgs : EventArgs
	{
		public ENetPortDiscoveryEventArgs(ENetDiscoveryEvent discoveryEvent, RemoteENetDevice device)
		{
			Event  = discoveryEvent;
			Device = device;
		}

		public ENetDiscoveryEvent Event { get; }

		public RemoteENetDevice Device { get; }
	}
}
