using System;
using System.Collections.Generic;
using System.Linq;

namespace Torverex.Modbus.Devices
{
	/// <summary>
	/// The devices of a Modbus manager, by id.
	/// </summary>
	public sealed class ModbusDevices
	{
		private readonly List<IModbusDevice> _devices = new List<IModbusDevice>();

		public IReadOnlyList<IModbusDevice> Devices
		{
			get { lock (_devices) return _devices.ToArray(); }
		}

		/// <summary>
		/// False for a device whose id is taken already.
		/// </summary>
		public bool AddModbusDevice(IModbusDevice device)
		{
			lock (_devices)
			{
				if (device == null || _devices.Any(d => d.Id == device.Id))
					return false;

				_devices.Add(device);
				return true;
			}
		}

		public bool DeleteModbusDevice(Guid id)
		{
			lock (_devices)
			{
				return _devices.RemoveAll(d => d.Id == id) > 0;
			}
		}

		public IModbusDevice GetDeviceById(Guid id)
		{
			lock (_devices) return _devices.FirstOrDefault(d => d.Id == id);
		}
	}
}
