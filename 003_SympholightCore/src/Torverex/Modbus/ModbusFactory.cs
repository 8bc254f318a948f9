using System;
using System.Collections.Generic;
using Torverex.Modbus.Configs;
using Torverex.Modbus.Devices;

namespace Torverex.Modbus
{
	/// <summary>
	/// Makes the configs and devices of a Modbus manager.
	/// </summary>
	public sealed class ModbusFactory
	{
		private readonly DeviceConfigs _deviceConfigs;

		internal ModbusFactory(DeviceConfigs deviceConfigs)
		{
			_deviceConfigs = deviceConfigs;
		}

		public IDeviceConfig CreateDeviceConfig(Guid id, string displayName, int defaultRefreshTime)
		{
			return new DeviceConfig(id, displayName, defaultRefreshTime);
		}

		/// <param name="refreshTimesAfterWrite">The values to read again after this one is written.</param>
		/// <param name="refreshTime">How often the value is read, in milliseconds.</param>
		public IValueConfig CreateValueConfig(string identifier, string displayName, string unit, ModbusValueType valueType, ModbusReadFunction readFunction,
			ModbusWriteFunction writeFunction, ModbusDotNetByteOrder byteOrder, IReadOnlyList<ByteAddressMapping> byteAddressMappings,
			IReadOnlyList<IValueRefreshTime> refreshTimesAfterWrite, int refreshTime, double scaleFactor, string scaledUnit)
		{
			return new ValueConfig(identifier, displayName, unit, valueType, readFunction, writeFunction, byteOrder, byteAddressMappings, refreshTimesAfterWrite,
				refreshTime, scaleFactor, scaledUnit);
		}

		public ByteAddressMapping CreateByteAddressMapping(ushort register, HighLow highLow)
		{
			return new ByteAddressMapping(register, highLow);
		}

		public IValueRefreshTime CreateValueRefreshTime(string valueIdentifier, int delayMilliseconds)
		{
			return new ValueRefreshTime(valueIdentifier, delayMilliseconds);
		}

		public IValueConfigGroup CreateValueConfigGroup(string identifier, string[] valueIdentifiers)
		{
			return new ValueConfigGroup(identifier, valueIdentifiers);
		}

		/// <summary>
		/// A slave on a serial line, after the config of that id (which must be known).
		/// </summary>
		public ISerialModbusDevice CreateSerialModbusDevice(Guid id, Guid deviceConfigId, string name, byte busId, Guid serialBusId)
		{
			var config = _deviceConfigs.GetDeviceConfigById(deviceConfigId);
			return config == null ? null : new SerialModbusDevice(id, config, name, busId, serialBusId);
		}
	}
}
