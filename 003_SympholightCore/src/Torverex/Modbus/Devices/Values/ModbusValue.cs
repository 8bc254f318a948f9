using System;
using System.Collections.Generic;
using System.Linq;
using Torverex.Modbus.Configs;

namespace Torverex.Modbus.Devices.Values
{
	/// <summary>
	/// A value of a device, made of the register bytes its config names (most significant
	/// first); the device reads it when it is due and writes it when it is set.
	/// </summary>
	internal sealed class ModbusValue : IModbusValue
	{
		private readonly Action<ModbusValue, object> _write;
		private object _value;

		public ModbusValue(IValueConfig valueConfig, Action<ModbusValue, object> write)
		{
			ValueConfig = valueConfig;
			_write = write;
			Registers = valueConfig.ByteAddressMappings.Select(m => m.Register).Distinct().OrderBy(r => r).ToArray();
		}

		public string Identifier => ValueConfig.Identifier;

		public IValueConfig ValueConfig { get; }

		public bool IsReadable => ValueConfig.IsReadable;

		public object Value
		{
			get => _value;
			set
			{
				if (ValueConfig.IsWritable)
					_write(this, value);
			}
		}

		public double ScaledValue
		{
			get => _value == null ? 0 : Convert.ToDouble(_value) * ValueConfig.ScaleFactor;
			set => Value = ValueConfig.ScaleFactor == 0 ? value : value / ValueConfig.ScaleFactor;
		}

		public int RefreshTimeInSeconds { get; set; }

		/// <summary>
		/// The registers the value is made of, in ascending order.
		/// </summary>
		public IReadOnlyList<ushort> Registers { get; }

		/// <summary>
		/// When the value is read next (milliseconds of the device's clock).
		/// </summary>
		public long NextRead { get; set; }

		/// <summary>
		/// Takes the value from the registers read; true when it changed.
		/// </summary>
		public bool Update(IReadOnlyDictionary<ushort, ushort> registers)
		{
			var bytes = ValueConfig.ByteAddressMappings.Select(m => registers.TryGetValue(m.Register, out var r) ? (byte) (m.HighLow == HighLow.High ? r >> 8 : r) : (byte) 0).ToArray();
			var value = FromBytes(ValueConfig.ValueType, bytes);
			if (Equals(value, _value))
				return false;

			_value = value;
			return true;
		}

		/// <summary>
		/// The register contents that carry the value; bytes of a register the value does not
		/// name stay 0.
		/// </summary>
		public Dictionary<ushort, ushort> ToRegisters(object value)
		{
			var bytes = ToBytes(ValueConfig.ValueType, value, ValueConfig.ByteAddressMappings.Count);
			var registers = Registers.ToDictionary(r => r, r => (ushort) 0);
			for (var i = 0; i < bytes.Length; i++)
			{
				var mapping = ValueConfig.ByteAddressMappings[i];
				registers[mapping.Register] |= (ushort) (mapping.HighLow == HighLow.High ? bytes[i] << 8 : bytes[i]);
			}

			return registers;
		}

		internal static object FromBytes(ModbusValueType type, byte[] bytes)
		{
			ulong number = 0;
			foreach (var b in bytes)
				number = number << 8 | b;

			switch (type)
			{
				case ModbusValueType.Bool: return number != 0;
				case ModbusValueType.SByte: return (sbyte) number;
				case ModbusValueType.Byte: return (byte) number;
				case ModbusValueType.Int16: return (short) number;
				case ModbusValueType.UInt16: return (ushort) number;
				case ModbusValueType.Int32: return (int) number;
				case ModbusValueType.UInt32: return (uint) number;
				default: return BitConverter.ToSingle(BitConverter.GetBytes((uint) number), 0);
			}
		}

		internal static byte[] ToBytes(ModbusValueType type, object value, int count)
		{
			ulong number;
			switch (type)
			{
				case ModbusValueType.Float:
					number = BitConverter.ToUInt32(BitConverter.GetBytes(Convert.ToSingle(value)), 0);
					break;
				case ModbusValueType.Bool:
					number = Convert.ToBoolean(value) ? 1UL : 0UL;
					break;
				default:
					number = unchecked((ulong) Convert.ToInt64(value));
					break;
			}

			var bytes = new byte[count];
			for (var i = count - 1; i >= 0; i--, number >>= 8)
				bytes[i] = (byte) number;
			return bytes;
		}
	}
}
