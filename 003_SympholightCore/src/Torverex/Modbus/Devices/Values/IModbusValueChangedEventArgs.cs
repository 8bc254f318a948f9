namespace Torverex.Modbus.Devices.Values
{
	/// <summary>
	/// A value of a Modbus device was read with a new content.
	/// </summary>
	public interface IModbusValueChangedEventArgs
	{
		IModbusValue ModbusValueObject { get; }
	}
}
