using System;
using Torverex.Contracts.Internal.Devices;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.DeviceManagement;

namespace Torverex.Devices.DeviceManagement
{
	/// <summary>
	/// Base of the live devices, kept by the device manager, which tells it the system device it
	/// was matched to.
	/// </summary>
	public abstract class LiveDevice : ILiveDevice, ISystemDeviceAssignment
	{
		private string _name = string.Empty;

		protected LiveDevice(DevicesManager devicesManager, LiveDeviceType deviceType)
		{
			DevicesManager = devicesManager;
			DeviceType     = deviceType;
		}

		public LiveDeviceType DeviceType { get; }

		public string Name
		{
			get => _name;
			protected set
			{
				value = value ?? string.Empty;
				if (_name == value)
					return;

				_name = value;
				NameChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		public abstract bool IsOnline { get; }

		public abstract bool IsAvailable { get; }

		public abstract IDeviceConfiguration DeviceConfiguration { get; }

		private bool _isDeviceNotificationEnabled;

		public virtual bool IsDeviceNotificationEnabled
		{
			get => _isDeviceNotificationEnabled;
			set
			{
				if (_isDeviceNotificationEnabled == value)
					return;

				_isDeviceNotificationEnabled = value;
				(this as Torverex.Devices.Contracts.Internal.Interfaces.Protocols.ENet.Management.IManagedENetInterface)?.SetEnableDeviceNotification(value);
			}
		}

		/// <summary>
		/// The system device this live device was matched to, if any.
		/// </summary>
		public ISystemDevice SystemDevice { get; private set; }

		public event EventHandler IsOnlineChanged;

		public event EventHandler IsAvailableChanged;

		public event EventHandler NameChanged;

		protected DevicesManager DevicesManager { get; }

		public abstract string GetIdentifierString();

		/// <summary>
		/// Called by the device manager when the live device is matched to a system device.
		/// </summary>
		public virtual void AssignSystemDevice(ISystemDevice systemDevice)
		{
			SystemDevice = systemDevice;
		}

		/// <summary>
		/// Called by the device manager when the match ends.
		/// </summary>
		public virtual void RemoveSystemDevice()
		{
			SystemDevice = null;
		}

		protected void RaiseIsOnlineChanged()
		{
			IsOnlineChanged?.Invoke(this, EventArgs.Empty);
			IsAvailableChanged?.Invoke(this, EventArgs.Empty);
		}
	}

	/// <summary>
	/// A live device known by an identifier of type TIdentifier.
	/// </summary>
	public abstract class LiveDevice<TIdentifier> : LiveDevice
	{
		protected LiveDevice(DevicesManager devicesManager, LiveDeviceType deviceType)
			: base(devicesManager, deviceType)
		{
		}

		public TIdentifier Identifier { get; protected set; }

		public override string GetIdentifierString()
		{
			return Identifier?.ToString() ?? string.Empty;
		}
	}
}
