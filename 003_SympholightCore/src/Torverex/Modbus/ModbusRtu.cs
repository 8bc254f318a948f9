using System.Collections.Generic;

namespace Torverex.Modbus
{
	/// <summary>
	/// Modbus RTU frames: slave address, function, data and the CRC-16 (polynomial 0xA001,
	/// start 0xFFFF, low byte first).
	/// </summary>
	public static class ModbusRtu
	{
		public const byte ReadHoldingRegisters = 3;
		public const byte ReadInputRegisters = 4;
		public const byte WriteSingleRegister = 6;
		public const byte WriteMultipleRegisters = 16;

		public static ushort Crc(byte[] data, int count)
		{
			var crc = 0xFFFF;
			for (var i = 0; i < count; i++)
			{
				crc ^= data[i];
				for (var bit = 0; bit < 8; bit++)
					crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xA001 : crc >> 1;
			}

			return (ushort) crc;
		}

		public static byte[] ReadRegisters(byte slave, byte function, ushort start, ushort count)
		{
			return WithCrc(new List<byte> { slave, function, (byte) (start >> 8), (byte) start, (byte) (count >> 8), (byte) count });
		}

		public static byte[] WriteRegisters(byte slave, ushort start, ushort[] values)
		{
			var frame = new List<byte> { slave };
			if (values.Length == 1)
			{
				frame.AddRange(new[] { WriteSingleRegister, (byte) (start >> 8), (byte) start, (byte) (values[0] >> 8), (byte) values[0] });
			}
			else
			{
				frame.AddRange(new[] { WriteMultipleRegisters, (byte) (start >> 8), (byte) start, (byte) (values.Length >> 8), (byte) values.Length, (byte) (values.Length * 2) });
				foreach (var value in values)
				{
					frame.Add((byte) (value >> 8));
					frame.Add((byte) value);
				}
			}

			return WithCrc(frame);
		}

		/// <summary>
		/// The length of the answer that begins with these bytes, once enough of it is there to
		/// tell; 0 while unknown.
		/// </summary>
		public static int AnswerLength(IReadOnlyList<byte> received)
		{
			if (received.Count < 3)
				return 0;
			if ((received[1] & 0x80) != 0)
				return 5;
			switch (received[1])
			{
				case ReadHoldingRegisters:
				case ReadInputRegisters:
					return 5 + received[2];
				default:
					return 8;
			}
		}

		public static bool HasValidCrc(byte[] frame)
		{
			return frame.Length >= 4 && Crc(frame, frame.Length - 2) == (frame[frame.Length - 2] | frame[frame.Length - 1] << 8);
		}

		private static byte[] WithCrc(List<byte> frame)
		{
			var crc = Crc(frame.ToArray(), frame.Count);
			frame.Add((byte) crc);
			frame.Add((byte) (crc >> 8));
			return frame.ToArray();
		}
	}
}
