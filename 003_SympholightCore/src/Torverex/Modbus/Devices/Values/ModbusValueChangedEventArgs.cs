using System;

namespace Torverex.Modbus.Devices.Values
{
	internal sealed class ModbusValueChangedEventArgs : EventArgs, IModbusValueChangedEventArgs
	{
		public ModbusValueChangedEventArgs(IModbusValue modbusValueObject)
		{
			ModbusValueObject = modbusValueObject;
		}

		public IModbusValue ModbusValueObject { get; }
	}
}
