using System;
using System.Net;
using System.Text;
using Torverex.Contracts;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Fundamentals.DependencyInjection;
using Torverex.OldRenderEngine.Dmx;

namespace Torverex.Sympholight.EDmx
{
	/// <summary>
	/// Sends the mapped universes as sACN (E1.31 data packets) to UDP port 5568, unicast or to
	/// the universe's multicast group 239.255.hi.lo.
	/// </summary>
	[SingletonService(typeof(IDmxProcessor))]
	public sealed class StreamingAcnOutputSympholight : EDmxOutputSympholight<StreamingAcnUniverseSympholight>
	{
		public const int AcnPort = 5568;
		private const byte DefaultPriority = 100;
		private static readonly byte[] PacketIdentifier = Encoding.ASCII.GetBytes("ASC-E1.17\0\0\0");

		private readonly ISympholightConfiguration _configuration;
		private readonly byte[] _componentId = Guid.NewGuid().ToByteArray();

		public StreamingAcnOutputSympholight(StreamingAcnUniverseRepositorySympholight repository, ISystemModel systemModel, ISympholightConfiguration configuration)
			: base(repository, systemModel)
		{
			_configuration = configuration;
		}

		protected override bool IsEnabled => _configuration.SacnEnabled;

		protected override string LocalInterface => _configuration.SacnLocalInterface;

		protected override int Port => AcnPort;

		protected override IPAddress DefaultDestination(int universe) => MulticastAddress(universe);

		protected override byte[] CreateDmxPacket(int universe, byte sequence, byte[] data)
		{
			return CreateDataPacket(_componentId, "Sympholight", universe, sequence, data);
		}

		/// <summary>
		/// The multicast group of a universe (1..63999): 239.255 followed by its two bytes.
		/// </summary>
		internal static IPAddress MulticastAddress(int universe)
		{
			return new IPAddress(new byte[] { 239, 255, (byte) (universe >> 8), (byte) universe });
		}

		/// <summary>
		/// An E1.31 data packet: root layer, framing layer and DMP layer with start code 0 and up
		/// to 512 slots.
		/// </summary>
		internal static byte[] CreateDataPacket(byte[] componentId, string sourceName, int universe, byte sequence, byte[] data)
		{
			var slots = Math.Min(512, data.Length);
			var packet = new byte[126 + slots];

			// root layer
			packet[1] = 0x10;
			Buffer.BlockCopy(PacketIdentifier, 0, packet, 4, PacketIdentifier.Length);
			WriteFlagsAndLength(packet, 16);
			packet[21] = 0x04;
			Buffer.BlockCopy(componentId, 0, packet, 22, 16);

			// framing layer
			WriteFlagsAndLength(packet, 38);
			packet[43] = 0x02;
			var name = Encoding.UTF8.GetBytes(sourceName ?? string.Empty);
			Buffer.BlockCopy(name, 0, packet, 44, Math.Min(63, name.Length));
			packet[108] = DefaultPriority;
			packet[111] = sequence;
			packet[113] = (byte) (universe >> 8);
			packet[114] = (byte) universe;

			// DMP layer
			WriteFlagsAndLength(packet, 115);
			packet[117] = 0x02;
			packet[118] = 0xA1;
			packet[122] = 0x01;
			packet[123] = (byte) ((slots + 1) >> 8);
			packet[124] = (byte) (slots + 1);
			packet[125] = 0;
			Buffer.BlockCopy(data, 0, packet, 126, slots);
			return packet;
		}

		private static void WriteFlagsAndLength(byte[] packet, int offset)
		{
			var length = packet.Length - offset;
			packet[offset] = (byte) (0x70 | (length >> 8));
			packet[offset + 1] = (byte) length;
		}
	}
}
