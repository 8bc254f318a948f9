using System.Collections.Generic;

namespace Torverex.Modbus.Configs
{
	/// <summary>
	/// The description of one value of a Modbus device: its type, how it is read and written,
	/// the register bytes it is made of, how often it is read and its scale.
	/// </summary>
	public interface IValueConfig
	{
		string Identifier { get; }

		string DisplayName { get; }

		string Unit { get; }

		string ScaledUnit { get; }

		ModbusValueType ValueType { get; }

		ModbusReadFunction ReadFunction { get; }

		ModbusWriteFunction WriteFunction { get; }

		ModbusDotNetByteOrder ByteOrder { get; }

		IReadOnlyList<ByteAddressMapping> ByteAddressMappings { get; }

		/// <summary>
		/// The values read again after this one is written.
		/// </summary>
		IReadOnlyList<IValueRefreshTime> RefreshTimesAfterWrite { get; }

		/// <summary>
		/// How often the value is read, in milliseconds.
		/// </summary>
		int RefreshTime { get; }

		/// <summary>
		/// The refresh time in whole seconds (0 for less than a second).
		/// </summary>
		int RefreshTimeInSeconds { get; }

		double ScaleFactor { get; }

		bool IsReadable { get; }

		bool IsWritable { get; }

		bool HasScaledValue { get; }
	}
}
