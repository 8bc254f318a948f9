using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using A;
using Torverex.Base.Utils;
using Torverex.Contracts.Internal;
using Torverex.Contracts.Internal.Common;
using Torverex.Contracts.Internal.Devices;
using Torverex.Devices.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.DeviceManagement;
using Torverex.Devices.ENet.Management;
using Torverex.Devices.ENet.Protocol;
using Torverex.Devices.Interfaces.Protocols.ENet.Management;
using SympholightCore.Controllers.RemoteControl;
using SympholightCore.Cooperation.Management;
using SympholightCore.Cooperation.Model;
using SympholightCore.ENet.Management;

namespace SympholightCore.Cooperation
{
	/// <summary>
	/// Wraps a device communicating via ENet2.
	/// </summary>
	public class LiveENet2InterfaceSympholight : LiveENetInterface<Guid>, Torverex.Devices.Contracts.Internal.Interfaces.Protocols.ENet.Management.ILiveENet2InterfaceSympholight
	{
		private readonly CooperationManager _cooperationManager;
		protected readonly RemoteInstanceManager _remoteInstanceManager;
		private readonly List<SympholightRemoteENet2Device> _alternativeDevices;
		private Tuple<int, int, bool> _deviceStatus;
		private int _lastStatusUpdate;
		private string _lastName;
		/// <summary>
		/// Initializes a new instance of the <see cref="LiveENet2InterfaceSympholight"/> class
		/// from a remote device.
		/// </summary>
		/// <param name="devicesManager">The devices manager.</param>
		/// <param name="remoteInstanceManager">The remote instance manager.</param>
		/// <param name="cooperationManager">The cooperation manager.</param>
		/// <param name="discoveryDevice">A remote ENet device after their initial
		/// discovery and configuration.</param>
		internal LiveENet2InterfaceSympholight(DevicesManager devicesManager,
			RemoteInstanceManager remoteInstanceManager,
			CooperationManager cooperationManager,
			SympholightRemoteENet2Device discoveryDevice)
			: base(devicesManager, discoveryDevice,
				LiveDeviceType.ENet2Sympholight)
		{
			// Alternative devices share this instance id; their messages are forwarded like the
			// main device's until the main device is replaced.
			_alternativeDevices = new List<SympholightRemoteENet2Device>();
			// Sentinel status of -1 controllers in show, -1 connected and muted, so the first
			// configuration change always differs and raises DeviceStatusChanged.
			_deviceStatus = new Tuple<int, int, bool>(-1, -1, true);
			// Starts the 30 second window after which an unchanged status is still re-raised.
			_lastStatusUpdate = Environment.TickCount;
			// Empty so the first configuration change with any non-empty name raises a name
			// change.
			_lastName = string.Empty;

			// Remember our external / global devices...
			_remoteInstanceManager = remoteInstanceManager;
			_cooperationManager = cooperationManager;

			// We require the remote devices at construction time.
			if (discoveryDevice == null)
			{
				// The null check comes after the field assignments, so a null device still fails
				// before Identifier or UpdateDevice touch it.
				throw new ArgumentNullException(EHC.H(312341));
			}

			// Now we have the device we are able to assign the device properties.
			Identifier = discoveryDevice.InstanceId;
			// Identifier must be set first, because UpdateDevice may register this instance with
			// the remote instance manager.
			UpdateDevice(discoveryDevice);

			// Taken once from discovery; later changes arrive only through configuration change
			// events.
			PerformanceIndex = discoveryDevice.PerformanceIndex;
		}

		/// <inheritdoc />
		public IEnumerable<IPAddress> AlternativeIpAddresses => _alternativeDevices.Select(e => e.IpAddress);

		/// <inheritdoc />
		public override bool IsAvailable
		{
			get
			{
				// Available only when the current device is a RemoteENet2Device that is both
				// available and reachable over IP; a null device counts as unavailable.
				return Device is RemoteENet2Device { Available: true, CanUseIp: true };
			}
		}

		/// <inheritdoc />
		public CooperationDevice CooperationDevice { get; private set; }

		/// <inheritdoc />
		public event EventHandler<ValueChangedEventArgs<Tuple<int, int, bool>>> DeviceStatusChanged;

		/// <summary>
		/// Fires when the device status has changed.
		/// </summary>
		/// <param name="e">The event data.</param>
		private void OnDeviceStatusChanged(ValueChangedEventArgs<Tuple<int, int, bool>> e)
			=> DeviceStatusChanged?.Invoke(this, e);

		/// <inheritdoc />
		public uint PerformanceIndex { get; private set; }

		/// <inheritdoc />
		public event EventHandler<ValueChangedEventArgs<uint>> PerformanceIndexChanged;

		/// <inheritdoc cref="PerformanceIndexChanged" />
		private void OnPerformanceIndexChanged(ValueChangedEventArgs<uint> e) =>
			PerformanceIndexChanged?.Invoke(this, e);

		/// <summary>
		/// Raised after the remote instance manager and cooperation manager have both handled the
		/// message.
		/// </summary>
		internal event EventHandler<ENet2MessageReceivedEventArgs> MessageReceived;

		/// <summary>
		/// Raised when the instance's name changes (old and new name).
		/// </summary>
		public event EventHandler<ValueChangedEventArgs<string>> DeviceNameChanged;

		/// <summary>
		/// Raised when the instance's notification button is pressed.
		/// </summary>
		public event EventHandler DeviceNotificationOccurred
		{
			add => NotificationButtonPressed += value;
			remove => NotificationButtonPressed -= value;
		}

		/// <summary>
		/// Whether the instance shows its notification (blinks); setting it tells the device.
		/// </summary>
		public override bool IsDeviceNotificationEnabled
		{
			get => _isDeviceNotificationEnabled;
			set
			{
				_isDeviceNotificationEnabled = value;
				SetEnableDeviceNotification(value);
			}
		}

		private bool _isDeviceNotificationEnabled;
		/// <summary>
		/// Item1 of the status tuple; -1 until the first configuration change.
		/// </summary>
		public int ControllersInShow => _deviceStatus.Item1;

		/// <summary>
		/// Item2 of the status tuple; -1 until the first configuration change.
		/// </summary>
		public int ConnectedControllers => _deviceStatus.Item2;

		/// <summary>
		/// Item3 of the status tuple; true until the first configuration change.
		/// </summary>
		public bool IsMuted => _deviceStatus.Item3;

		/// <summary>
		/// Always false: the ENet layer drops this instance's own datagrams, so an instance found
		/// on the network is another one.
		/// </summary>
		public bool IsSelf => false;

		/// <summary>
		/// Returns whether the device supports HTTP file uploads.
		/// </summary>
		/// <returns>
		/// <see langword="False" /> if device does not, <see langword="true" />
		/// otherwise.
		/// </returns>
		public bool SupportsFileUpload()
		{
			return false;
		}

		/// <summary>
		/// Returns whether a firmware update for the current hardware interface is
		/// available.
		/// </summary>
		/// <param name="isCriticalUpdate">
		/// When this method returns, indicates whether a critical but optional
		/// firmware update is available via <paramref name="newerVersion"/>,
		/// <see langword="false"/> otherwise.
		/// </param>
		/// <param name="newerVersion">
		/// When this method returns, contains the available version of the 
		/// firmware when available, <see cref="VersionNo.Empty"/> otherwise.
		/// </param>
		/// <returns>
		/// <see langword="True"/> if a firmware update is available,
		/// <see langword="false"/> otherwise.
		/// </returns>
		public override bool IsFirmwareUpdateAvailable(out bool isCriticalUpdate,
			out VersionNo newerVersion)
		{
			isCriticalUpdate = false;
			newerVersion = VersionNo.Empty;
			return false;
		}

		/// <summary>
		/// Updates the firmware for the current device (if there is any).
		/// </summary>
		/// <param name="token">
		/// An optional token providing information for upload management.
		/// </param>
		/// <param name="retryOnError">
		/// <see langword="True"/> when a upload should be retried on the odd
		/// error, <see langword="false"/> otherwise
		/// </param>
		/// <param name="ignorePreviousVersion">
		/// <see langword="true"/> to indicate that any update mechanism might
		/// ignore the current firmware version and force an update,
		/// <see langword="false"/> otherwise.
		/// </param>
		/// <returns>
		/// <see langword="True"/> if a firmware update is requested,
		/// <see langword="false"/> otherwise.
		/// </returns>
		public override bool UpdateFirmware(object token, bool retryOnError,
			bool ignorePreviousVersion)
		{
			return false;
		}

		/// <summary>
		/// Associates a system device with the connected live device representation.
		/// </summary>
		/// <param name="systemDevice">The system device.</param>
		public override void AssignSystemDevice(ISystemDevice systemDevice)
		{
			// Do nothing for our controller
		}

		/// <inheritdoc />
		public void AssignCooperationDevice(CooperationDevice cooperationDevice)
		{
			// The cooperation device takes over this instance's identifier, which is also the
			// model's dictionary key.
			cooperationDevice.HardwareId = Identifier;
			CooperationDevice = cooperationDevice;
		}

		/// <summary>
		/// Removes the association with a system device for the connected live
		/// device representation.
		/// </summary>
		public override void RemoveSystemDevice()
		{
			// Do nothing			
		}

		/// <inheritdoc />
		public void RemoveCooperationDevice() => CooperationDevice = null;

		/// <summary>
		/// Disconnects the current device interfaces in preparation for a device
		/// removal.
		/// </summary>
		/// <remarks>
		/// Currently does not need to do anything.
		/// </remarks>
		public void DisconnectInterfaces()
		{
		}

		/// <summary>
		/// Creates the file upload process for this device.
		/// </summary>
		/// <param name="token">
		/// An optional token providing information for upload management.
		/// </param>
		/// <param name="displayName">
		/// The file name presented to the user.
		/// </param>
		/// <param name="fileName">
		/// A file name being part of the file containing the firmware data. The
		/// complete file name including versioning is created by
		/// <see cref="System.String.Format(System.String,System.Object)"/> using
		/// the current instance as argument.
		/// </param>
		/// <param name="requiredRunlevel">
		/// The runlevel required to perform the update.
		/// </param>
		/// <param name="retryOnError">
		/// <see langword="true" /> to automatically try again on upload failures,
		/// <see langword="false" /> otherwise.
		/// </param>
		/// <param name="data">The memory buffer containing the data to upload.</param>
		/// <param name="initialWaitTime">
		/// The maximum amount of time to wait before requesting more bytes to be
		/// written.
		/// </param>
		/// <returns>
		/// The file upload instance for this device.
		/// </returns>
		protected ENetFileTransfer CreateFileUpload(object token,
			string displayName, string fileName,
			ENetRunlevel requiredRunlevel, bool retryOnError,
			byte[] data, int initialWaitTime)
		{
			return null;
		}

		/// <summary>
		/// Gets password for sending a firmware.
		/// </summary>
		/// <returns>
		/// Password for sending a firmware.
		/// </returns>
		protected string GetFirmwarePassword()
		{
			return null;
		}

		/// <summary>
		/// Sets the device for the <see cref="LiveDevice{T}"/>.
		/// </summary>
		/// <param name="device">The ENet device.</param>
		internal void UpdateDevice(RemoteENet2Device device)
		{
			// Unchanged?
			if (device == Device)
				return;

			// Deassign previous device
			if (Device is RemoteENet2Device remoteCore)
			{
				// Every handler attached on assignment is detached here, so the old device no
				// longer calls back into this instance.
				remoteCore.DeviceConnectedToChanged -= OnConnectedToChanged;
				remoteCore.DeviceConfiguration.Changed -= OnDeviceConfigurationChanged;
				remoteCore.ENet2MessageReceived -= OnENet2MessageReceived;
				if (remoteCore.DeviceConfiguration is ENet2DeviceConfigurationSympholight ext)
					ext.OperationInterface = null;

				// Registration with the remote instance manager is undone for the old device
				// before a new one may be registered.
				_remoteInstanceManager.RemoveClient(_remoteInstanceManager.GetRemoteControl(this));
				// Alternative devices belong to the old device and are dropped with it; the new
				// device starts with none.
				for (var index = 0; index < _alternativeDevices.Count; index++)
					_alternativeDevices[index].ENet2MessageReceived -= OnENet2MessageReceived;
				_alternativeDevices.Clear();
			}

			// Assign new device
			SetRemoteDevice(device);
			if (device != null)
			{
				device.DeviceConnectedToChanged += OnConnectedToChanged;
				device.DeviceConfiguration.Changed += OnDeviceConfigurationChanged;
				device.ENet2MessageReceived += OnENet2MessageReceived;
				
				// Only WiFi controller and RcX hardware get a remote instance assigned; other
				// hardware keeps whatever value it has.
				if (device.DeviceConfiguration is ENet2DeviceConfigurationSympholight sym 
					&& device.DeviceConfiguration.GetPropertyValue<SympholightHardwareBase>(ENet2DeviceConfigurationSympholight.HardwareBaseProperty) is 
					SympholightHardwareBase.WiFiController or SympholightHardwareBase.RcX)
				{
					var client = new RemoteControlClient(_remoteInstanceManager.SessionIdentifier, this, Torverex.Base.IoC.Get<IUserAuthorization>());
					_remoteInstanceManager.AddClient(client);
					sym.OperationInterface = client;
				}
			}
		}

		/// <summary>
		/// Adds a device reaching the same instance by another path; a device with the same
		/// DiscoveryDevice is ignored, so handlers are never attached twice.
		/// </summary>
		internal void AddAlternativeDevice(SympholightRemoteENet2Device device)
		{
			for (var index = 0; index < this._alternativeDevices.Count; index++)
			{
				if (this._alternativeDevices[index].DiscoveryDevice == device.DiscoveryDevice)
					return;
			}

			this._alternativeDevices.Add(device);
			device.ENet2MessageReceived += OnENet2MessageReceived;
		}

		/// <inheritdoc />
		public override bool Represents(RemoteENetDevice device)
		{
			return device is SympholightRemoteENet2Device d && d.InstanceId == Identifier;
		}

		private void OnENet2MessageReceived(object sender, ENet2MessageReceivedEventArgs e)
		{
			// Order matters: the managers see each message before outside MessageReceived
			// subscribers.
			(_remoteInstanceManager.GetRemoteControl(this) as RemoteControlClient)?.HandleMessage(e.Message);
			this._cooperationManager.OnMessageReceived(this, e.Message);
			MessageReceived?.Invoke(this, e);
		}

		#region System message handling

		/// <summary>
		/// Handles a change of the device configuration.
		/// </summary>
		/// <param name="sender">The event sender.</param>
		/// <param name="e">The event data.</param>
		private void OnDeviceConfigurationChanged(object sender, EventArgs e)
		{
			// Name Change
			if (string.Compare(_lastName, Name, StringComparison.InvariantCulture) != 0)
			{
				DeviceNameChanged?.Invoke(this, new ValueChangedEventArgs<string>(_lastName, Name));
				_lastName = Name;
			}
			// PerformanceIndex Change
			var performanceIndex = Device.DeviceConfiguration.GetPropertyValue<uint>(ENet2DeviceConfigurationSympholight.PerformanceIndexProperty);
			// The event carries the old value, so the property is updated only after it fires.
			if (performanceIndex != PerformanceIndex)
			{
				OnPerformanceIndexChanged(new ValueChangedEventArgs<uint>(PerformanceIndex, performanceIndex));
				PerformanceIndex = performanceIndex;
			}

			// Device Status Change
			var controllers = Device.DeviceConfiguration.GetPropertyValue<int>(ENet2DeviceConfigurationSympholight.ControllersInShowProperty);
			// Missing properties yield whatever GetPropertyValue returns by default; that value is
			// then compared like any other.
			var connectedControllers = Device.DeviceConfiguration.GetPropertyValue<int>(ENet2DeviceConfigurationSympholight.ConnectedControllersProperty);
			var isMuted = Device.DeviceConfiguration.GetPropertyValue<bool>(ENet2DeviceConfigurationSympholight.IsMutedProperty);

			// Status Update
			if (_deviceStatus.Item1 != controllers ||
				_deviceStatus.Item2 != connectedControllers ||
				_deviceStatus.Item3 != isMuted ||
				Environment.TickCount - _lastStatusUpdate > 30000)
			{
				// The status is re-raised when any part changes or when 30000 ms have passed since
				// the last raise, acting as a periodic refresh. TickCount wraps about every 24.9
				// days; the subtraction still gives the elapsed time across the wrap.
				var newStatus = new Tuple<int, int, bool>(controllers, connectedControllers, isMuted);
				OnDeviceStatusChanged(new ValueChangedEventArgs<Tuple<int, int, bool>>(_deviceStatus, newStatus));
				_deviceStatus = newStatus;
				_lastStatusUpdate = Environment.TickCount;
			}
		}
		#endregion

		#region Event handling

		/// <summary>
		/// Fires when the connection of the device has changed.
		/// </summary>
		/// <param name="sender">The event sender.</param>
		/// <param name="e">The event data.</param>
		private void OnConnectedToChanged(object sender, ENetDeviceConnectedToChangedEventArgs e)
		{
			// Connection changes are passed on as availability changes.
			RaiseIsOnlineChanged();
		}

		#endregion
	}
}
