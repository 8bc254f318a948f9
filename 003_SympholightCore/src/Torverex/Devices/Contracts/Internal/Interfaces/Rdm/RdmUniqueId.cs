using System;
using System.Globalization;

namespace Torverex.Devices.Contracts.Internal.Interfaces.Rdm
{
	/// <summary>
	/// The unique ID of an RDM responder: a 16 bit manufacturer ID and a 32 bit device ID, written
	/// as "MMMM-DDDDDDDD" in hexadecimal. A device ID of all ones addresses every device of the
	/// manufacturer; <see cref="Broadcast"/> addresses all devices.
	/// </summary>
	public struct RdmUniqueId : IEquatable<RdmUniqueId>
	{
		public const uint AllDevicesOfManufacturer = 0xFFFFFFFF;

		public static readonly RdmUniqueId Broadcast = new RdmUniqueId(0xFFFF, AllDevicesOfManufacturer);

		public RdmUniqueId(ushort manufacturerId, uint deviceId)
		{
			ManufacturerId = manufacturerId;
			DeviceId = deviceId;
		}

		/// <summary>
		/// The ID addressing all devices of the manufacturer.
		/// </summary>
		public RdmUniqueId(ushort manufacturerId)
			: this(manufacturerId, AllDevicesOfManufacturer)
		{
		}

		public ushort ManufacturerId { get; }

		public uint DeviceId { get; }

		/// <summary>
		/// The six bytes of the ID as sent on the line (manufacturer first, big endian).
		/// </summary>
		public byte[] ToBytes()
		{
			return new[]
			{
				(byte) (ManufacturerId >> 8), (byte) ManufacturerId,
				(byte) (DeviceId >> 24), (byte) (DeviceId >> 16), (byte) (DeviceId >> 8), (byte) DeviceId
			};
		}

		public static RdmUniqueId FromBytes(byte[] data, int offset)
		{
			return new RdmUniqueId((ushort) ((data[offset] << 8) | data[offset + 1]),
				(uint) ((data[offset + 2] << 24) | (data[offset + 3] << 16) | (data[offset + 4] << 8) | data[offset + 5]));
		}

		/// <summary>
		/// Reads "MMMM-DDDDDDDD" (or with ':' between the parts).
		/// </summary>
		public static bool TryParse(string text, out RdmUniqueId result)
		{
			result = default(RdmUniqueId);
			if (string.IsNullOrEmpty(text))
				return false;

			var parts = text.Trim().Split('-', ':');
			if (parts.Length != 2 || parts[0].Length != 4 || parts[1].Length != 8
			    || !ushort.TryParse(parts[0], NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out var manufacturerId)
			    || !uint.TryParse(parts[1], NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out var deviceId))
				return false;

			result = new RdmUniqueId(manufacturerId, deviceId);
			return true;
		}

		public bool Equals(RdmUniqueId other)
		{
			return ManufacturerId == other.ManufacturerId && DeviceId == other.DeviceId;
		}

		public override bool Equals(object obj)
		{
			return obj is RdmUniqueId other && Equals(other);
		}

		public override int GetHashCode()
		{
			return (ManufacturerId << 16) ^ (int) DeviceId;
		}

		public static bool operator ==(RdmUniqueId left, RdmUniqueId right) => left.Equals(right);

		public static bool operator !=(RdmUniqueId left, RdmUniqueId right) => !left.Equals(right);

		public override string ToString()
		{
			return ManufacturerId.ToString("X4") + "-" + DeviceId.ToString("X8");
		}
	}
}
