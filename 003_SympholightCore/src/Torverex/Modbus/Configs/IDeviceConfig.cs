using System;

namespace Torverex.Modbus.Configs
{
	/// <summary>
	/// The register map of a kind of Modbus device: its values and groups of values.
	/// </summary>
	public interface IDeviceConfig
	{
		Guid Id { get; }

		string DisplayName { get; }

		/// <summary>
		/// How often values are read that give no time of their own, in milliseconds.
		/// </summary>
		int DefaultRefreshTime { get; }

		ValueConfigs ValueConfigs { get; }
	}
}
