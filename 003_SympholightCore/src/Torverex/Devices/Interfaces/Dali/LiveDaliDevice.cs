using System;
using Torverex.Base.Devices;
using Torverex.Contracts.Internal.Devices;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Types;
using Torverex.Devices.Contracts.Internal.Dali.Engine;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Interfaces.Dali;
using Torverex.Devices.DeviceManagement;
using Torverex.Devices.Interfaces.Dali.Topology;

namespace Torverex.Devices.Interfaces.Dali
{
	/// <summary>
	/// A device found on a DALI line, known by its address on the line. Its state comes from the
	/// line (ExternalDaliLine): online, address collision, waiting for a new address, and the
	/// status text, which is also its configuration's status property.
	/// </summary>
	public class LiveDaliDevice : LiveDevice<DaliDeviceAddress>, ILiveDaliDevice
	{
		private readonly LiveDaliDeviceConfiguration _configuration;
		private bool _isOnline;

		public LiveDaliDevice(DevicesManager devicesManager, ILiveDaliDevice parentLiveDevice, DaliDeviceAddress realDeviceAddress, IDaliLineEngine lineEngine,
			ISystemDeviceType type, StringPropertyDescriptor statusProperty, bool isCollisionDetected)
			: base(devicesManager, LiveDeviceType.Dali)
		{
			Identifier = realDeviceAddress;
			ParentLiveDevice = parentLiveDevice;
			LineEngine = lineEngine;
			Type = type;
			IsCollision = isCollisionDetected;
			_configuration = new LiveDaliDeviceConfiguration(statusProperty);
			Name = type?.DisplayName + " " + realDeviceAddress.ShortAddress + (realDeviceAddress.InstanceNo == 255 ? string.Empty : "." + realDeviceAddress.InstanceNo);
		}

		public DaliDeviceAddress RealDeviceAddress => Identifier;

		public ISystemDeviceType Type { get; }

		public ILiveDaliDevice ParentLiveDevice { get; }

		/// <summary>
		/// The engine of the line the device is on.
		/// </summary>
		public IDaliLineEngine LineEngine { get; }

		public string LineName => LineEngine?.DisplayName ?? string.Empty;

		public override bool IsOnline => _isOnline;

		public override bool IsAvailable => _isOnline && !IsCollision;

		public override IDeviceConfiguration DeviceConfiguration => _configuration;

		public bool HasSystemDevice => SystemDevice != null;

		public bool IsCollision { get; private set; }

		public bool IsWaitForUpdate { get; private set; }

		public string DeviceStatus
		{
			get => _configuration.Status;
			set
			{
				_configuration.Status = value;
				RaiseLivePropertyChanged();
			}
		}

		public event EventHandler HasSystemDeviceChanged;

		/// <summary>
		/// Whether the live values of the device can be edited may have changed (the device came
		/// online or went offline, or a value the editing depends on changed).
		/// </summary>
		public event EventHandler IsLivePropertyEditableChanged;

		/// <summary>
		/// A value the device reported (its status, a level, a setting) changed.
		/// </summary>
		public event EventHandler LivePropertyChanged;

		protected void RaiseIsLivePropertyEditableChanged()
		{
			IsLivePropertyEditableChanged?.Invoke(this, EventArgs.Empty);
		}

		protected void RaiseLivePropertyChanged()
		{
			LivePropertyChanged?.Invoke(this, EventArgs.Empty);
		}

		public ISystemDevice GetSystemDevice()
		{
			return SystemDevice;
		}

		public override void AssignSystemDevice(ISystemDevice systemDevice)
		{
			base.AssignSystemDevice(systemDevice);
			HasSystemDeviceChanged?.Invoke(this, EventArgs.Empty);
		}

		public override void RemoveSystemDevice()
		{
			base.RemoveSystemDevice();
			HasSystemDeviceChanged?.Invoke(this, EventArgs.Empty);
		}

		public void SetIsOnline(bool isOnline)
		{
			if (_isOnline == isOnline)
				return;

			_isOnline = isOnline;
			RaiseIsOnlineChanged();
			RaiseIsLivePropertyEditableChanged();
		}

		public void SetIsCollision(bool isCollision)
		{
			if (IsCollision == isCollision)
				return;

			IsCollision = isCollision;
			RaiseIsOnlineChanged();
			RaiseIsLivePropertyEditableChanged();
		}

		public void SetIsWaitForUpdate(bool isWaitForUpdate)
		{
			IsWaitForUpdate = isWaitForUpdate;
		}

		/// <summary>
		/// The values of a live DALI device shown with it: its status, as the line reports it.
		/// </summary>
		private sealed class LiveDaliDeviceConfiguration : Topology.DaliDeviceConfiguration
		{
			private readonly StringPropertyDescriptor _statusProperty;

			public LiveDaliDeviceConfiguration(StringPropertyDescriptor statusProperty)
				: base(new StringPropertyDescriptor("Name", PropertyAccess.ReadOnly, true, null, string.Empty))
			{
				_statusProperty = statusProperty;
				if (_statusProperty != null)
					RegisterProperty(_statusProperty);
			}

			public string Status
			{
				get => _statusProperty == null ? string.Empty : GetPropertyValue(_statusProperty);
				set
				{
					if (_statusProperty != null)
						SetPropertyValueInternal(_statusProperty, value ?? string.Empty);
				}
			}
		}
	}
}
