using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using Torverex.Contracts.Internal.Devices;
using Torverex.Devices.ENet.Management;
using Torverex.Devices.ENet.Protocol;

namespace Torverex.Devices.ENet
{
	/// <summary>
	/// This program's ENet2 endpoint on one port: it asks the network who is there, makes a
	/// remote device of each device that answers and reports devices discovered and lost
	/// (silent for longer than their keep-alive time).
	/// </summary>
	public class LocalENet2Device
	{
		protected readonly object _stateAccess = new object();

		private readonly object _devicesAccess = new object();
		private readonly List<RemoteENetDevice> _devices = new List<RemoteENetDevice>();
		private readonly List<RemoteENetDevice> _offlineDevices = new List<RemoteENetDevice>();
		private Timer _keepAliveTimer;

		public LocalENet2Device(ENetDeviceType deviceType, ENetPort port, VersionNo hardwareVersion, VersionNo softwareVersion)
		{
			DeviceType      = deviceType;
			Port            = port;
			HardwareVersion = hardwareVersion;
			SoftwareVersion = softwareVersion;
		}

		public ENetDeviceType DeviceType { get; }

		public ENetPort Port { get; }

		public VersionNo HardwareVersion { get; }

		public VersionNo SoftwareVersion { get; }

		public uint SessionPublicKey { get; set; }

		public uint SessionPrivateKey { get; set; }

		/// <summary>
		/// The remote devices that are online.
		/// </summary>
		public RemoteENetDevice[] Devices
		{
			get
			{
				lock (_devicesAccess)
				{
					return _devices.ToArray();
				}
			}
		}

		public event EventHandler<ENetPortDiscoveryEventArgs> OnEvent;

		public void Activate()
		{
			Port.AddLocalDevice(this);
			_keepAliveTimer = new Timer(HandleKeepAliveTimer, null, 1000, 1000);
			SendDiscoveryMessage();
		}

		public void Deactivate()
		{
			_keepAliveTimer?.Dispose();
			_keepAliveTimer = null;
			Port.RemoveLocalDevice(this);
			DisconnectAll();
		}

		/// <summary>
		/// Drops a remote device without reporting it lost.
		/// </summary>
		public void ForceDispose(RemoteENetDevice device)
		{
			lock (_devicesAccess)
			{
				_devices.Remove(device);
				_offlineDevices.Remove(device);
			}

			device.Dispose();
		}

		/// <summary>
		/// Asks every device of the port's subnet to answer with its device info.
		/// </summary>
		public virtual void SendDiscoveryMessage()
		{
			var whoIsThere = ENet2MessageCreator.CreateENetDeviceInfoWhoIsThere(this, string.Empty, ENetRoutingMode.Forwarding, ENetPasswordType.None, ENetPasswordType.None,
				ENetDeviceGroup.Unspecified, ENetDeviceType.Unspecified, ENetNetworkArea.LocalNet, 9);
			Port.SendMessage(whoIsThere, Port.DeviceBroadcast, 0, 0, 1);
		}

		internal void HandleMessage(IENet2Message message, IPEndPoint sender)
		{
			if (message is ENetDeviceInfoWhoIsThere)
				return;

			if (message is ENetDeviceInfo deviceInfo)
			{
				HandleDeviceInfo(deviceInfo);
				return;
			}

			foreach (var device in Devices.Where(d => Equals(d.IpAddress, sender.Address)))
				device.HandleENet2Message(message);
		}

		internal void DisconnectAll()
		{
			RemoteENetDevice[] devices;
			lock (_devicesAccess)
			{
				devices = _devices.Concat(_offlineDevices).ToArray();
				_devices.Clear();
				_offlineDevices.Clear();
			}

			foreach (var device in devices)
				device.Dispose();
		}

		/// <summary>
		/// Makes the remote device for a device info of a device not known yet; null ignores the
		/// device.
		/// </summary>
		protected virtual RemoteENet2Device GetDeviceForDeviceInfo(ENetDeviceInfo deviceInfo)
		{
			return new RemoteENet2DeviceLegacy(this, deviceInfo, new StringPropertyDescriptor("Name", PropertyAccess.ReadWrite, true, "{0}", string.Empty, 32));
		}

		/// <summary>
		/// Disposes the devices that were reported lost.
		/// </summary>
		protected void DisposeOfflineDevices()
		{
			RemoteENetDevice[] devices;
			lock (_devicesAccess)
			{
				devices = _offlineDevices.ToArray();
				_offlineDevices.Clear();
			}

			foreach (var device in devices)
				device.Dispose();
		}

		private void HandleDeviceInfo(ENetDeviceInfo deviceInfo)
		{
			RemoteENetDevice knownDevice;
			lock (_devicesAccess)
			{
				knownDevice = _devices.FirstOrDefault(d => d.IsTargetOf(deviceInfo));
			}

			if (knownDevice != null)
			{
				knownDevice.HandleENet2Message(deviceInfo);
				return;
			}

			var newDevice = GetDeviceForDeviceInfo(deviceInfo);
			if (newDevice == null)
				return;

			lock (_devicesAccess)
			{
				_devices.Add(newDevice);
			}

			OnEvent?.Invoke(this, new ENetPortDiscoveryEventArgs(ENetDiscoveryEvent.Discovered, newDevice));
		}

		private void HandleKeepAliveTimer(object state)
		{
			var lost = new List<RemoteENetDevice>();
			lock (_devicesAccess)
			{
				foreach (var device in _devices.OfType<RemoteENet2Device>())
				{
					if (device.KeepAliveTick())
						lost.Add(device);
				}

				// A lost device leaves the list before it is reported, so that nobody takes it
				// for a replacement of itself.
				foreach (var device in lost)
				{
					_devices.Remove(device);
					_offlineDevices.Add(device);
					device.IsOnline = false;
				}
			}

			foreach (var device in lost)
				OnEvent?.Invoke(this, new ENetPortDiscoveryEventArgs(ENetDiscoveryEvent.Lost, device));
		}
	}
}
