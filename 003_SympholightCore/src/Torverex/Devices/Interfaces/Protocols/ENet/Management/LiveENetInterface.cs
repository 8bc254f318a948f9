using System;
using Torverex.Contracts.Internal.Common;
using Torverex.Devices.Contracts.Internal.Interfaces.Protocols.ENet.Management.EventArgs;
using Torverex.Contracts.Internal.Devices;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Enet.Protocol;
using Torverex.Devices.Contracts.Internal.Interfaces.Protocols.ENet.Management;
using Torverex.Devices.DeviceManagement;
using Torverex.Devices.ENet.Management;
using Torverex.Devices.ENet.Protocol;
using Torverex.Devices.Interfaces;

namespace Torverex.Devices.Interfaces.Protocols.ENet.Management
{
	/// <summary>
	/// A controller reached over ENet. The remote device representing it may change (another
	/// network port, a restart); the interface stays and follows it. Without a remote device the
	/// controller is offline.
	/// </summary>
	public abstract class LiveENetInterface<TIdentifier> : LiveDevice<TIdentifier>, ILiveENetInterface<TIdentifier>, IConnectionBasedLiveInterface
	{
		private RemoteENetDevice _device;
		private ENetDeviceType _eNetDeviceType;
		private IDeviceConfiguration _deviceConfiguration;

		protected LiveENetInterface(DevicesManager devicesManager, RemoteENetDevice device, LiveDeviceType deviceType)
			: base(devicesManager, deviceType)
		{
			_eNetDeviceType = device?.DeviceType ?? ENetDeviceType.Unspecified;
		}

		public RemoteENetDevice Device => _device;

		public ENetDeviceType ENetDeviceType => _eNetDeviceType;

		public bool IsConnected => _device != null && _device.IsOnline;

		public override bool IsOnline => IsConnected;

		public override bool IsAvailable => IsConnected && _device.CanUseIp;

		/// <summary>
		/// The configuration last reported; it stays while the controller is offline.
		/// </summary>
		public override IDeviceConfiguration DeviceConfiguration => _deviceConfiguration;

		public event EventHandler<ValueChangedEventArgs<bool>> IsConnectedChanged;

		public event EventHandler NotificationButtonPressed;

		public abstract bool Represents(RemoteENetDevice device);

		public bool ResetDevice()
		{
			return _device != null && _device.ResetDevice();
		}

		public void SetEnableDeviceNotification(bool enable)
		{
			_device?.SetEnableDeviceNotification(enable);
		}

		public bool SetRunlevel(ENetRunlevel runlevel)
		{
			return _device != null && _device.SetRunlevel(runlevel);
		}

		/// <summary>
		/// No firmware files come with this program, so no update is at hand.
		/// </summary>
		public virtual bool IsFirmwareUpdateAvailable(out bool isCriticalUpdate, out VersionNo newerVersion)
		{
			isCriticalUpdate = false;
			newerVersion     = VersionNo.Empty;
			return false;
		}

		public virtual bool UpdateFirmware(object token, bool retryOnError, bool ignorePreviousVersion)
		{
			return false;
		}

		/// <summary>
		/// The remote device offers no file transfer here, so nothing is queued.
		/// </summary>
		public virtual bool EnqueueFirmwareUpload(object token, string description, bool clearFileSystem, System.IO.Stream data)
		{
			return false;
		}

		public virtual bool EnqueueFileUpload(object token, string fileName, string version, ENetRunlevel requiredRunlevel, bool clearFileSystem, byte[] data)
		{
			return false;
		}

		// No upload is ever queued (see above), so these are never raised and there is nothing to cancel.
		public event EventHandler<ValueEventArgs<object>> FileTransferChanged { add { } remove { } }

		public event EventHandler<ENetFileTransferStateEventArgs> FileTransferStateChanged { add { } remove { } }

		public event EventHandler<ENetFileTransferStatisticsEventArgs> FileTransferStatisticsChanged { add { } remove { } }

		public virtual void CancelFileTransfers()
		{
		}

		bool IManagedENetInterface.IsFirmwareUpdateAvailable(out bool isCriticalUpdate, out IVersionNo newerVersion)
		{
			var available = IsFirmwareUpdateAvailable(out isCriticalUpdate, out VersionNo version);
			newerVersion = version;
			return available;
		}

		/// <summary>
		/// Follows another remote device (null: none, the controller is offline).
		/// </summary>
		protected void SetRemoteDevice(RemoteENetDevice device)
		{
			if (ReferenceEquals(_device, device))
				return;

			var wasConnected = IsConnected;

			if (_device != null)
			{
				_device.DeviceConfiguration.Changed -= OnDeviceConfigurationChanged;
				_device.NotificationButtonPressed   -= OnNotificationButtonPressed;
			}

			_device = device;
			if (device != null)
			{
				_eNetDeviceType      = device.DeviceType;
				_deviceConfiguration = device.DeviceConfiguration;
				Name                 = device.Name;
				device.DeviceConfiguration.Changed += OnDeviceConfigurationChanged;
				device.NotificationButtonPressed   += OnNotificationButtonPressed;
			}

			RaiseIsOnlineChanged();
			if (wasConnected != IsConnected)
				IsConnectedChanged?.Invoke(this, new ValueChangedEventArgs<bool>(wasConnected, IsConnected));
		}

		private void OnNotificationButtonPressed(object sender, EventArgs e)
		{
			NotificationButtonPressed?.Invoke(this, EventArgs.Empty);
		}

		private void OnDeviceConfigurationChanged(object sender, EventArgs e)
		{
			var device = _device;
			if (device != null)
				Name = device.Name;
		}
	}
}
