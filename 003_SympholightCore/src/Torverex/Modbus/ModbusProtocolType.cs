namespace Torverex.Modbus
{
	/// <summary>
	/// How a Modbus device is reached: RTU on a serial line of a controller, or on the RS-485
	/// line of a serial node (OnSyn485).
	/// </summary>
	public enum ModbusProtocolType
	{
		Serial,
		OnSyn485
	}
}
