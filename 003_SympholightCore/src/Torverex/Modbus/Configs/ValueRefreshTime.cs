namespace Torverex.Modbus.Configs
{
	internal sealed class ValueRefreshTime : IValueRefreshTime
	{
		public ValueRefreshTime(string valueIdentifier, int delayMilliseconds)
		{
			ValueIdentifier = valueIdentifier;
			DelayMilliseconds = delayMilliseconds;
		}

		public string ValueIdentifier { get; }

		public int DelayMilliseconds { get; }
	}
}
