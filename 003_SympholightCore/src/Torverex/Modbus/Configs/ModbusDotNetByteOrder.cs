namespace Torverex.Modbus.Configs
{
	/// <summary>
	/// How the bytes named by a value's address mappings make up the value: CdBaAfNe takes them
	/// in the order they are listed, most significant byte first.
	/// </summary>
	public enum ModbusDotNetByteOrder
	{
		CdBaAfNe
	}
}
