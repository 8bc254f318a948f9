using System;

namespace Torverex.Modbus.Configs
{
	internal sealed class DeviceConfig : IDeviceConfig
	{
		public DeviceConfig(Guid id, string displayName, int defaultRefreshTime)
		{
			Id = id;
			DisplayName = displayName;
			DefaultRefreshTime = defaultRefreshTime;
		}

		public Guid Id { get; }

		public string DisplayName { get; }

		public int DefaultRefreshTime { get; }

		public ValueConfigs ValueConfigs { get; } = new ValueConfigs();
	}
}
