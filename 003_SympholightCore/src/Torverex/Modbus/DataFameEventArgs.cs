using System;

namespace Torverex.Modbus
{
	/// <summary>
	/// A frame a Modbus device wants sent to the line.
	/// </summary>
	public sealed class DataFameEventArgs : EventArgs
	{
		public DataFameEventArgs(byte[] dataFrameBytes)
		{
			DataFrameBytes = dataFrameBytes;
		}

		public byte[] DataFrameBytes { get; }
	}
}
