using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using log4net;
using Torverex.Contracts.Internal.Common;
using Torverex.Devices.Contracts.Internal.Interfaces.Protocols.ENet.Management.EventArgs;
using Torverex.Contracts.Internal.Devices;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Enet.Protocol;
using Torverex.Devices.Contracts.Internal.Interfaces.Protocols.ENet.Management;
using Torverex.Devices.Contracts.Internal.Enet.Management;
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
		private const int PartTries = 5;

		private static readonly ILog Log = LogManager.GetLogger(typeof(LiveENetInterface<TIdentifier>));

		private readonly Queue<ENetFileTransfer> _fileTransfers = new Queue<ENetFileTransfer>();
		private ENetFileTransfer _runningFileTransfer;
		private bool _sendingFileTransfers;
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
		/// Queues the firmware image read from the stream, from where it stands (the stream is put
		/// back there, so that the next controller reads the same image); false when the
		/// controller takes no upload or cannot be reached.
		/// </summary>
		public virtual bool EnqueueFirmwareUpload(object token, string description, bool clearFileSystem, System.IO.Stream data)
		{
			var start = data.Position;
			var image = new System.IO.MemoryStream();
			data.CopyTo(image);
			data.Position = start;
			return EnqueueFileTransfer(new ENetFileTransfer(token, description, null, ENetRunlevel.Unknown, true, clearFileSystem, image.ToArray()));
		}

		public virtual bool EnqueueFileUpload(object token, string fileName, string version, ENetRunlevel requiredRunlevel, bool clearFileSystem, byte[] data)
		{
			return EnqueueFileTransfer(new ENetFileTransfer(token, fileName, version, requiredRunlevel, false, clearFileSystem, data));
		}

		/// <summary>
		/// A transfer was queued or ended (its token).
		/// </summary>
		public event EventHandler<ValueEventArgs<object>> FileTransferChanged;

		public event EventHandler<ENetFileTransferStateEventArgs> FileTransferStateChanged;

		/// <summary>
		/// The running transfer sent a part; null arguments once no transfer is left.
		/// </summary>
		public event EventHandler<ENetFileTransferStatisticsEventArgs> FileTransferStatisticsChanged;

		public virtual void CancelFileTransfers()
		{
			lock (_fileTransfers)
			{
				_fileTransfers.Clear();
				if (_runningFileTransfer != null)
					_runningFileTransfer.IsCancelled = true;
			}

			FileTransferChanged?.Invoke(this, new ValueEventArgs<object>(null));
		}

		bool IManagedENetInterface.IsFirmwareUpdateAvailable(out bool isCriticalUpdate, out IVersionNo newerVersion)
		{
			var available = IsFirmwareUpdateAvailable(out isCriticalUpdate, out VersionNo version);
			newerVersion = version;
			return available;
		}

		/// <summary>
		/// Queues a transfer for an ENet2 controller that can be reached (as ResetDevice tells);
		/// the queue is sent in order, one part at a time, by a worker of its own.
		/// </summary>
		private bool EnqueueFileTransfer(ENetFileTransfer transfer)
		{
			if (!(_device is RemoteENet2Controller device) || !device.Available || !device.CanUseIp || transfer.PartCount > ushort.MaxValue)
				return false;

			lock (_fileTransfers)
			{
				_fileTransfers.Enqueue(transfer);
				if (!_sendingFileTransfers)
				{
					_sendingFileTransfers = true;
					new Thread(SendFileTransfers) { IsBackground = true, Name = "ENet file upload " + Name }.Start();
				}
			}

			FileTransferChanged?.Invoke(this, new ValueEventArgs<object>(transfer.Token));
			return true;
		}

		/// <summary>
		/// Sends the queued transfers to the controller the interface follows, each part tried
		/// PartTries times; a transfer whose part is not answered is dropped.
		/// </summary>
		private void SendFileTransfers()
		{
			while (true)
			{
				ENetFileTransfer transfer;
				lock (_fileTransfers)
				{
					if (_fileTransfers.Count == 0)
					{
						_runningFileTransfer  = null;
						_sendingFileTransfers = false;
						break;
					}

					transfer = _runningFileTransfer = _fileTransfers.Dequeue();
				}

				FileTransferStateChanged?.Invoke(this, new ENetFileTransferStateEventArgs(ENetFileTransferState.FileTransferRunning));
				var watch = Stopwatch.StartNew();
				var sent  = 0;
				var tries = 0;
				while (sent < transfer.PartCount && !transfer.IsCancelled && tries < PartTries)
				{
					if (_device is RemoteENet2Controller device && device.Available && transfer.SendPart(device, sent))
					{
						sent++;
						tries = 0;
						FileTransferStatisticsChanged?.Invoke(this, new ENetFileTransferStatisticsEventArgs(ENetFileTransferState.FileTransferRunning, transfer.FileName,
							Math.Min((long) sent * ENetFileTransfer.PartSize, transfer.Data.Length), transfer.Data.Length, watch.Elapsed));
					}
					else
						tries++;
				}

				if (sent == transfer.PartCount)
					Log.InfoFormat("{0} {1} uploaded to {2} ({3} bytes).", transfer.IsFirmware ? "Firmware" : "File", transfer.FileName, Name, transfer.Data.Length);
				else if (!transfer.IsCancelled)
					Log.WarnFormat("Upload of {0} to {1} failed: part {2} of {3} not answered.", transfer.FileName, Name, sent + 1, transfer.PartCount);
				FileTransferChanged?.Invoke(this, new ValueEventArgs<object>(transfer.Token));
			}

			FileTransferStatisticsChanged?.Invoke(this, null);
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
