using System.Collections.Generic;

namespace Torverex.Modbus.Configs
{
	internal sealed class ValueConfig : IValueConfig
	{
		public ValueConfig(string identifier, string displayName, string unit, ModbusValueType valueType, ModbusReadFunction readFunction, ModbusWriteFunction writeFunction,
			ModbusDotNetByteOrder byteOrder, IReadOnlyList<ByteAddressMapping> byteAddressMappings, IReadOnlyList<IValueRefreshTime> refreshTimesAfterWrite, int refreshTime,
			double scaleFactor, string scaledUnit)
		{
			Identifier = identifier;
			DisplayName = displayName;
			Unit = unit;
			ValueType = valueType;
			ReadFunction = readFunction;
			WriteFunction = writeFunction;
			ByteOrder = byteOrder;
			ByteAddressMappings = byteAddressMappings;
			RefreshTimesAfterWrite = refreshTimesAfterWrite;
			RefreshTime = refreshTime;
			ScaleFactor = scaleFactor;
			ScaledUnit = scaledUnit;
		}

		public string Identifier { get; }

		public string DisplayName { get; }

		public string Unit { get; }

		public string ScaledUnit { get; }

		public ModbusValueType ValueType { get; }

		public ModbusReadFunction ReadFunction { get; }

		public ModbusWriteFunction WriteFunction { get; }

		public ModbusDotNetByteOrder ByteOrder { get; }

		public IReadOnlyList<ByteAddressMapping> ByteAddressMappings { get; }

		public IReadOnlyList<IValueRefreshTime> RefreshTimesAfterWrite { get; }

		public int RefreshTime { get; }

		public int RefreshTimeInSeconds => RefreshTime / 1000;

		public double ScaleFactor { get; }

		public bool IsReadable => ReadFunction != ModbusReadFunction.None;

		public bool IsWritable => WriteFunction != ModbusWriteFunction.None;

		public bool HasScaledValue => ScaleFactor != 1;
	}
}
