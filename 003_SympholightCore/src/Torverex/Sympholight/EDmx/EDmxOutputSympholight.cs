using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.OldRenderEngine.Dmx;

namespace Torverex.Sympholight.EDmx
{
	/// <summary>
	/// Sends the show's DMX universes that are mapped to network universes (Art-Net or sACN) with
	/// every rendered frame, dark where the frame holds nothing for the universe. A frame's universe
	/// number is the position of the show's DMX bus among the busses of its type in the system
	/// model. A universe that uses a credit is sent only with a credit of the licence.
	/// </summary>
	public abstract class EDmxOutputSympholight<TUniverse> : IDmxProcessor, IDisposable
		where TUniverse : EDmxUniverseSympholight
	{
		private readonly EDmxUniverseRepositorySympholight<TUniverse> _repository;
		private readonly ISystemModel _systemModel;
		private static readonly byte[] Dark = new byte[512];
		private readonly Dictionary<int, byte> _sequences = new Dictionary<int, byte>();
		private UdpClient _client;
		private IPAddress _boundAddress;

		protected EDmxOutputSympholight(EDmxUniverseRepositorySympholight<TUniverse> repository, ISystemModel systemModel)
		{
			_repository = repository;
			_systemModel = systemModel;
		}

		/// <summary>
		/// Whether the protocol is switched on in the configuration.
		/// </summary>
		protected abstract bool IsEnabled { get; }

		/// <summary>
		/// The local address to send from (null or empty for any).
		/// </summary>
		protected abstract string LocalInterface { get; }

		protected abstract int Port { get; }

		/// <summary>
		/// Where a universe goes when it has no unicast address.
		/// </summary>
		protected abstract IPAddress DefaultDestination(int universe);

		protected abstract byte[] CreateDmxPacket(int universe, byte sequence, byte[] data);

		/// <summary>
		/// Called after the universes of a frame are sent.
		/// </summary>
		protected virtual void FrameSent(UdpClient client)
		{
		}

		public void ProcessDmxFrame(IReadOnlyDictionary<int, byte[]> universes, long timestamp, uint frameId)
		{
			if (!IsEnabled || _repository.Objects.Count == 0)
				return;

			var client = GetClient();
			var sent = false;
			foreach (var universe in _repository.Objects)
			{
				// as the authoring tool's IsCreditMissing: UseCredit without HasCredit
				if (universe.UseCredit.Value && !universe.HasCredit)
					continue;

				var showUniverse = GetShowUniverseNumber(universe.SympholightUniverse.Value);
				if (showUniverse < 0)
					continue;

				if (!universes.TryGetValue(showUniverse, out var data))
					data = Dark;

				var networkUniverse = universe.UniverseId.Value;
				_sequences.TryGetValue(networkUniverse, out var sequence);
				_sequences[networkUniverse] = sequence = (byte) (sequence == 255 ? 1 : sequence + 1);

				var packet = CreateDmxPacket(networkUniverse, sequence, data);
				var unicast = universe.UnicastIp.Value;
				var destination = unicast == 0 ? DefaultDestination(networkUniverse) : new IPAddress(unicast);
				client.Send(packet, packet.Length, new IPEndPoint(destination, Port));
				sent = true;
			}

			if (sent)
				FrameSent(client);
		}

		public void Dispose()
		{
			_client?.Close();
			_client = null;
		}

		/// <summary>
		/// The universe number of the bus (see <see cref="DmxUniverseMerger.GetUniverseNumber"/>), or -1 for an unknown bus.
		/// </summary>
		private int GetShowUniverseNumber(Guid busId)
		{
			var bus = busId == Guid.Empty ? null : _systemModel.GetBus(busId);
			return bus == null ? -1 : DmxUniverseMerger.GetUniverseNumber(bus);
		}

		private UdpClient GetClient()
		{
			IPAddress.TryParse(LocalInterface ?? string.Empty, out var local);
			local = local ?? IPAddress.Any;
			if (_client != null && local.Equals(_boundAddress))
				return _client;

			_client?.Close();
			_boundAddress = local;
			_client = new UdpClient(new IPEndPoint(local, 0)) { EnableBroadcast = true };
			return _client;
		}
	}
}
