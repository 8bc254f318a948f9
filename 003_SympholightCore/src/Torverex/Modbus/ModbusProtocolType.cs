namespace Torverex.Modbus
{
	/// <summary>
	/// How a Modbus device is reached: RTU on a serial line of a controller. OnSyn485, that line
	/// being the RS-485 line of a serial node, names the same value: the program makes every
	/// Modbus device Serial and binds one to the RS-485 port of the serial node its line is on
	/// only when it is OnSyn485.
	/// </summary>
	public enum ModbusProtocolType
	{
		Serial,
		OnSyn485 = Serial
	}
}
