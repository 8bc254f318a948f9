using System;

namespace Torverex.Modbus
{
	/// <summary>
	/// Hands out Modbus managers and takes them back.
	/// </summary>
	public static class ModbusManagerFactory
	{
		public static IModbusManager GetModbusManager()
		{
			return new ModbusManager();
		}

		public static void DisposeModbusManager(ref IModbusManager modbusManager)
		{
			(modbusManager as IDisposable)?.Dispose();
			modbusManager = null;
		}
	}
}
