namespace Torverex.Modbus.Configs
{
	/// <summary>
	/// How a value is written: not at all, or to holding registers (function 6 for one register,
	/// 16 for several).
	/// </summary>
	public enum ModbusWriteFunction
	{
		None,
		HoldingRegister
	}
}
