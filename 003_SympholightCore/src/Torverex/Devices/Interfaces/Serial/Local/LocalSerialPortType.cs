using System;
using System.IO.Ports;
using System.Linq;
using Torverex.Devices.Configuration;

namespace Torverex.Devices.Interfaces.Serial.Local
{
	/// <summary>
	/// The system device type of a serial port of this machine, and the names of the serial ports
	/// the machine has.
	/// </summary>
	public static class LocalSerialPortType
	{
		public static readonly SystemDeviceType LocalSerialPort = new SystemDeviceType("Torverex", null, "Local serial port", null, nameof(LocalSerialPort), false, null, null);

		/// <summary>
		/// The names of this machine's serial ports, sorted; none where they cannot be listed.
		/// </summary>
		public static string[] GetSerialPortNames()
		{
			try
			{
				return SerialPort.GetPortNames().Distinct().OrderBy(name => name, StringComparer.OrdinalIgnoreCase).ToArray();
			}
			catch (Exception)
			{
				return new string[0];
			}
		}
	}
}
