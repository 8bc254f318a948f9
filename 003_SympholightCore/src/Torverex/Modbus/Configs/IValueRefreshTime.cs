namespace Torverex.Modbus.Configs
{
	/// <summary>
	/// A value to read again, the given time after the value it belongs to was written.
	/// </summary>
	public interface IValueRefreshTime
	{
		string ValueIdentifier { get; }

		int DelayMilliseconds { get; }
	}
}
