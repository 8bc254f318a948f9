/*
 * Holds the configured device entries plus an index of every registered live device keyed by
 * (type, identifier). Live device repositories register and unregister their devices here, and
 * each registration relinks the configured entries whose Type and LiveDeviceIdentifier match by
 * ordinal comparison.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Torverex.Fundamentals.DependencyInjection;
using Torverex.DistributedData;

namespace Torverex.Controllers.DeviceManagement
{
	[SingletonService(typeof(ConfiguredDeviceRepository), typeof(DistributedRepository))]
	public sealed class ConfiguredDeviceRepository : DistributedRepository<ConfiguredDevice>
	{
		public const int CurrentVersion = 1;

		private readonly ConcurrentDictionary<(string type, string liveDeviceIdentifier), LiveDevice> _liveDevices
			= new();
		
		public ConfiguredDeviceRepository(InstanceRepositoryPool instanceRepositoryPool, IEnumerable<FunctionRepository> functionRepositories)
			: base(instanceRepositoryPool, "Devices", functionRepositories, false, CurrentVersion)
		{}

		internal LiveDevice FindLiveDevice([DisallowNull] string type, [DisallowNull] string liveDeviceIdentifier)
		{
			_liveDevices.TryGetValue((type, liveDeviceIdentifier), out var liveDevice);
			return liveDevice;
		}
		
		internal IEnumerable<LiveDevice> GetDevicesBySource(DistributedRepository source)
		{
			return _liveDevices.Values.Where(device => device.Owner == source);
		}
		
		internal void AddLiveDevice([DisallowNull] LiveDevice liveDevice)
		{
			// A device already registered under the same key is detached from its configured entry
			// before it is replaced.
			if(_liveDevices.TryGetValue((liveDevice.Type, liveDevice.Identifier), out var existingDevice))
			{
				existingDevice.SetConfiguredDevice(null);
			}

			_liveDevices[(liveDevice.Type, liveDevice.Identifier)] = liveDevice;

			foreach(var configuredDevice in Objects)
			{
				if(string.CompareOrdinal(configuredDevice.Type, liveDevice.Type) == 0
				   && string.CompareOrdinal(configuredDevice.LiveDeviceIdentifier.Value, liveDevice.Identifier) == 0)
				{
					configuredDevice.UpdateLiveConnection(liveDevice);
				}
			}
		}

		internal void RemoveLiveDevice([DisallowNull] LiveDevice liveDevice)
		{
			// The linked entry is read before detaching, because detaching sets ConfiguredDevice
			// to null.
			var configuredDevice = liveDevice.ConfiguredDevice;
			liveDevice.SetConfiguredDevice(null);
			
			((ICollection<KeyValuePair<(string type, string liveDeviceIdentifier), LiveDevice>>)_liveDevices).Remove(
				new KeyValuePair<(string type, string liveDeviceIdentifier), LiveDevice>((liveDevice.Type, liveDevice.Identifier), liveDevice));

			// The key is removed only while it still maps to this instance, so a replacement added
			// under the same key stays registered; since the live device was detached above,
			// UpdateLiveConnection(null) only clears the entry's LiveDevice.
			if (configuredDevice == null)
				return;

			configuredDevice.UpdateLiveConnection(null);
		}
		
		protected override ConfiguredDevice Construct(string type, string identifier)
		{
			return new ConfiguredDevice(this, type, identifier);
		}
	}
}
