using System;
using Torverex.Devices.Interfaces;
using Torverex.Devices.Interfaces.Serial;

namespace Torverex.Devices.Contracts.Internal.Interfaces.Serial
{
	/// <summary>
	/// The serial (RS-232/RS-485) ports of a device.
	/// </summary>
	public interface ISerialInterface : IFunctionalInterface
	{
		event EventHandler<SerialDataReceivedEventArgs> DataReceived;

		/// <summary>
		/// Sends bytes on a port. The transfer parameters (the callers pass 20, 256 and 0) are
		/// settings of the controller's serial port that the network protocol does not carry.
		/// </summary>
		void SendData(int port, byte[] data, uint parameter1, uint parameter2, uint parameter3);
	}
}
