using System;
using System.Collections.Generic;
using System.Linq;
using Torverex.Contracts.Internal.Common;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Fundamentals.DependencyInjection;

namespace Torverex.Devices.Interfaces.SymplTrace
{
	/// <summary>
	/// The SymplTrace sensor boxes found at run time. While enabled it follows the live devices of
	/// the devices manager and keeps those that are sensor boxes; disabling forgets them.
	/// </summary>
	[SingletonService(typeof(SymplTraceRepository))]
	public sealed class SymplTraceRepository
	{
		private readonly IDevicesManager _devicesManager;
		private readonly object _sync = new object();
		private readonly List<ISymplTraceSensorBox> _sensorBoxes = new List<ISymplTraceSensorBox>();
		private bool _isEnabled;

		public SymplTraceRepository(IDevicesManager devicesManager)
		{
			_devicesManager = devicesManager ?? throw new ArgumentNullException(nameof(devicesManager));
		}

		public event EventHandler SensorBoxesChanged;

		public bool IsEnabled
		{
			get => _isEnabled;
			set
			{
				lock (_sync)
				{
					if (_isEnabled == value)
						return;

					_isEnabled = value;
					if (value)
					{
						_devicesManager.LiveDeviceAdded += OnLiveDeviceAdded;
						_devicesManager.LiveDeviceRemoved += OnLiveDeviceRemoved;
						_sensorBoxes.AddRange(_devicesManager.GetInterfaces().Concat(_devicesManager.GetEndpointDevices()).Select(device => device.LiveDevice).OfType<ISymplTraceSensorBox>().Distinct());
					}
					else
					{
						_devicesManager.LiveDeviceAdded -= OnLiveDeviceAdded;
						_devicesManager.LiveDeviceRemoved -= OnLiveDeviceRemoved;
						_sensorBoxes.Clear();
					}
				}

				SensorBoxesChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		public ISymplTraceSensorBox[] SensorBoxes
		{
			get
			{
				lock (_sync)
				{
					return _sensorBoxes.ToArray();
				}
			}
		}

		private void OnLiveDeviceAdded(object sender, ValueEventArgs<ILiveDevice> e)
		{
			if (!(e.Value is ISymplTraceSensorBox sensorBox))
				return;

			lock (_sync)
			{
				if (!_isEnabled || _sensorBoxes.Contains(sensorBox))
					return;

				_sensorBoxes.Add(sensorBox);
			}

			SensorBoxesChanged?.Invoke(this, EventArgs.Empty);
		}

		private void OnLiveDeviceRemoved(object sender, ValueEventArgs<ILiveDevice> e)
		{
			if (!(e.Value is ISymplTraceSensorBox sensorBox))
				return;

			lock (_sync)
			{
				if (!_sensorBoxes.Remove(sensorBox))
					return;
			}

			SensorBoxesChanged?.Invoke(this, EventArgs.Empty);
		}
	}
}
