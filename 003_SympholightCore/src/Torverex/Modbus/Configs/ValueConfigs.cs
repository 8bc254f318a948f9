using System.Collections.Generic;
using System.Linq;

namespace Torverex.Modbus.Configs
{
	/// <summary>
	/// The values of a device config, in the order they were added, and their groups.
	/// </summary>
	public sealed class ValueConfigs
	{
		private readonly List<IValueConfig> _configs = new List<IValueConfig>();

		public IReadOnlyList<IValueConfig> Configs => _configs;

		public ValueConfigGroups Groups { get; } = new ValueConfigGroups();

		public void AddValueConfig(IValueConfig valueConfig)
		{
			_configs.Add(valueConfig);
		}

		public IValueConfig GetValueConfigByIdentifier(string identifier)
		{
			return _configs.FirstOrDefault(c => c.Identifier == identifier);
		}
	}

	/// <summary>
	/// The groups of values of a device config, and the one shown first.
	/// </summary>
	public sealed class ValueConfigGroups
	{
		private readonly List<IValueConfigGroup> _groups = new List<IValueConfigGroup>();

		public IReadOnlyList<IValueConfigGroup> Groups => _groups;

		public string DefaultGroupIdentifier { get; set; }

		public void AddGroup(IValueConfigGroup group)
		{
			_groups.Add(group);
		}

		/// <summary>
		/// The group named by DefaultGroupIdentifier, or null when there is none of that name.
		/// </summary>
		public IValueConfigGroup GetDefaultGroup()
		{
			return _groups.FirstOrDefault(g => g.Identifier == DefaultGroupIdentifier);
		}
	}
}
