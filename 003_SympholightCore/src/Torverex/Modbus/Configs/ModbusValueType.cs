namespace Torverex.Modbus.Configs
{
	/// <summary>
	/// The .NET type a Modbus value is read as (several names stand for the same type).
	/// </summary>
	public enum ModbusValueType
	{
		Bool,
		SByte,
		Byte,
		Int16,
		UInt16,
		Int32,
		UInt32,
		Float,
		Boolean = Bool,
		Short = Int16,
		UShort = UInt16,
		UnsignedShort = UInt16,
		Integer = Int32
	}
}
