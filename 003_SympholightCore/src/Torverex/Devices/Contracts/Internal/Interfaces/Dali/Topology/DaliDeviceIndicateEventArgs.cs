using System;
using Torverex.Devices.Interfaces.Dali.Topology;

namespace Torverex.Devices.Contracts.Internal.Interfaces.Dali.Topology
{
	/// <summary>
	/// A DALI device (or an instance of an input device) indicates itself: IndicateValue is the
	/// intensity to show it with, 0 when it stops.
	/// </summary>
	public sealed class DaliDeviceIndicateEventArgs : EventArgs
	{
		public DaliDeviceIndicateEventArgs(uint indicateValue, DaliDeviceAddress address)
		{
			IndicateValue = indicateValue;
			Address = address;
		}

		public uint IndicateValue { get; }

		public DaliDeviceAddress Address { get; }
	}
}
