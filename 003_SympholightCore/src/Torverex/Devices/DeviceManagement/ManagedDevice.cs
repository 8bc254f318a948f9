using System;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Types;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Interfaces.Protocols.ENet.Management;

namespace Torverex.Devices.DeviceManagement
{
	/// <summary>
	/// A device kept by the device manager: a device of the show, the live device matched to it,
	/// or a live device that is not in the show.
	/// </summary>
	public class ManagedDevice : IManagedInterface
	{
		private ISystemDevice _systemDevice;
		private ILiveDevice _liveDevice;

		private readonly DevicesManager _devicesManager;
		private readonly ISystemDeviceType _liveDeviceType;
		private bool _isDeviceNotificationEnabled;

		internal ManagedDevice(DevicesManager devicesManager, ISystemDevice systemDevice, ILiveDevice liveDevice, ISystemDeviceType liveDeviceType = null)
		{
			_devicesManager = devicesManager;
			_systemDevice   = systemDevice;
			_liveDeviceType = liveDeviceType;
			LiveDevice      = liveDevice;
			_reportedDisplayName = DisplayName;
		}

		public Guid SystemDeviceID => _systemDevice?.ID ?? Guid.Empty;

		public bool IsDeviceNotificationEnabled
		{
			get => _isDeviceNotificationEnabled;
			set
			{
				if (_isDeviceNotificationEnabled == value)
					return;

				_isDeviceNotificationEnabled = value;
				(_liveDevice as IManagedENetInterface)?.SetEnableDeviceNotification(value);
			}
		}

		public ISystemDeviceType DeviceType => _systemDevice?.Type ?? _liveDeviceType;

		public ISystemDevice SystemDevice
		{
			get => _systemDevice;
			internal set
			{
				var oldDevice = _systemDevice;
				if (ReferenceEquals(oldDevice, value))
					return;

				_systemDevice = value;
				SystemDeviceChanged?.Invoke(this, new ValueChangedEventArgs<ISystemDevice>(oldDevice, value));
				RaiseDisplayNameChanged();
			}
		}

		public ILiveDevice LiveDevice
		{
			get => _liveDevice;
			internal set
			{
				var oldDevice = _liveDevice;
				if (ReferenceEquals(oldDevice, value))
					return;

				if (oldDevice != null)
				{
					oldDevice.IsOnlineChanged    -= OnLiveDeviceIsOnlineChanged;
					oldDevice.IsAvailableChanged -= OnLiveDeviceIsAvailableChanged;
					oldDevice.NameChanged        -= OnLiveDeviceNameChanged;
					if (oldDevice is IManagedENetInterface oldController)
					{
						oldController.NotificationButtonPressed -= OnLiveDeviceNotificationButtonPressed;
						if (_isDeviceNotificationEnabled)
							oldController.SetEnableDeviceNotification(false);
					}
				}

				_liveDevice = value;
				if (value != null)
				{
					value.IsOnlineChanged    += OnLiveDeviceIsOnlineChanged;
					value.IsAvailableChanged += OnLiveDeviceIsAvailableChanged;
					value.NameChanged        += OnLiveDeviceNameChanged;
					if (value is IManagedENetInterface newController)
					{
						newController.NotificationButtonPressed += OnLiveDeviceNotificationButtonPressed;
						if (_isDeviceNotificationEnabled)
							newController.SetEnableDeviceNotification(true);
					}
				}

				LiveDeviceChanged?.Invoke(this, new ValueChangedEventArgs<ILiveDevice>(oldDevice, value));
				RaiseLiveNameChanged();
				IsOnlineChanged?.Invoke(this, EventArgs.Empty);
				IsAvailableChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// The name in the show, or the live device's name for a device not in the show.
		/// </summary>
		public string Name => _systemDevice?.Name ?? _liveDevice?.Name ?? string.Empty;

		/// <summary>
		/// The name shown; setting it renames the device in the show (a device not in the show
		/// keeps its name).
		/// </summary>
		public string DisplayName
		{
			get => Name;
			set
			{
				if (_systemDevice != null)
					_systemDevice.Name = value;
			}
		}

		public string LiveName => _liveDevice?.Name;

		public bool IsShowElement => _systemDevice != null;

		public bool IsOnline => _liveDevice?.IsOnline ?? false;

		public bool IsAvailable => _liveDevice?.IsAvailable ?? false;

		public event EventHandler<ValueChangedEventArgs<ILiveDevice>> LiveDeviceChanged;

		public event EventHandler<ValueChangedEventArgs<ISystemDevice>> SystemDeviceChanged;

		public event EventHandler IsOnlineChanged;

		public event EventHandler IsAvailableChanged;

		public event EventHandler<ValueChangedEventArgs<string>> DisplayNameChanged;

		public event EventHandler<ValueChangedEventArgs<string>> LiveNameChanged;

		public event EventHandler DeviceNotificationOccurred;

		public void AddToShow(Guid systemDeviceId)
		{
			_devicesManager.AddToShow(this, systemDeviceId);
		}

		private void OnLiveDeviceIsOnlineChanged(object sender, EventArgs e)
		{
			IsOnlineChanged?.Invoke(this, EventArgs.Empty);
		}

		private void OnLiveDeviceIsAvailableChanged(object sender, EventArgs e)
		{
			IsAvailableChanged?.Invoke(this, EventArgs.Empty);
		}

		private void OnLiveDeviceNotificationButtonPressed(object sender, EventArgs e)
		{
			DeviceNotificationOccurred?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Reports the display name with the one reported before (the first report has none
		/// before it).
		/// </summary>
		private void RaiseDisplayNameChanged()
		{
			var oldName = _reportedDisplayName;
			_reportedDisplayName = DisplayName;
			DisplayNameChanged?.Invoke(this, new ValueChangedEventArgs<string>(oldName, _reportedDisplayName));
		}

		private string _reportedDisplayName;

		internal void OnSystemDeviceRenamed()
		{
			RaiseDisplayNameChanged();
		}

		private void OnLiveDeviceNameChanged(object sender, EventArgs e)
		{
			RaiseLiveNameChanged();
			if (_systemDevice == null)
				RaiseDisplayNameChanged();
		}

		private string _reportedLiveName;

		/// <summary>
		/// Reports the live device's name with the one reported before, when it changed.
		/// </summary>
		private void RaiseLiveNameChanged()
		{
			var oldName = _reportedLiveName;
			_reportedLiveName = LiveName;
			if (oldName != _reportedLiveName)
				LiveNameChanged?.Invoke(this, new ValueChangedEventArgs<string>(oldName, _reportedLiveName));
		}
	}
}
