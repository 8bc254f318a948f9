using Torverex.Modbus.Configs;

namespace Torverex.Modbus.Devices.Values
{
	/// <summary>
	/// A value of a Modbus device: as last read, or to be written when set.
	/// </summary>
	public interface IModbusValue
	{
		string Identifier { get; }

		IValueConfig ValueConfig { get; }

		bool IsReadable { get; }

		/// <summary>
		/// The value as last read (null before the first read); setting it writes it to the
		/// device when the value is writable.
		/// </summary>
		object Value { get; set; }

		/// <summary>
		/// The value times the scale factor of its config; setting it writes the value divided by
		/// the scale factor.
		/// </summary>
		double ScaledValue { get; set; }

		/// <summary>
		/// How often the value is read, in seconds; 0 reads it as often as its config says.
		/// </summary>
		int RefreshTimeInSeconds { get; set; }
	}
}
