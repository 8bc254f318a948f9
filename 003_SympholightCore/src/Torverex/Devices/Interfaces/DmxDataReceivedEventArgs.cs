using System;

namespace Torverex.Devices.Interfaces
{
	/// <summary>
	/// A DMX frame came in on a DMX port of a device; the first ValidLength slots of Data hold it.
	/// </summary>
	public class DmxDataReceivedEventArgs : EventArgs
	{
		public DmxDataReceivedEventArgs(int portIndex, byte startByte, byte[] data, int validLength)
		{
			PortIndex   = portIndex;
			StartByte   = startByte;
			Data        = data;
			ValidLength = validLength;
		}

		public int PortIndex { get; }

		public byte StartByte { get; }

		public byte[] Data { get; }

		public int ValidLength { get; }
	}
}
