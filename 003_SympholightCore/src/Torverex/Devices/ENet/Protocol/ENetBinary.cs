using System;
using System.IO;
using System.Net.NetworkInformation;
using System.Text;

namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// Wire forms of the values in ENet2 payloads.
	/// </summary>
	internal static class ENetBinary
	{
		public static void WriteText(this BinaryWriter writer, string value)
		{
			var bytes = Encoding.UTF8.GetBytes(value ?? string.Empty);
			writer.Write((ushort) bytes.Length);
			writer.Write(bytes);
		}

		public static string ReadText(this BinaryReader reader)
		{
			var length = reader.ReadUInt16();
			return Encoding.UTF8.GetString(reader.ReadBytesExactly(length));
		}

		public static void Write(this BinaryWriter writer, IpAddress value)
		{
			writer.Write(value?.Address ?? 0u);
		}

		public static IpAddress ReadIpAddress(this BinaryReader reader)
		{
			return new IpAddress(reader.ReadUInt32());
		}

		public static void Write(this BinaryWriter writer, MacAddress value)
		{
			writer.Write(value.PhysicalAddress.GetAddressBytes());
		}

		public static MacAddress ReadMacAddress(this BinaryReader reader)
		{
			return new MacAddress(new PhysicalAddress(reader.ReadBytesExactly(6)));
		}

		public static void Write(this BinaryWriter writer, VersionNo value)
		{
			writer.Write(value.Major);
			writer.Write(value.Minor);
			writer.Write(value.Build);
		}

		public static VersionNo ReadVersionNo(this BinaryReader reader)
		{
			return new VersionNo(reader.ReadByte(), reader.ReadByte(), reader.ReadUInt16());
		}

		public static void Write(this BinaryWriter writer, Guid value)
		{
			writer.Write(value.ToByteArray());
		}

		public static Guid ReadGuid(this BinaryReader reader)
		{
			return new Guid(reader.ReadBytesExactly(16));
		}

		public static void Write(this BinaryWriter writer, ENetDateTime value)
		{
			writer.Write(value.DateTime.ToBinary());
		}

		public static ENetDateTime ReadENetDateTime(this BinaryReader reader)
		{
			return new ENetDateTime(DateTime.FromBinary(reader.ReadInt64()));
		}

		public static void Write(this BinaryWriter writer, ENetTemperature value)
		{
			value = value ?? new ENetTemperature();
			writer.Write(value.Value);
			writer.Write(value.MinValue);
			writer.Write(value.MaxValue);
			writer.Write((byte) value.Prefix);
			writer.Write((byte) value.Unit);
		}

		public static ENetTemperature ReadENetTemperature(this BinaryReader reader)
		{
			return new ENetTemperature
			{
				Value    = reader.ReadInt32(),
				MinValue = reader.ReadInt32(),
				MaxValue = reader.ReadInt32(),
				Prefix   = (ENetPrefix) reader.ReadByte(),
				Unit     = (ENetUnit) reader.ReadByte()
			};
		}

		public static byte[] ReadBytesExactly(this BinaryReader reader, int count)
		{
			var bytes = reader.ReadBytes(count);
			if (bytes.Length != count)
				throw new EndOfStreamException();
			return bytes;
		}
	}
}
