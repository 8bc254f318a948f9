using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Torverex.Controllers.Net
{
	/// <summary>
	/// A UDP port on one adapter address: a receive thread built by the platform's subclass, which
	/// hands datagrams to its callback, and sending from the port's address.
	/// </summary>
	public abstract class NativeUdpPort : IDisposable
	{
		private Socket _sendSocket;

		protected NativeUdpPort(SockAddrIn ipAddress, SockAddrIn subnetMask, ushort port)
		{
			IpAddress      = ipAddress.Addr.Addr;
			SubnetMask     = subnetMask.Addr.Addr;
			Port           = port;
			LocalIpAddress = new SockAddrIn(new IPAddress(IpAddress), port);
		}

		/// <summary>
		/// The port's address, in network byte order.
		/// </summary>
		public uint IpAddress { get; }

		public uint SubnetMask { get; }

		/// <summary>
		/// The directed broadcast address of the port's subnet, in network byte order.
		/// </summary>
		public uint BroadcastAddress => IpAddress | ~SubnetMask;

		public ushort Port { get; }

		/// <summary>
		/// True while the socket is open and receiving.
		/// </summary>
		public bool PortInitialized { get; protected set; }

		protected SockAddrIn LocalIpAddress { get; }

		protected Thread ReceiveThread { get; set; }

		/// <summary>
		/// Set after a failure has been logged, until a later attempt succeeds.
		/// </summary>
		protected bool FailRetrying { get; set; }

		/// <summary>
		/// Cancelled when the port is closed for good; until then a failed receive thread is
		/// started again.
		/// </summary>
		protected CancellationTokenSource ReconnectCancellation { get; } = new CancellationTokenSource();

		public abstract void JoinMulticastGroup(uint multicastGroupAddress);

		public abstract void LeaveMulticastGroup(uint multicastGroupAddress);

		/// <summary>
		/// Sends a datagram from the port's address to the given address (network byte order) and
		/// port.
		/// </summary>
		public virtual bool SendTo(byte[] buffer, int length, uint ipAddress, ushort port)
		{
			try
			{
				if (_sendSocket == null)
				{
					var socket = new Socket(System.Net.Sockets.AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
					socket.EnableBroadcast = true;
					socket.Bind(new IPEndPoint(new IPAddress(IpAddress), 0));
					_sendSocket = socket;
				}

				return _sendSocket.SendTo(buffer, 0, length, SocketFlags.None, new IPEndPoint(new IPAddress(ipAddress), port)) == length;
			}
			catch (SocketException)
			{
				return false;
			}
		}

		/// <summary>
		/// Stops reconnecting, closes the socket and waits for the receive thread to end.
		/// </summary>
		public void Close()
		{
			ReconnectCancellation.Cancel();
			CloseAsync();
			var thread = ReceiveThread;
			if (thread != null && thread != Thread.CurrentThread)
				thread.Join(5000);
		}

		public void Dispose()
		{
			Dispose(true);
		}

		protected abstract void ReceiveThreadProc();

		/// <summary>
		/// Signals the receive thread to end; the teardown runs on that thread.
		/// </summary>
		protected abstract void CloseAsync();

		protected virtual void Dispose(bool disposing)
		{
			if (!disposing)
				return;

			Close();
			_sendSocket?.Close();
			_sendSocket = null;
		}
	}
}
