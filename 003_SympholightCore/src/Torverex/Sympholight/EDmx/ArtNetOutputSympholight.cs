using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Torverex.Contracts;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Fundamentals.DependencyInjection;
using Torverex.OldRenderEngine.Dmx;

namespace Torverex.Sympholight.EDmx
{
	/// <summary>
	/// Sends the mapped universes as Art-Net (ArtDmx, protocol 14) to UDP port 6454, unicast or
	/// broadcast, followed by an ArtSync when the configuration asks for it.
	/// </summary>
	[SingletonService(typeof(IDmxProcessor))]
	public sealed class ArtNetOutputSympholight : EDmxOutputSympholight<ArtNetUniverseSympholight>
	{
		public const int ArtNetPort = 6454;
		private const ushort OpDmx = 0x5000;
		private const ushort OpSync = 0x5200;
		private const ushort ProtocolVersion = 14;
		private static readonly byte[] Id = Encoding.ASCII.GetBytes("Art-Net\0");

		private readonly ISympholightConfiguration _configuration;

		public ArtNetOutputSympholight(ArtNetUniverseRepositorySympholight repository, ISystemModel systemModel, ISympholightConfiguration configuration)
			: base(repository, systemModel)
		{
			_configuration = configuration;
		}

		protected override bool IsEnabled => _configuration.ArtNetEnabled;

		protected override string LocalInterface => _configuration.ArtNetDefaultInterface;

		protected override int Port => ArtNetPort;

		protected override IPAddress DefaultDestination(int universe) => IPAddress.Broadcast;

		/// <summary>
		/// An ArtDmx packet; the universe is the 15 bit port address (net in the upper 7 bits,
		/// sub-net and universe in the lower 8), the data is cut to 512 slots and padded to an
		/// even length.
		/// </summary>
		protected override byte[] CreateDmxPacket(int universe, byte sequence, byte[] data)
		{
			return CreateArtDmx(universe, sequence, data);
		}

		protected override void FrameSent(UdpClient client)
		{
			if (!_configuration.ArtNetSync)
				return;

			var sync = new byte[14];
			WriteHeader(sync, OpSync);
			client.Send(sync, sync.Length, new IPEndPoint(IPAddress.Broadcast, ArtNetPort));
		}

		internal static byte[] CreateArtDmx(int universe, byte sequence, byte[] data)
		{
			var length = Math.Min(512, data.Length);
			length = Math.Max(2, length + (length & 1));
			var packet = new byte[18 + length];
			WriteHeader(packet, OpDmx);
			packet[12] = sequence;
			packet[13] = 0;
			packet[14] = (byte) (universe & 0xFF);
			packet[15] = (byte) ((universe >> 8) & 0x7F);
			packet[16] = (byte) (length >> 8);
			packet[17] = (byte) length;
			Buffer.BlockCopy(data, 0, packet, 18, Math.Min(512, data.Length));
			return packet;
		}

		private static void WriteHeader(byte[] packet, ushort opCode)
		{
			Buffer.BlockCopy(Id, 0, packet, 0, Id.Length);
			packet[8] = (byte) opCode;
			packet[9] = (byte) (opCode >> 8);
			packet[10] = (byte) (ProtocolVersion >> 8);
			packet[11] = (byte) ProtocolVersion;
		}
	}
}
