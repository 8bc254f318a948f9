using Torverex.Devices.Contracts.Internal.Enet.Protocol;

namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// Version of a device's hardware, software or protocol as sent in ENet messages.
	/// </summary>
	public struct VersionNo : IVersionNo
	{
		public static readonly VersionNo Empty = default(VersionNo);

		public VersionNo(byte major, byte minor, ushort build)
		{
			Major = major;
			Minor = minor;
			Build = build;
		}

		public byte Major { get; }

		public byte Minor { get; }

		public ushort Build { get; }

		public static bool operator ==(IVersionNo version, VersionNo other)
		{
			return version != null && version.Major == other.Major && version.Minor == other.Minor && version.Build == other.Build;
		}

		public static bool operator !=(IVersionNo version, VersionNo other)
		{
			return !(version == other);
		}

		public int CompareTo(IVersionNo other)
		{
			if (other == null)
				return 1;
			if (Major != other.Major)
				return Major.CompareTo(other.Major);
			if (Minor != other.Minor)
				return Minor.CompareTo(other.Minor);
			return Build.CompareTo(other.Build);
		}

		public override bool Equals(object obj)
		{
			return obj is VersionNo other && other.Major == Major && other.Minor == Minor && other.Build == Build;
		}

		public override int GetHashCode()
		{
			return Major << 24 | Minor << 16 | Build;
		}

		public override string ToString()
		{
			return Major + "." + Minor + "." + Build;
		}
	}
}
