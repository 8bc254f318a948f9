using System;
using Torverex.Devices.Contracts.Internal.Interfaces.Dali;

namespace Torverex.Contracts.Internal.Devices
{
	/// <summary>
	/// A device of a DALI line was found, lost, came online or was addressed.
	/// </summary>
	public sealed class DaliDevicesEventArgs : System.EventArgs
	{
		public enum DevicesEventType
		{
			DeviceFound,
			DeviceLose,
			DeviceOnline,
			DeviceAddressed,
			DeviceCollision,
			DeviceIndexCollision
		}

		public DaliDevicesEventArgs(DevicesEventType eventType, Guid lineEngineId, DaliProtocolType protocolType, byte shortAddress, byte instanceNo, DaliDeviceType deviceType, bool isCollisionDetected, Guid deviceId = default(Guid))
		{
			EventType = eventType;
			LineEngineId = lineEngineId;
			ProtocolType = protocolType;
			ShortAddress = shortAddress;
			InstanceNo = instanceNo;
			DeviceType = deviceType;
			IsCollisionDetected = isCollisionDetected;
			DeviceId = deviceId;
		}

		public DevicesEventType EventType { get; }

		public Guid LineEngineId { get; }

		public DaliProtocolType ProtocolType { get; }

		public byte ShortAddress { get; }

		/// <summary>
		/// The instance of an input device; 255 for the device as a whole.
		/// </summary>
		public byte InstanceNo { get; }

		public DaliDeviceType DeviceType { get; }

		public bool IsCollisionDetected { get; }

		/// <summary>
		/// The system device assigned to the device (Guid.Empty if none).
		/// </summary>
		public Guid DeviceId { get; }

		public uint DeviceAddressKey => ToDeviceAddressKey(ProtocolType, ShortAddress, InstanceNo);

		/// <summary>
		/// One number for protocol type, short address and instance, to key devices of a line by.
		/// </summary>
		public static uint ToDeviceAddressKey(DaliProtocolType protocolType, byte shortAddress, byte instanceNo)
		{
			return (uint) protocolType << 16 | (uint) shortAddress << 8 | instanceNo;
		}
	}
}
