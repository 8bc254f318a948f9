using System;
using Torverex.Devices.Interfaces;

namespace Torverex.Devices.Contracts.Internal.Interfaces.Dmx
{
	/// <summary>
	/// The DMX ports of a device: the frames that come in on them.
	/// </summary>
	public interface IDmxInterface : IFunctionalInterface
	{
		event EventHandler<DmxDataReceivedEventArgs> DmxDataReceived;
	}
}
