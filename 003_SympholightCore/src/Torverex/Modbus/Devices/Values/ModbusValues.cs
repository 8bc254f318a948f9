using System.Collections.Generic;
using System.Linq;

namespace Torverex.Modbus.Devices.Values
{
	/// <summary>
	/// The values of a device, in the order of its config.
	/// </summary>
	public sealed class ModbusValues
	{
		internal ModbusValues(IReadOnlyList<IModbusValue> values)
		{
			Values = values;
		}

		public IReadOnlyList<IModbusValue> Values { get; }

		public IModbusValue GetValueByIdentifier(string identifier)
		{
			return Values.FirstOrDefault(v => v.Identifier == identifier);
		}
	}
}
