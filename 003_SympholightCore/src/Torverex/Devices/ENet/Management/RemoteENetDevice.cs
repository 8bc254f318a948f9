using System;
using System.Net;
using System.Net.NetworkInformation;
using Torverex.Base.Devices;
using Torverex.Devices.ENet.Protocol;

namespace Torverex.Devices.ENet.Management
{
	/// <summary>
	/// A device seen on an ENet port through the local device that discovered it. A device in
	/// another subnet than the port is seen (broadcasts reach it) but cannot be reached by IP.
	/// </summary>
	public abstract class RemoteENetDevice : IDisposable
	{
		private EventHandler<ENet2MessageReceivedEventArgs> _messageReceived;

		protected RemoteENetDevice(LocalENet2Device discoveryDevice, ENetDeviceType deviceType, PhysicalAddress mac, IPAddress ipAddress, DeviceConfiguration deviceConfiguration)
		{
			DiscoveryDevice     = discoveryDevice;
			DeviceType          = deviceType;
			Mac                 = mac;
			IpAddress           = ipAddress;
			DeviceConfiguration = deviceConfiguration;
			IsOnline            = true;
		}

		public LocalENet2Device DiscoveryDevice { get; }

		public ENetDeviceType DeviceType { get; }

		public PhysicalAddress Mac { get; }

		public string Name { get; protected set; }

		public IPAddress IpAddress { get; protected set; }

		public DeviceConfiguration DeviceConfiguration { get; }

		/// <summary>
		/// True when the device lies in the subnet of the port it was seen on.
		/// </summary>
		public virtual bool CanUseIp
		{
			get
			{
				var port = DiscoveryDevice.Port;
				return IpAddress != null && ENetPort.SubnetEquals(IpAddress, port.IpAddress, port.SubnetMask);
			}
		}

		/// <summary>
		/// True when messages of the device have gone missing, so that another path to it is
		/// preferred.
		/// </summary>
		public bool ConnectionUnreliable { get; protected set; }

		public bool IsOnline { get; internal set; }

		public bool IsDisposed { get; private set; }

		public event EventHandler<ENet2MessageReceivedEventArgs> ENet2MessageReceived
		{
			add => _messageReceived += value;
			remove => _messageReceived -= value;
		}

		public event EventHandler<ENetDeviceConnectedToChangedEventArgs> DeviceConnectedToChanged;

		public event EventHandler NotificationButtonPressed;

		public abstract bool IsTargetOf(ENetDeviceInfo message);

		public abstract void HandleENet2Message(IENet2Message msg);

		/// <summary>
		/// Lets the device show where it is (blink) while enabled.
		/// </summary>
		public virtual void SetEnableDeviceNotification(bool enable)
		{
		}

		public virtual bool ResetDevice()
		{
			return false;
		}

		public virtual bool SetRunlevel(ENetRunlevel runlevel)
		{
			return false;
		}

		public void Dispose()
		{
			if (IsDisposed)
				return;

			IsDisposed = true;
			IsOnline   = false;
			Disconnect();
		}

		/// <summary>
		/// Ends the connection to the device (the port is closing or the device is dropped).
		/// </summary>
		protected abstract void Disconnect();

		protected void FireENet2MessageReceived(IENet2Message message)
		{
			_messageReceived?.Invoke(this, new ENet2MessageReceivedEventArgs(message));
		}

		protected void FireDeviceConnectedToChanged(ENetDeviceConnectedToChangedEventArgs args)
		{
			DeviceConnectedToChanged?.Invoke(this, args);
		}

		protected void FireNotificationButtonPressed()
		{
			NotificationButtonPressed?.Invoke(this, EventArgs.Empty);
		}
	}
}
