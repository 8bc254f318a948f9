namespace Torverex.Modbus.Configs
{
	/// <summary>
	/// The byte of a 16 bit register.
	/// </summary>
	public enum HighLow
	{
		High,
		Low
	}
}
