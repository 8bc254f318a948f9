using System;
using System.Net;
using System.Net.NetworkInformation;

namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// The device another device is connected to (reached through) changed.
	/// </summary>
	public class ENetDeviceConnectedToChangedEventArgs : EventArgs
	{
		public ENetDeviceConnectedToChangedEventArgs(IPAddress oldConnectedTo, IPAddress newConnectedTo, PhysicalAddress mac)
		{
			OldConnectedTo = oldConnectedTo;
			NewConnectedTo = newConnectedTo;
			Mac            = mac;
		}

		public IPAddress OldConnectedTo { get; }

		public IPAddress NewConnectedTo { get; }

		public PhysicalAddress Mac { get; }
	}
}
