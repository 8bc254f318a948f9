namespace Torverex.Modbus.Configs
{
	/// <summary>
	/// How a value is read: not at all, from input registers (function 4) or from holding
	/// registers (function 3).
	/// </summary>
	public enum ModbusReadFunction
	{
		None,
		InputRegister,
		HoldingRegister
	}
}
