using System;

namespace Torverex.Devices.Interfaces.Serial
{
	/// <summary>
	/// Bytes received on a serial port of a device.
	/// </summary>
	public sealed class SerialDataReceivedEventArgs : EventArgs
	{
		public SerialDataReceivedEventArgs(int port, byte[] buffer)
		{
			Port = port;
			Buffer = buffer;
		}

		public int Port { get; }

		public byte[] Buffer { get; }
	}
}
