using System;
using Torverex.Devices.Contracts.Internal.Interfaces.Dali;

namespace Torverex.Devices.Interfaces.Dali.Topology
{
	/// <summary>
	/// Where a DALI device is: its line (engine), its kind, its short address (0 to 63) and, for
	/// an instance of an input device, the instance number (255 for the device as a whole).
	/// </summary>
	[System.ComponentModel.TypeConverter(typeof(DaliDeviceAddressConverter))]
	public struct DaliDeviceAddress : IEquatable<DaliDeviceAddress>
	{
		public DaliDeviceAddress(Guid lineEngineId, DaliProtocolType protocolType, byte shortAddress, byte instanceNo = 255)
		{
			LineEngineId = lineEngineId;
			ProtocolType = protocolType;
			ShortAddress = shortAddress;
			InstanceNo = instanceNo;
		}

		public Guid LineEngineId { get; set; }

		public DaliProtocolType ProtocolType { get; }

		public byte ShortAddress { get; set; }

		public byte InstanceNo { get; }

		/// <summary>
		/// A line, a kind and a short address below 64.
		/// </summary>
		public bool IsValid => LineEngineId != Guid.Empty && ProtocolType != DaliProtocolType.None && ShortAddress < 64;

		public bool Equals(DaliDeviceAddress other)
		{
			return LineEngineId == other.LineEngineId && ProtocolType == other.ProtocolType && ShortAddress == other.ShortAddress && InstanceNo == other.InstanceNo;
		}

		public override bool Equals(object obj)
		{
			return obj is DaliDeviceAddress other && Equals(other);
		}

		public override int GetHashCode()
		{
			return LineEngineId.GetHashCode() ^ (int) ProtocolType << 16 ^ ShortAddress << 8 ^ InstanceNo;
		}

		public override string ToString()
		{
			return LineEngineId + "/" + ProtocolType + "/" + ShortAddress + (InstanceNo == 255 ? string.Empty : "/" + InstanceNo);
		}
	}
}
