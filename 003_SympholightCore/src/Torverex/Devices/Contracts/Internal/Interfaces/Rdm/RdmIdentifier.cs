using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Torverex.Devices.Contracts.Internal.Interfaces.Rdm
{
	/// <summary>
	/// An RDM fixture: the unique ID of the responder and its sub-device index (0 for the root
	/// device). Written "{MMMM-DDDDDDDD/S}".
	/// </summary>
	public struct RdmIdentifier : IEquatable<RdmIdentifier>
	{
		private static readonly Regex Pattern = new Regex(@"^{([a-fA-F0-9]{4}-[a-fA-F0-9]{8})\/(\d{1,2})}$");

		public static readonly RdmIdentifier Empty = new RdmIdentifier(new RdmUniqueId(0, 0), null);

		public RdmIdentifier(RdmUniqueId uniqueId, ushort? subDeviceIndex)
		{
			RdmUniqueId = uniqueId;
			SubDeviceIndex = subDeviceIndex ?? 0;
		}

		public RdmUniqueId RdmUniqueId { get; }

		public ushort SubDeviceIndex { get; }

		public static bool TryParse(string text, out RdmIdentifier result)
		{
			result = Empty;
			if (string.IsNullOrEmpty(text))
				return false;

			var match = Pattern.Match(text.Trim());
			if (!match.Success || !RdmUniqueId.TryParse(match.Groups[1].Value, out var uniqueId))
				return false;

			result = new RdmIdentifier(uniqueId, ushort.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture));
			return true;
		}

		public bool Equals(RdmIdentifier other)
		{
			return RdmUniqueId == other.RdmUniqueId && SubDeviceIndex == other.SubDeviceIndex;
		}

		public override bool Equals(object obj)
		{
			return obj is RdmIdentifier other && Equals(other);
		}

		public override int GetHashCode()
		{
			return RdmUniqueId.GetHashCode() * 397 ^ SubDeviceIndex;
		}

		public static bool operator ==(RdmIdentifier left, RdmIdentifier right) => left.Equals(right);

		public static bool operator !=(RdmIdentifier left, RdmIdentifier right) => !left.Equals(right);

		public override string ToString()
		{
			return "{" + RdmUniqueId + "/" + SubDeviceIndex.ToString(CultureInfo.InvariantCulture) + "}";
		}
	}
}
