using System;
using System.Net;
using Torverex.Base.Devices;
using Torverex.Devices.ENet.Protocol;

namespace Torverex.Devices.ENet.Management
{
	/// <summary>
	/// An ENet2 device: messages go to the address and port it asked to be answered on. It stays
	/// online while its device infos keep coming; keepAliveTimeout is the number of seconds
	/// without one after which it counts as lost.
	/// </summary>
	public abstract class RemoteENet2Device : RemoteENetDevice
	{
		protected IPEndPoint _receiverEndPoint;

		private readonly int _keepAliveTimeout;
		private int _keepAlive;

		protected RemoteENet2Device(LocalENet2Device localDevice, ENetDeviceInfo deviceInfo, DeviceConfiguration configuration, int keepAliveTimeout)
			: base(localDevice, deviceInfo.DeviceTypeSender, deviceInfo.AddressMacSender.PhysicalAddress, deviceInfo.AddressIpSender.ManagedAddress, configuration)
		{
			_keepAliveTimeout = keepAliveTimeout;
			_keepAlive        = keepAliveTimeout;
			_receiverEndPoint = new IPEndPoint(deviceInfo.AddressIpSender.ManagedAddress, deviceInfo.AnswerToSocketPort == 0 ? ENetPort.UdpPort : deviceInfo.AnswerToSocketPort);
			Name              = deviceInfo.DeviceName;
		}

		public bool Available => IsOnline && !IsDisposed;

		/// <summary>
		/// Sends a message to the device without waiting for its answer.
		/// </summary>
		public void SendMessage(IENet2Message message) => SendMessage(message, null);

		/// <summary>
		/// Sends a message to the device, with the sequence, index and count it carries (a new
		/// message: 0, 0, 1); responseHandler, when given, receives the device's next message.
		/// </summary>
		public void SendMessage(IENet2Message message, EventHandler<ENet2MessageReceivedEventArgs> responseHandler)
		{
			if (responseHandler != null)
			{
				EventHandler<ENet2MessageReceivedEventArgs> once = null;
				once = (sender, args) =>
				{
					ENet2MessageReceived -= once;
					responseHandler(sender, args);
				};
				ENet2MessageReceived += once;
			}

			DiscoveryDevice.Port.SendMessage(message, _receiverEndPoint, message.Sequence, message.Index, message.Count);
		}

		/// <summary>
		/// Sends one DMX frame for one DMX port of the device.
		/// </summary>
		public void SendDmxFrame(int port, byte startByte, byte[] data, uint frameId)
		{
			SendMessage(ENet2MessageCreator.CreateENetDmxData(this, port, startByte, data, frameId), null);
		}

		protected void ResetKeepAlive()
		{
			_keepAlive = _keepAliveTimeout;
		}

		/// <summary>
		/// Counts one second down; true once the keep-alive time is used up.
		/// </summary>
		internal bool KeepAliveTick()
		{
			return --_keepAlive <= 0;
		}
	}
}
