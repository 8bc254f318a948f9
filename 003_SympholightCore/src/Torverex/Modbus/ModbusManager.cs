using System;
using System.Diagnostics;
using System.Threading;
using Torverex.Modbus.Configs;
using Torverex.Modbus.Devices;

namespace Torverex.Modbus
{
	/// <summary>
	/// Polls its devices every few milliseconds on a timer of its own.
	/// </summary>
	internal sealed class ModbusManager : IModbusManager, IDisposable
	{
		private const int PollIntervalMilliseconds = 10;

		private readonly Stopwatch _clock = Stopwatch.StartNew();
		private readonly Timer _timer;
		private int _polling;

		public ModbusManager()
		{
			Factory = new ModbusFactory(DeviceConfigs);
			_timer = new Timer(state => Poll(), null, PollIntervalMilliseconds, PollIntervalMilliseconds);
		}

		public ModbusFactory Factory { get; }

		public DeviceConfigs DeviceConfigs { get; } = new DeviceConfigs();

		public ModbusDevices ModbusDevices { get; } = new ModbusDevices();

		public void SetAllDevicesIsActive(bool isActive)
		{
			foreach (var device in ModbusDevices.Devices)
				device.IsActive = isActive;
		}

		public void Dispose()
		{
			_timer.Dispose();
		}

		private void Poll()
		{
			if (Interlocked.Exchange(ref _polling, 1) == 1)
				return;

			try
			{
				var now = _clock.ElapsedMilliseconds;
				foreach (var device in ModbusDevices.Devices)
					(device as SerialModbusDevice)?.Poll(now);
			}
			finally
			{
				_polling = 0;
			}
		}
	}
}
