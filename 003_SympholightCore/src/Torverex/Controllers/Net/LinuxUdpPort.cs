using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Torverex.Controllers.Properties;

namespace Torverex.Controllers.Net
{
	/// <summary>
	/// The UDP port where Winsock is missing (Mono on Linux): managed sockets polled on a
	/// dedicated thread. Linux hands broadcasts only to sockets bound to a broadcast or the any
	/// address, so, to receive what a Winsock socket bound to the address receives, one socket
	/// takes the datagrams sent to the port's address, a second one those sent to its subnet's
	/// broadcast address and a third, bound to the adapter, those sent to 255.255.255.255. Like
	/// <see cref="Win32UdpPort"/>, it rebuilds the sockets after a failure until reconnection is
	/// cancelled.
	/// </summary>
	internal sealed unsafe class LinuxUdpPort : NativeUdpPort
	{
		private readonly ILogger _logger;
		private readonly IUdpPortCallback _udpPortCallback;
		private readonly string _adapterName;
		private readonly HashSet<uint> _multicastGroups = new HashSet<uint>();

		private Socket _socket;
		private Socket _broadcastSocket;
		private Socket _globalBroadcastSocket;

		public LinuxUdpPort([DisallowNull] ILogger logger, [DisallowNull] IUdpPortCallback udpPortCallback, SockAddrIn ipAddress, SockAddrIn subnetMask, ushort port, [DisallowNull] string adapterName)
			: base(ipAddress, subnetMask, port)
		{
			_logger          = logger;
			_udpPortCallback = udpPortCallback;
			_adapterName     = adapterName;

			ReceiveThread = new Thread(ReceiveThreadProc)
			{
				Name = string.Format(Resources.UdpReceiveThreadName, new IPAddress(IpAddress)),
				IsBackground = true
			};
			ReceiveThread.Start();
		}

		public override void JoinMulticastGroup(uint multicastGroupAddress)
		{
			lock (_multicastGroups)
			{
				if (_multicastGroups.Add(multicastGroupAddress))
					SetMembership(SocketOptionName.AddMembership, multicastGroupAddress);
			}
		}

		public override void LeaveMulticastGroup(uint multicastGroupAddress)
		{
			lock (_multicastGroups)
			{
				if (_multicastGroups.Remove(multicastGroupAddress))
					SetMembership(SocketOptionName.DropMembership, multicastGroupAddress);
			}
		}

		public override bool SendTo(byte[] buffer, int length, uint ipAddress, ushort port)
		{
			var socket = _socket;
			if (socket == null)
				return false;

			try
			{
				return socket.SendTo(buffer, 0, length, SocketFlags.None, new IPEndPoint(new IPAddress(ipAddress), port)) == length;
			}
			catch (SocketException)
			{
				return false;
			}
			catch (ObjectDisposedException)
			{
				return false;
			}
		}

		protected override void ReceiveThreadProc()
		{
			var ipAddressString = new IPAddress(IpAddress).ToString();
			try
			{
				_socket                = CreateSocket(new IPAddress(IpAddress));
				_broadcastSocket       = CreateSocket(new IPAddress(BroadcastAddress));
				_globalBroadcastSocket = CreateSocket(IPAddress.Broadcast);
			}
			catch (SocketException)
			{
				if (!FailRetrying)
				{
					_logger.LogError(Resources.UdpFailCreateSocket, ipAddressString);
					FailRetrying = true;
				}

				ReceiveThreadCleanup();
				return;
			}

			PortInitialized = true;
			// A discovery message goes out only on a first start; a recovery after failure only
			// logs.
			if (FailRetrying)
			{
				_logger.LogInformation(Resources.UdpRecovered, ipAddressString, _adapterName);
				FailRetrying = false;
			}
			else
			{
				try
				{
					_udpPortCallback.SendDiscoveryMessage();
				}
				catch (Exception)
				{
					/* This only fails if it has already been disposed, ignore */
				}
			}

			lock (_multicastGroups)
			{
				foreach (var multicastGroup in _multicastGroups)
					SetMembership(SocketOptionName.AddMembership, multicastGroup);
			}

			var buffer = new byte[2048];
			var readable = new List<Socket>(3);
			while (!ReconnectCancellation.IsCancellationRequested)
			{
				readable.Clear();
				readable.Add(_socket);
				readable.Add(_broadcastSocket);
				readable.Add(_globalBroadcastSocket);
				try
				{
					Socket.Select(readable, null, null, 200000);
					foreach (var socket in readable)
					{
						EndPoint sender = new IPEndPoint(IPAddress.Any, 0);
						var receivedLength = socket.ReceiveFrom(buffer, ref sender);
						Dispatch((IPEndPoint) sender, buffer, receivedLength);
					}
				}
				catch (SocketException)
				{
					break;
				}
				catch (ObjectDisposedException)
				{
					break;
				}
			}

			ReceiveThreadCleanup();
		}

		protected override void CloseAsync()
		{
			// The receive loop sees the cancellation within one poll interval.
		}

		private void Dispatch(IPEndPoint sender, byte[] buffer, int receivedLength)
		{
			var senderAddress = new SockAddrIn(sender.Address, (ushort) sender.Port);
			try
			{
				fixed (byte* data = buffer)
				{
					// Datagrams from this port's own address are passed on separately from those
					// of other senders.
					if (senderAddress.Addr.Addr != LocalIpAddress.Addr.Addr)
						_udpPortCallback.HandleReceivedMessage(&senderAddress, data, receivedLength);
					else
						_udpPortCallback.HandleReceivedLocalMessage(data, receivedLength);
				}
			}
			catch (Exception ex)
			{
				_logger.LogError(ex, Resources.UdpReceiveError, sender.Address.ToString(), ex.Message);
			}
		}

		private Socket CreateSocket(IPAddress bindAddress)
		{
			var socket = new Socket(System.Net.Sockets.AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
			try
			{
				socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
				socket.EnableBroadcast = true;
				socket.SendBufferSize = 4 * 1024 * 1024;
				socket.ReceiveBufferSize = 4 * 1024 * 1024;
				socket.Ttl = 128;
				if (bindAddress.Equals(IPAddress.Broadcast))
					BindToAdapter(socket);
				socket.Bind(new IPEndPoint(bindAddress, Port));
				return socket;
			}
			catch
			{
				socket.Close();
				throw;
			}
		}

		/// <summary>
		/// Limits the socket to the adapter that holds the port's address (SO_BINDTODEVICE).
		/// </summary>
		private void BindToAdapter(Socket socket)
		{
			var address = new IPAddress(IpAddress);
			var adapter = NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(
				n => n.GetIPProperties().UnicastAddresses.Any(a => a.Address.Equals(address)));
			if (adapter == null)
				throw new SocketException((int) SocketError.AddressNotAvailable);

			var name = Encoding.ASCII.GetBytes(adapter.Name + "\0");
			if (setsockopt(socket.Handle.ToInt32(), SolSocket, SoBindToDevice, name, name.Length) != 0)
				throw new SocketException((int) SocketError.AccessDenied);
		}

		private const int SolSocket = 1;
		private const int SoBindToDevice = 25;

		[DllImport("libc", SetLastError = true)]
		private static extern int setsockopt(int socket, int level, int optionName, byte[] optionValue, int optionLength);

		private void SetMembership(SocketOptionName optionName, uint multicastGroupAddress)
		{
			try
			{
				_socket?.SetSocketOption(SocketOptionLevel.IP, optionName, new MulticastOption(new IPAddress(multicastGroupAddress), new IPAddress(IpAddress)));
			}
			catch (SocketException)
			{
				if (optionName == SocketOptionName.AddMembership)
					_logger.LogError(Resources.UdpFailJoinMulticastGroup, new IPAddress(multicastGroupAddress).ToString(), new IPAddress(IpAddress).ToString());
			}
		}

		/// <summary>
		/// Runs after every exit from the receive thread. Unless reconnection is cancelled, it
		/// waits 5 seconds and then starts a fresh receive thread.
		/// </summary>
		private void ReceiveThreadCleanup()
		{
			if (ReconnectCancellation.IsCancellationRequested)
				_udpPortCallback.SendDisconnectAll();

			PortInitialized = false;
			_socket?.Close();
			_broadcastSocket?.Close();
			_globalBroadcastSocket?.Close();
			_socket = null;
			_broadcastSocket = null;
			_globalBroadcastSocket = null;

			if (ReconnectCancellation.IsCancellationRequested)
				return;

			try
			{
				Task.Delay(5000, ReconnectCancellation.Token).Wait();
			}
			catch (AggregateException ex) when (ex.InnerExceptions.Count == 1 && ex.InnerExceptions[0] is TaskCanceledException)
			{
				return;
			}

			ReceiveThread = new Thread(ReceiveThreadProc)
			{
				Name = string.Format(Resources.UdpReceiveThreadName, new IPAddress(IpAddress)),
				IsBackground = true
			};
			ReceiveThread.Start();
		}
	}
}
