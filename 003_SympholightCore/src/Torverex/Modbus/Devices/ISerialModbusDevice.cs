using System;

namespace Torverex.Modbus.Devices
{
	/// <summary>
	/// A Modbus RTU slave on a serial line: the frames for it are handed out to be sent, the
	/// bytes received from the line are handed in.
	/// </summary>
	public interface ISerialModbusDevice : IModbusDevice
	{
		/// <summary>
		/// The slave address on the line.
		/// </summary>
		byte BusId { get; set; }

		/// <summary>
		/// The device of the serial line.
		/// </summary>
		Guid SerialBusId { get; set; }

		event EventHandler<DataFameEventArgs> SendDataFrameToDevice;

		void ReceiveDataFrameFromDevice(byte[] data);
	}
}
