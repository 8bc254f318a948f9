namespace Torverex.Devices.Contracts.Internal.Dali.Engine
{
	/// <summary>
	/// One setting of a DALI device for the line engine: the property ID (see
	/// Torverex.Dali.DaliDevicePropertyIds) and the value to write.
	/// </summary>
	public sealed class DaliKeyValuePair
	{
		public DaliKeyValuePair(string key, object value)
		{
			Key = key;
			Value = value;
		}

		public string Key { get; }

		public object Value { get; }

		public override string ToString()
		{
			return Key + "=" + Value;
		}
	}
}
