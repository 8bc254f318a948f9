using System;

namespace Torverex.Devices.Contracts.Internal.Interfaces.EBus
{
	/// <summary>
	/// An event of an eBus endpoint with the raw value it sent: the key code of a key pressed or
	/// released, the jog position (bits 0-6, bit 7 the direction) or an infrared command.
	/// </summary>
	public class EBusEndpointEventArgs : EventArgs
	{
		public EBusEndpointEventArgs(uint data)
		{
			Data = data;
		}

		public uint Data { get; }
	}
}
