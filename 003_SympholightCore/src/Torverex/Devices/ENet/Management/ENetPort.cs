using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using log4net;
using Torverex.Controllers.Net;
using Torverex.Devices.ENet.Protocol;

namespace Torverex.Devices.ENet.Management
{
	/// <summary>
	/// The ENet UDP port (31772) on one IPv4 address of a network adapter. Received ENet2 messages
	/// go to the local devices registered on the port; datagrams from the port's own address are
	/// dropped. The socket work is done by the platform's <see cref="NativeUdpPort"/>.
	/// </summary>
	public class ENetPort : IUdpPortCallback
	{
		public const ushort UdpPort = 31772;

		/// <summary>
		/// The limited broadcast address: every device of the adapter's network.
		/// </summary>
		public static readonly IPAddress GlobalBroadcast = IPAddress.Broadcast;

		private static readonly ILog Log = LogManager.GetLogger(typeof(ENetPort));

		private readonly object _sync = new object();
		private readonly List<LocalENet2Device> _localDevices = new List<LocalENet2Device>();
		private NativeUdpPort _udpPort;
		private int _lateDatagrams;

		public ENetPort(string networkDescription, PhysicalAddress physicalAddress, IPAddress ipAddress, IPAddress subnetMask)
		{
			NetworkDescription = networkDescription;
			PhysicalAddress    = physicalAddress ?? PhysicalAddress.None;
			IpAddress          = ipAddress;
			SubnetMask         = subnetMask;
		}

		public string NetworkDescription { get; }

		public PhysicalAddress PhysicalAddress { get; }

		public IPAddress IpAddress { get; }

		public IPAddress SubnetMask { get; }

		/// <summary>
		/// The directed broadcast address of the port's subnet.
		/// </summary>
		public IPAddress DeviceBroadcast
		{
			get
			{
				var address = IpAddress.GetAddressBytes();
				var mask    = SubnetMask.GetAddressBytes();
				for (var i = 0; i < address.Length; i++)
					address[i] = (byte) (address[i] | ~mask[i]);
				return new IPAddress(address);
			}
		}

		public bool Enabled { get; private set; }

		/// <summary>
		/// Scheduled messages whose send time had already passed when their turn came.
		/// </summary>
		public int LateDatagrams => _lateDatagrams;

		/// <summary>
		/// Opens the socket; Enabled tells whether it could be opened within a second.
		/// </summary>
		public void Enable()
		{
			if (Enabled)
				return;

			var logger = new ENetPortLogger(Log);
			var ipAddress = new SockAddrIn(IpAddress, 0);
			var subnetMask = new SockAddrIn(SubnetMask, 0);
			var udpPort = Environment.OSVersion.Platform == PlatformID.Win32NT
				? (NativeUdpPort) new Win32UdpPort(logger, this, ipAddress, subnetMask, UdpPort, NetworkDescription)
				: new LinuxUdpPort(logger, this, ipAddress, subnetMask, UdpPort, NetworkDescription);

			for (var i = 0; i < 100 && !udpPort.PortInitialized; i++)
				Thread.Sleep(10);

			if (!udpPort.PortInitialized)
			{
				udpPort.Dispose();
				return;
			}

			_udpPort = udpPort;
			Enabled = true;
		}

		public void Disable()
		{
			if (!Enabled)
				return;

			Enabled = false;
			_udpPort.Dispose();
			_udpPort = null;
		}

		public void SendMessage(IENet2Message message, IPAddress target, uint sequence, ushort index, ushort count)
		{
			SendMessage(message, new IPEndPoint(target, UdpPort), sequence, index, count);
		}

		public void SendMessage(IENet2Message message, IPEndPoint target, uint sequence, ushort index, ushort count)
		{
			var buffer = message.Prepare(UdpPort, sequence, index, count).ToByteArray();
			Send(buffer, buffer.Length, target);
		}

		/// <summary>
		/// Sends a message that is already in its wire form (an ENet1 announcement when isENet1).
		/// </summary>
		public void SendMessage(byte[] buffer, int length, IPAddress target, bool isENet1)
		{
			Send(buffer, length, new IPEndPoint(target, UdpPort));
		}

		/// <summary>
		/// Sends the message at startTime (microseconds of the high resolution counter) and, with
		/// an interval above zero, again after every interval until the port is disabled.
		/// </summary>
		public void ScheduleMessage(IENet2Message message, long startTime, long interval, IPEndPoint target, uint sequence, ushort index, ushort count, bool repeatLate)
		{
			var buffer = message.Prepare(UdpPort, sequence, index, count).ToByteArray();
			var thread = new Thread(() =>
			{
				var next = startTime;
				do
				{
					var wait = next - Torverex.Fundamentals.HighResolutionCounter.Microseconds;
					if (wait > 0)
						Thread.Sleep((int) (wait / 1000));
					else if (wait < -interval && interval > 0 && !repeatLate)
						Interlocked.Increment(ref _lateDatagrams);

					if (!Enabled)
						return;

					Send(buffer, buffer.Length, target);
					next += interval;
				}
				while (interval > 0);
			}) { IsBackground = true, Name = "ENet schedule " + IpAddress };
			thread.Start();
		}

		public static IList<Tuple<IPAddress, IPAddress>> GetIPv4Info(NetworkInterface networkInterface)
		{
			return networkInterface.GetIPProperties().UnicastAddresses
				.Where(a => a.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork && a.IPv4Mask != null)
				.Select(a => Tuple.Create(a.Address, a.IPv4Mask))
				.ToList();
		}

		public static bool SubnetEquals(IPAddress address1, IPAddress address2, IPAddress subnetMask)
		{
			var a = address1.GetAddressBytes();
			var b = address2.GetAddressBytes();
			var m = subnetMask.GetAddressBytes();
			for (var i = 0; i < m.Length; i++)
			{
				if ((a[i] & m[i]) != (b[i] & m[i]))
					return false;
			}

			return true;
		}

		internal void AddLocalDevice(LocalENet2Device localDevice)
		{
			lock (_sync)
			{
				if (!_localDevices.Contains(localDevice))
					_localDevices.Add(localDevice);
			}
		}

		internal void RemoveLocalDevice(LocalENet2Device localDevice)
		{
			lock (_sync)
			{
				_localDevices.Remove(localDevice);
			}
		}

		void IUdpPortCallback.SendDiscoveryMessage()
		{
			foreach (var localDevice in LocalDevices)
				localDevice.SendDiscoveryMessage();
		}

		unsafe void IUdpPortCallback.HandleReceivedLocalMessage(byte* buffer, int receivedLength)
		{
			// Own datagrams (our broadcasts coming back) carry nothing new.
		}

		unsafe void IUdpPortCallback.HandleReceivedMessage(SockAddrIn* senderIp, byte* buffer, int receivedLength)
		{
			var data = new byte[receivedLength];
			for (var i = 0; i < receivedLength; i++)
				data[i] = buffer[i];

			var message = ENet2Message.Parse(data, receivedLength);
			if (message == null)
				return;

			var sender = new IPEndPoint(new IPAddress(senderIp->Addr.Addr), (ushort) IPAddress.NetworkToHostOrder((short) senderIp->Port));
			foreach (var localDevice in LocalDevices)
				localDevice.HandleMessage(message, sender);
		}

		void IUdpPortCallback.SendDisconnectAll()
		{
			foreach (var localDevice in LocalDevices)
				localDevice.DisconnectAll();
		}

		private LocalENet2Device[] LocalDevices
		{
			get
			{
				lock (_sync)
				{
					return _localDevices.ToArray();
				}
			}
		}

		private void Send(byte[] buffer, int length, IPEndPoint target)
		{
			var udpPort = _udpPort;
			if (udpPort == null)
				return;

#pragma warning disable 618
			udpPort.SendTo(buffer, length, (uint) target.Address.Address, (ushort) target.Port);
#pragma warning restore 618
		}
	}
}
