using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using Torverex.Contracts;
using Torverex.Fundamentals.DependencyInjection;

namespace Torverex.Sympholight.EDmx
{
	/// <summary>
	/// The Art-Net nodes on the network: while Art-Net is on, an ArtPoll is broadcast every
	/// PollInterval on the configured interface, and the nodes that answer with an ArtPollReply
	/// are kept; a node that has not answered for three intervals is dropped.
	/// </summary>
	[SingletonService(typeof(ArtNetDeviceRepositorySympholight))]
	public sealed class ArtNetDeviceRepositorySympholight : IDisposable
	{
		public static readonly TimeSpan PollInterval = TimeSpan.FromSeconds(3);

		private readonly ISympholightConfiguration _configuration;
		private readonly object _sync = new object();
		private readonly Dictionary<ArtNetDeviceSympholight, DateTime> _lastSeen = new Dictionary<ArtNetDeviceSympholight, DateTime>();
		private readonly Timer _timer;
		private List<ArtNetDeviceSympholight> _devices = new List<ArtNetDeviceSympholight>();
		private UdpClient _client;
		private IPAddress _boundAddress;
		private bool _disposed;

		public ArtNetDeviceRepositorySympholight(ISympholightConfiguration configuration)
		{
			_configuration = configuration;
			_timer = new Timer(state => OnTimer(), null, PollInterval, PollInterval);
		}

		public event EventHandler DeviceListChanged;

		/// <summary>
		/// A snapshot: changes replace the list.
		/// </summary>
		public IReadOnlyList<ArtNetDeviceSympholight> Objects => _devices;

		/// <summary>
		/// Asks the nodes of the network to answer (an ArtPoll to the broadcast address of the
		/// configured interface).
		/// </summary>
		public void Poll()
		{
			var client = GetClient();
			if (client == null)
				return;

			var poll = ArtNetProtocol.Header(ArtNetProtocol.OpPoll, 14);
			client.Send(poll, poll.Length, new IPEndPoint(BroadcastAddress(_boundAddress), ArtNetOutputSympholight.ArtNetPort));
		}

		public void Dispose()
		{
			lock (_sync)
			{
				_disposed = true;
				_timer.Dispose();
				_client?.Close();
				_client = null;
			}
		}

		private void OnTimer()
		{
			if (!_configuration.ArtNetEnabled)
				return;

			try
			{
				Poll();
			}
			catch (SocketException)
			{
				// the interface is not there (yet); the next interval tries again
			}

			var limit = DateTime.UtcNow - TimeSpan.FromTicks(PollInterval.Ticks * 3);
			lock (_sync)
			{
				var lost = _lastSeen.Where(pair => pair.Value < limit).Select(pair => pair.Key).ToArray();
				if (lost.Length == 0)
					return;

				foreach (var device in lost)
					_lastSeen.Remove(device);
				_devices = _devices.Except(lost).ToList();
			}

			DeviceListChanged?.Invoke(this, EventArgs.Empty);
		}

		private UdpClient GetClient()
		{
			lock (_sync)
			{
				if (_disposed)
					return null;

				IPAddress.TryParse(_configuration.ArtNetDefaultInterface ?? string.Empty, out var local);
				local = local ?? IPAddress.Any;
				if (_client != null && local.Equals(_boundAddress))
					return _client;

				_client?.Close();
				var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
				socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
				socket.EnableBroadcast = true;
				socket.Bind(new IPEndPoint(local, ArtNetOutputSympholight.ArtNetPort));
				_client = new UdpClient { Client = socket };
				_boundAddress = local;
				var client = _client;
				new Thread(() => Receive(client)) { IsBackground = true, Name = "Art-Net nodes" }.Start();
				return _client;
			}
		}

		private void Receive(UdpClient client)
		{
			while (true)
			{
				byte[] packet;
				try
				{
					var from = new IPEndPoint(IPAddress.Any, 0);
					packet = client.Receive(ref from);
				}
				catch (SocketException)
				{
					if (client.Client == null)
						return;
					continue;
				}
				catch (ObjectDisposedException)
				{
					return;
				}

				if (ArtNetProtocol.OpCode(packet, packet.Length) == ArtNetProtocol.OpPollReply && packet.Length >= 212)
					OnPollReply(client, packet);
			}
		}

		private void OnPollReply(UdpClient client, byte[] reply)
		{
			var ip = BitConverter.ToUInt32(reply, 10);
			var bindIndex = reply[211];
			ArtNetDeviceSympholight device;
			bool added;
			lock (_sync)
			{
				device = _devices.FirstOrDefault(d => d.UnicastIp == ip && d.BindIndex == bindIndex);
				added = device == null;
				if (added)
					device = new ArtNetDeviceSympholight(ip, bindIndex, (data, to) => client.Send(data, data.Length, to));

				_lastSeen[device] = DateTime.UtcNow;
			}

			var changed = device.Update(reply);
			// a new node joins the list once it holds what its reply says
			if (added)
			{
				lock (_sync)
					_devices = new List<ArtNetDeviceSympholight>(_devices) { device };
			}

			if (added || changed)
				DeviceListChanged?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// The broadcast address of the network of a local address; the limited broadcast for any
		/// other.
		/// </summary>
		private static IPAddress BroadcastAddress(IPAddress local)
		{
			foreach (var adapter in NetworkInterface.GetAllNetworkInterfaces())
			{
				foreach (var unicast in adapter.GetIPProperties().UnicastAddresses)
				{
					if (!unicast.Address.Equals(local) || unicast.IPv4Mask == null)
						continue;

					var address = local.GetAddressBytes();
					var mask = unicast.IPv4Mask.GetAddressBytes();
					for (var i = 0; i < 4; i++)
						address[i] |= (byte) ~mask[i];
					return new IPAddress(address);
				}
			}

			return IPAddress.Broadcast;
		}
	}
}
