namespace Torverex.Modbus.Configs
{
	/// <summary>
	/// One byte of a value: a register and which of its bytes.
	/// </summary>
	public sealed class ByteAddressMapping
	{
		public ByteAddressMapping(ushort register, HighLow highLow)
		{
			Register = register;
			HighLow = highLow;
		}

		public ushort Register { get; }

		public HighLow HighLow { get; }
	}
}
