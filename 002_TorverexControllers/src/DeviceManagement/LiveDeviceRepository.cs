/*
 * Base repository for live devices that mirrors its contents into a ConfiguredDeviceRepository:
 * creation registers a device, deletion unregisters it, and a reload reconciles the two sets.
 */
using System;
using System.Collections.Generic;
using Torverex.DistributedData;

namespace Torverex.Controllers.DeviceManagement
{
	public abstract class LiveDeviceRepository<TDeviceType> : DistributedRepository<TDeviceType>
		where TDeviceType : LiveDevice
	{
		internal ConfiguredDeviceRepository ConfiguredDeviceRepository { get; }

		protected LiveDeviceRepository(InstanceRepositoryPool instanceRepositoryPool, string name, ConfiguredDeviceRepository configuredDeviceRepository, IEnumerable<FunctionRepository> functionRepositories, int version)
			: base(instanceRepositoryPool, name, functionRepositories, true, version)
		{
			ConfiguredDeviceRepository = configuredDeviceRepository;
		}
		
		protected override void OnObjectCreated(TDeviceType newObject)
		{
			base.OnObjectCreated(newObject);
			ConfiguredDeviceRepository.AddLiveDevice(newObject);
		}

		protected override void OnObjectDeleted(TDeviceType oldObject)
		{
			base.OnObjectDeleted(oldObject);
			ConfiguredDeviceRepository.RemoveLiveDevice(oldObject);
		}
		
		protected override void OnReload()
		{
			base.OnReload();
			
			// When restoring, compare all the objects and adjust what's in the configured device repo to match
			List<LiveDevice> added = new(), removed = new(ConfiguredDeviceRepository.GetDevicesBySource(this));
			// Starting from everything registered for this source, each current object found is
			// struck out and the rest count as new; for example registered {A, B} and current {B,
			// C} leave removed {A} and added {C}.
			foreach (TDeviceType newLiveDevice in Objects)
			{
				int index = removed.IndexOf(newLiveDevice);
				if (index == -1)
					added.Add(newLiveDevice);
				else
					removed.RemoveAt(index);
			}

			// Stale devices are unregistered before the new ones are registered.
			for (int i = 0; i < removed.Count; ++i)
				ConfiguredDeviceRepository.RemoveLiveDevice(removed[i]);

			for (int i = 0; i < added.Count; ++i)
				ConfiguredDeviceRepository.AddLiveDevice(added[i]);
		}
	}
}
