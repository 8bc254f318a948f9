/*
 * Base for a device that is actually present, paired with at most one configured entry.
 * SetConfiguredDevice drives the OnAddedToProject and OnRemovedFromProject hooks, and the
 * configuration hooks receive forwarded changes and do nothing by default.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Torverex.DistributedData;

namespace Torverex.Controllers.DeviceManagement
{
	public abstract class LiveDevice : DistributedObject
	{
		public ConfiguredDevice ConfiguredDevice { get; private set; }
		
		protected LiveDevice(DistributedRepository owner, string type, string identifier)
			: base(owner, type, identifier)
		{}
		
		internal void SetConfiguredDevice(ConfiguredDevice configuredDevice)
		{
			if (configuredDevice == ConfiguredDevice)
				return;

			if (configuredDevice is not null)
			{
				// Disconnect from the previous configured device
				if (ConfiguredDevice is not null)
					OnRemovedFromProject();

				// During OnRemovedFromProject above, ConfiguredDevice still names the previous
				// entry; it is swapped only afterwards.
				ConfiguredDevice = configuredDevice;
				OnAddedToProject(configuredDevice);
			}
			else
			{
				if(ConfiguredDevice is not null)
					OnRemovedFromProject();
				
				ConfiguredDevice = null;
			}
		}
		
		protected internal virtual void OnConfigurationUpdate<TValueType>(IDistributedObjectProperty<TValueType> property, TValueType oldValue, TValueType newValue)
		{}
		
		protected internal virtual void OnConfigurationListUpdate<TValueType>(IDistributedObjectListProperty<TValueType> property, IReadOnlyCollection<TValueType> oldList, IReadOnlyCollection<TValueType> newList)
		{}
		
		protected internal virtual void OnConfigurationReload()
		{}
		
		protected abstract void OnAddedToProject([DisallowNull] ConfiguredDevice configuredDevice);
		protected abstract void OnRemovedFromProject();

		/// <summary>
		/// Always refused, so a live device's type, which is part of its lookup key in
		/// ConfiguredDeviceRepository, stays fixed.
		/// </summary>
		protected sealed override bool RequestTypeChange(string newType)
		{
			return false;
		}
	}
}
