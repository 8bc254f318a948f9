using System;
using System.Collections.Generic;
using System.Linq;

namespace Torverex.Modbus.Configs
{
	/// <summary>
	/// The device configs a Modbus manager knows, by id.
	/// </summary>
	public sealed class DeviceConfigs
	{
		private readonly List<IDeviceConfig> _configs = new List<IDeviceConfig>();

		public IReadOnlyList<IDeviceConfig> Configs
		{
			get { lock (_configs) return _configs.ToArray(); }
		}

		/// <summary>
		/// Adds a config, replacing one of the same id.
		/// </summary>
		public void AddDeviceConfig(IDeviceConfig config)
		{
			lock (_configs)
			{
				_configs.RemoveAll(c => c.Id == config.Id);
				_configs.Add(config);
			}
		}

		public IDeviceConfig GetDeviceConfigById(Guid id)
		{
			lock (_configs) return _configs.FirstOrDefault(c => c.Id == id);
		}
	}
}
