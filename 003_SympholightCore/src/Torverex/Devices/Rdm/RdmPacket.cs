using System;
using Torverex.Devices.Contracts.Internal.Interfaces.Rdm;
using Torverex.Devices.Rdm.Enum;

namespace Torverex.Devices.Rdm
{
	/// <summary>
	/// An RDM message (ANSI E1.20): start code 0xCC, sub-start code 0x01, length, destination and
	/// source UID, transaction number, port ID or response type, message count, sub-device,
	/// command class, parameter ID, parameter data and a 16 bit additive checksum.
	/// </summary>
	public sealed class RdmPacket
	{
		public const byte StartCode = 0xCC;
		public const byte SubStartCode = 0x01;

		public const byte DiscoveryCommand = 0x10;
		public const byte DiscoveryCommandResponse = 0x11;
		public const byte GetCommand = 0x20;
		public const byte GetCommandResponse = 0x21;
		public const byte SetCommand = 0x30;
		public const byte SetCommandResponse = 0x31;

		public const byte ResponseAck = 0x00;
		public const byte ResponseNack = 0x02;

		public RdmUniqueId Destination { get; set; }

		public RdmUniqueId Source { get; set; }

		public byte TransactionNumber { get; set; }

		/// <summary>
		/// The port ID in a request, the response type in a response.
		/// </summary>
		public byte PortIdOrResponseType { get; set; }

		public byte MessageCount { get; set; }

		public ushort SubDevice { get; set; }

		public byte CommandClass { get; set; }

		public RdmParameterId ParameterId { get; set; }

		public byte[] ParameterData { get; set; } = new byte[0];

		public byte[] ToBytes()
		{
			var length = 24 + ParameterData.Length;
			var packet = new byte[length + 2];
			packet[0] = StartCode;
			packet[1] = SubStartCode;
			packet[2] = (byte) length;
			Buffer.BlockCopy(Destination.ToBytes(), 0, packet, 3, 6);
			Buffer.BlockCopy(Source.ToBytes(), 0, packet, 9, 6);
			packet[15] = TransactionNumber;
			packet[16] = PortIdOrResponseType;
			packet[17] = MessageCount;
			packet[18] = (byte) (SubDevice >> 8);
			packet[19] = (byte) SubDevice;
			packet[20] = CommandClass;
			packet[21] = (byte) ((ushort) ParameterId >> 8);
			packet[22] = (byte) ParameterId;
			packet[23] = (byte) ParameterData.Length;
			Buffer.BlockCopy(ParameterData, 0, packet, 24, ParameterData.Length);
			var checksum = Sum(packet, 0, length);
			packet[length] = (byte) (checksum >> 8);
			packet[length + 1] = (byte) checksum;
			return packet;
		}

		/// <summary>
		/// Reads a message; null when it is not a complete RDM message or its checksum is wrong.
		/// </summary>
		public static RdmPacket Parse(byte[] data)
		{
			if (data == null || data.Length < 26 || data[0] != StartCode || data[1] != SubStartCode)
				return null;

			var length = data[2];
			if (length < 24 || data.Length < length + 2 || data[23] != length - 24)
				return null;

			if (Sum(data, 0, length) != (ushort) (data[length] << 8 | data[length + 1]))
				return null;

			var parameterData = new byte[data[23]];
			Buffer.BlockCopy(data, 24, parameterData, 0, parameterData.Length);
			return new RdmPacket
			{
				Destination = RdmUniqueId.FromBytes(data, 3),
				Source = RdmUniqueId.FromBytes(data, 9),
				TransactionNumber = data[15],
				PortIdOrResponseType = data[16],
				MessageCount = data[17],
				SubDevice = (ushort) (data[18] << 8 | data[19]),
				CommandClass = data[20],
				ParameterId = (RdmParameterId) (data[21] << 8 | data[22]),
				ParameterData = parameterData
			};
		}

		/// <summary>
		/// The parameter data of a DISC_UNIQUE_BRANCH request: lower and upper bound UID.
		/// </summary>
		public static byte[] BranchBounds(ulong lower, ulong upper)
		{
			var data = new byte[12];
			for (var i = 0; i < 6; i++)
			{
				data[i] = (byte) (lower >> (40 - 8 * i));
				data[6 + i] = (byte) (upper >> (40 - 8 * i));
			}

			return data;
		}

		/// <summary>
		/// Reads the answer to DISC_UNIQUE_BRANCH: up to seven 0xFE, the separator 0xAA, the UID
		/// with each byte sent twice (ORed with 0xAA and 0x55) and the checksum of these twelve
		/// bytes, sent the same way. False for anything else (as when several devices answer).
		/// </summary>
		public static bool TryDecodeDiscoveryResponse(byte[] data, out RdmUniqueId uniqueId)
		{
			uniqueId = default(RdmUniqueId);
			if (data == null)
				return false;

			var start = 0;
			while (start < data.Length && start < 7 && data[start] == 0xFE)
				start++;
			if (start >= data.Length || data[start] != 0xAA || data.Length < start + 1 + 16)
				return false;

			start++;
			var bytes = new byte[8];
			for (var i = 0; i < 8; i++)
			{
				var a = data[start + 2 * i];
				var b = data[start + 2 * i + 1];
				if ((a & 0xAA) != 0xAA || (b & 0x55) != 0x55)
					return false;
				bytes[i] = (byte) (a & b);
			}

			if (Sum(data, start, 12) != (ushort) (bytes[6] << 8 | bytes[7]))
				return false;

			uniqueId = RdmUniqueId.FromBytes(bytes, 0);
			return true;
		}

		/// <summary>
		/// The answer of a device to DISC_UNIQUE_BRANCH (see TryDecodeDiscoveryResponse).
		/// </summary>
		public static byte[] EncodeDiscoveryResponse(RdmUniqueId uniqueId)
		{
			var data = new byte[7 + 1 + 16];
			for (var i = 0; i < 7; i++)
				data[i] = 0xFE;
			data[7] = 0xAA;
			var id = uniqueId.ToBytes();
			for (var i = 0; i < 6; i++)
			{
				data[8 + 2 * i] = (byte) (id[i] | 0xAA);
				data[9 + 2 * i] = (byte) (id[i] | 0x55);
			}

			var checksum = Sum(data, 8, 12);
			data[20] = (byte) ((checksum >> 8) | 0xAA);
			data[21] = (byte) ((checksum >> 8) | 0x55);
			data[22] = (byte) (checksum | 0xAA);
			data[23] = (byte) (checksum | 0x55);
			return data;
		}

		public static ulong ToNumber(RdmUniqueId uniqueId)
		{
			return (ulong) uniqueId.ManufacturerId << 32 | uniqueId.DeviceId;
		}

		public static RdmUniqueId FromNumber(ulong number)
		{
			return new RdmUniqueId((ushort) (number >> 32), (uint) number);
		}

		private static ushort Sum(byte[] data, int offset, int count)
		{
			var sum = 0;
			for (var i = offset; i < offset + count; i++)
				sum += data[i];
			return (ushort) sum;
		}
	}
}
