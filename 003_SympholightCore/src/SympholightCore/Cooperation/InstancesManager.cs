/*
 * Keeps the registry of managed cooperation instances, pairing show-side cooperation devices with
 * live network devices, and raises change events when that pairing changes. Each entry point takes
 * the static lock and hands the work to an InstancesMatcher, which shares this class's instance
 * list and both lookup dictionaries. The matcher fills caller-supplied lists with the instances
 * that were added, replaced or removed. After the lock is released, the instance flagged IsSelf is
 * reported on the self event and the others on the general instances event. Show devices
 * registered through AddSystemDevices get two connection events hooked, which feed address and
 * update changes back into the matcher.
 */
using Torverex.Base.Utils;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.Contracts.Internal;
using Torverex.Contracts.Internal.Common;
using Torverex.Devices.DeviceManagement;
using SympholightCore.Cooperation.Management;
using SympholightCore.Cooperation.Model;
using System;
using System.Collections.Generic;

namespace SympholightCore.Cooperation
{
	public sealed class InstancesManager
	{
		/// <summary>
		/// Used only by SympholightAdded, which creates new show entries through it.
		/// </summary>
		private readonly CooperationModel cooperationModel;

		/// <summary>
		/// Handed to the matcher, set on every registered show device through SetManager, and
		/// passed to the model when show entries are created.
		/// </summary>
		internal readonly CooperationManager cooperationManager;

		/// <summary>
		/// The same list object is given to the matcher, which mutates it, so all reads here happen
		/// under syncRoot.
		/// </summary>
		private readonly List<ManagedCooperationDevice> instances = new List<ManagedCooperationDevice>();

		/// <summary>
		/// Shared with the matcher, which maintains it, and read by GetManagedDevice.
		/// </summary>
		private readonly Dictionary<LiveENet2InterfaceSympholight, ManagedCooperationDevice> instancesByLiveDevice = new Dictionary<LiveENet2InterfaceSympholight, ManagedCooperationDevice>();

		/// <summary>
		/// Shared with the matcher and also written by SympholightAdded, always under syncRoot.
		/// </summary>
		private readonly Dictionary<CooperationDevice, ManagedCooperationDevice> instancesByCooperationDevice = new Dictionary<CooperationDevice, ManagedCooperationDevice>();

		private readonly InstancesMatcher matcher;

		/// <summary>
		/// Static, so one lock is shared by every InstancesManager in the process, not one per
		/// object.
		/// </summary>
		private readonly static object syncRoot = new object();

		/// <summary>
		/// Carries instances that are not IsSelf, unless no self handler is attached, in which case
		/// some methods leave the self instance in this event's list.
		/// </summary>
		public event EventHandler<ListChangedEventArgs<ManagedCooperationDevice>> SympholightInstancesChanged;

		public event EventHandler<ListChangedEventArgs<ManagedCooperationDevice>> SelfSympholightInstanceChanged;

		/// <summary>
		/// Raised only by SympholightAdded, pairing an instance with the show entry just created
		/// for it.
		/// </summary>
		public event EventHandler<ListChangedEventArgs<Tuple<ManagedCooperationDevice, CooperationDevice>>> SympholightCooperationInstanceInShowChanged;

		public InstancesManager(CooperationModel cooperationModel, CooperationManager cooperationManager)
		{
			this.cooperationModel = cooperationModel;
			this.cooperationManager = cooperationManager;
			// The matcher receives the live collections by reference, so its changes are visible
			// here without copying.
			matcher = new InstancesMatcher(this, instances, instancesByLiveDevice, instancesByCooperationDevice, cooperationManager);
		}

		public void InitializeCooperation(ISympholightConfigurationInternal configuration)
		{
		}

		public ManagedCooperationDevice GetManagedDevice(CooperationDevice cooperationDevice)
		{
			lock (syncRoot)
			{
				if (!instancesByCooperationDevice.TryGetValue(cooperationDevice, out ManagedCooperationDevice value))
				{
					return null;
				}
				return value;
			}
		}

		/// <summary>
		/// Dictionary.TryGetValue throws on a null key, so liveDevice must not be null. If the live
		/// device is not mapped, it falls back to the show entry it carries, when that entry is
		/// mapped.
		/// </summary>
		public ManagedCooperationDevice GetManagedDevice(LiveENet2InterfaceSympholight liveDevice)
		{
			lock (syncRoot)
			{
				if (!instancesByLiveDevice.TryGetValue(liveDevice, out ManagedCooperationDevice value))
				{
					if (liveDevice.CooperationDevice != null && instancesByCooperationDevice.TryGetValue(liveDevice.CooperationDevice, out value))
					{
						return value;
					}
					return null;
				}
				return value;
			}
		}

		/// <summary>
		/// Returns the first match on hardware id. It returns null when nothing matches or the
		/// match has no live device.
		/// </summary>
		public LiveENet2InterfaceSympholight GetLiveDevice(Guid guid)
		{
			lock (syncRoot)
			{
				foreach (ManagedCooperationDevice current in instances)
				{
					if (current.CooperationDevice != null && current.CooperationDevice.HardwareId == guid)
					{
						return current.LiveDevice;
					}
				}
				return null;
			}
		}

		public ManagedCooperationDevice[] GetSympholightInstances()
		{
			lock (syncRoot)
			{
				// Copying into an array gives callers a snapshot they can iterate without holding
				// the lock while the matcher changes the list.
				ManagedCooperationDevice[] array = new ManagedCooperationDevice[instances.Count];
				for (int i = 0; i < instances.Count; i++)
				{
					array[i] = instances[i];
				}
				return array;
			}
		}

		public List<ManagedCooperationDevice> GetSympholightCoorperationInstances()
		{
			// A new list is built per call, so callers get a filtered snapshot holding only
			// instances whose IsShowElement is set.
			List<ManagedCooperationDevice> result = new List<ManagedCooperationDevice>();
			lock (syncRoot)
			{
				for (int i = 0; i < instances.Count; i++)
				{
					if (instances[i].IsShowElement)
					{
						result.Add(instances[i]);
					}
				}
				return result;
			}
		}

		public bool BreakMatchLiveDeviceToCooperationDevice(ManagedCooperationDevice managedCooperationDevice)
		{
			lock (syncRoot)
			{
				// Unlike the other mutating entry points, this raises none of the change events
				// itself; it only returns the matcher's result.
				return matcher.BreakMatch(managedCooperationDevice);
			}
		}

		/// <summary>
		/// Registers show devices and hooks their command events. The matcher fills the first list
		/// with new instances and the second with existing instances that were replaced.
		/// </summary>
		public void AddSystemDevices(ICollection<CooperationDevice> devices)
		{
			List<ManagedCooperationDevice> list = new List<ManagedCooperationDevice>();
			List<ManagedCooperationDevice> list2 = new List<ManagedCooperationDevice>();
			lock (syncRoot)
			{
				foreach (CooperationDevice device in devices)
				{
					// The manager is set before the handlers are hooked and before the matcher
					// sees the device.
					device.SetManager(cooperationManager);
					// RemoveShowDeviceSympholight detaches these same two handlers, so each device
					// added here should be removed through it to drop the subscriptions.
					device.DeviceConnectedFirst += DeviceOnNewCommand;
					device.DeviceConnected += ReceivedNewCommand;
					matcher.AddSystemDevice(device, list, list2);
				}
			}
			// Events are raised after the lock is released. The self instance is reported alone
			// with Add and then taken out of the list, so it is not reported twice. Example: list
			// [A, S(self), B] with both handlers attached gives the self event [S] and the general
			// event [A, B]. With no self handler, the general event gets [A, S, B].
			if (list.Count > 0)
			{
				ManagedCooperationDevice managedCooperationDevice = GetSelfSympholight(list);
				if (SelfSympholightInstanceChanged != null && managedCooperationDevice != null)
				{
					SelfSympholightInstanceChanged(this, new ListChangedEventArgs<ManagedCooperationDevice>(null, new List<ManagedCooperationDevice> { managedCooperationDevice }, ListAction.Add));
					list.Remove(managedCooperationDevice);
				}
				SympholightInstancesChanged?.Invoke(this, new ListChangedEventArgs<ManagedCooperationDevice>(null, list, ListAction.Add));
			}
			// Replaced instances follow the same split but with ListAction.Replace, and the new
			// items go in the second argument.
			if (list2.Count <= 0)
			{
				return;
			}
			ManagedCooperationDevice managedCooperationDevice2 = GetSelfSympholight(list2);
			if (SelfSympholightInstanceChanged != null && managedCooperationDevice2 != null)
			{
				SelfSympholightInstanceChanged(this, new ListChangedEventArgs<ManagedCooperationDevice>(null, new List<ManagedCooperationDevice> { managedCooperationDevice2 }, ListAction.Replace));
				list2.Remove(managedCooperationDevice2);
			}
			SympholightInstancesChanged?.Invoke(this, new ListChangedEventArgs<ManagedCooperationDevice>(null, list2, ListAction.Replace));
		}

		public void RemoveShowDeviceSympholight(ICollection<CooperationDevice> devices)
		{
			List<ManagedCooperationDevice> list = new List<ManagedCooperationDevice>();
			List<ManagedCooperationDevice> list2 = new List<ManagedCooperationDevice>();
			lock (syncRoot)
			{
				foreach (CooperationDevice device in devices)
				{
					device.DeviceConnectedFirst -= DeviceOnNewCommand;
					device.DeviceConnected -= ReceivedNewCommand;
					matcher.RemoveShowDevice(device, list, list2);
				}
			}
			// Removals put the affected instances in the first (old items) argument with
			// ListAction.Remove.
			if (list.Count > 0)
			{
				ManagedCooperationDevice managedCooperationDevice = GetSelfSympholight(list);
				if (SelfSympholightInstanceChanged != null && managedCooperationDevice != null)
				{
					SelfSympholightInstanceChanged(this, new ListChangedEventArgs<ManagedCooperationDevice>(new List<ManagedCooperationDevice> { managedCooperationDevice }, null, ListAction.Remove));
					list.Remove(managedCooperationDevice);
				}
				SympholightInstancesChanged?.Invoke(this, new ListChangedEventArgs<ManagedCooperationDevice>(list, null, ListAction.Remove));
			}
			if (list2.Count <= 0)
			{
				return;
			}
			ManagedCooperationDevice managedCooperationDevice2 = GetSelfSympholight(list2);
			if (SelfSympholightInstanceChanged != null && managedCooperationDevice2 != null)
			{
				SelfSympholightInstanceChanged(this, new ListChangedEventArgs<ManagedCooperationDevice>(null, new List<ManagedCooperationDevice> { managedCooperationDevice2 }, ListAction.Replace));
				list2.Remove(managedCooperationDevice2);
			}
			SympholightInstancesChanged?.Invoke(this, new ListChangedEventArgs<ManagedCooperationDevice>(null, list2, ListAction.Replace));
		}

		internal void LiveDeviceAdded(LiveENet2InterfaceSympholight liveDevice)
		{
			List<ManagedCooperationDevice> collection = new List<ManagedCooperationDevice>();
			List<ManagedCooperationDevice> collection2 = new List<ManagedCooperationDevice>();
			lock (syncRoot)
			{
				matcher.AddLiveDevice(liveDevice, collection, collection2);
			}
			// Unlike the add and remove methods, this branch is either-or. If a self instance is
			// present and a self handler is attached, only the self event fires and the rest of
			// the collection is not reported. Example: [S, A] gives the self event [S] and no
			// general event. With no self instance, the whole collection goes to the general
			// event. With a self instance but no self handler, neither event fires.
			if (collection.Count > 0)
			{
				ManagedCooperationDevice selfSympholight = GetSelfSympholight(collection);
				if (SelfSympholightInstanceChanged != null && selfSympholight != null)
				{
					SelfSympholightInstanceChanged(this, new ListChangedEventArgs<ManagedCooperationDevice>(null, new List<ManagedCooperationDevice> { selfSympholight }, ListAction.Add));
				}
				else if (SympholightInstancesChanged != null && selfSympholight == null)
				{
					SympholightInstancesChanged(this, new ListChangedEventArgs<ManagedCooperationDevice>(null, collection, ListAction.Add));
				}
			}
			if (collection2.Count <= 0)
			{
				return;
			}
			// The replaced collection uses the same either-or rule as the added one above.
			ManagedCooperationDevice selfSympholight2 = GetSelfSympholight(collection2);
			if (SelfSympholightInstanceChanged != null && selfSympholight2 != null)
			{
				SelfSympholightInstanceChanged(this, new ListChangedEventArgs<ManagedCooperationDevice>(null, new List<ManagedCooperationDevice> { selfSympholight2 }, ListAction.Replace));
			}
			else if (SympholightInstancesChanged != null && selfSympholight2 == null)
			{
				SympholightInstancesChanged(this, new ListChangedEventArgs<ManagedCooperationDevice>(null, collection2, ListAction.Replace));
			}
		}

		internal void LiveDeviceRemoved(LiveENet2InterfaceSympholight liveDevice)
		{
			List<ManagedCooperationDevice> collection = new List<ManagedCooperationDevice>();
			List<ManagedCooperationDevice> collection2 = new List<ManagedCooperationDevice>();
			lock (syncRoot)
			{
				matcher.RemoveLiveDevice(liveDevice, collection, collection2);
			}
			// Here the self instance is split out and removed from the list before the general
			// event, as in AddSystemDevices.
			if (collection.Count > 0)
			{
				ManagedCooperationDevice selfSympholight = GetSelfSympholight(collection);
				if (SelfSympholightInstanceChanged != null && selfSympholight != null)
				{
					SelfSympholightInstanceChanged(this, new ListChangedEventArgs<ManagedCooperationDevice>(new List<ManagedCooperationDevice> { selfSympholight }, null, ListAction.Remove));
					collection.Remove(selfSympholight);
				}
				SympholightInstancesChanged?.Invoke(this, new ListChangedEventArgs<ManagedCooperationDevice>(collection, null, ListAction.Remove));
			}
			if (collection2.Count > 0)
			{
				ManagedCooperationDevice selfSympholight2 = GetSelfSympholight(collection2);
				if (SelfSympholightInstanceChanged != null && selfSympholight2 != null)
				{
					SelfSympholightInstanceChanged(this, new ListChangedEventArgs<ManagedCooperationDevice>(null, new List<ManagedCooperationDevice> { selfSympholight2 }, ListAction.Replace));
					collection2.Remove(selfSympholight2);
				}
				SympholightInstancesChanged?.Invoke(this, new ListChangedEventArgs<ManagedCooperationDevice>(null, collection2, ListAction.Replace));
			}
		}

		/// <summary>
		/// Order matters: the live device is detached first, then the show entry is deleted from
		/// its model, and finally RemoveShowDeviceSympholight unhooks the handlers and lets the
		/// matcher drop the instance.
		/// </summary>
		internal void SympholightRemoved(ManagedCooperationDevice managedCooperationDevice)
		{
			if (managedCooperationDevice.LiveDevice != null)
			{
				managedCooperationDevice.LiveDevice.RemoveCooperationDevice();
			}
			managedCooperationDevice.CooperationDevice?.CooperationModel.Delete(managedCooperationDevice.CooperationDevice);
			RemoveShowDeviceSympholight(new List<CooperationDevice> { managedCooperationDevice.CooperationDevice });
		}

		internal void SympholightAdded(ManagedCooperationDevice managedCooperationDevice)
		{
			CooperationDevice cooperationDevice;
			// A self instance gets a show entry under a fresh random Guid. Any other instance gets
			// one created from its live device's Guid identifier, and that live device is linked
			// back to it.
			if (managedCooperationDevice.IsSelf)
			{
				cooperationDevice = cooperationModel.CreateWithUid(Guid.NewGuid(), true, cooperationManager);
				cooperationDevice.Name = managedCooperationDevice.Name;
			}
			else
			{
				cooperationDevice = cooperationModel.Create(cooperationManager, ((LiveDevice<Guid>)managedCooperationDevice.LiveDevice).Identifier);
				managedCooperationDevice.LiveDevice.AssignCooperationDevice(cooperationDevice);
				cooperationDevice.Name = managedCooperationDevice.Name;
			}
			// The entry is assigned before the membership check below, so it stays on the instance
			// even when the check returns early.
			managedCooperationDevice.CooperationDevice = cooperationDevice;
			// The show entry is created and assigned even when the instance is not tracked. In
			// that case the map and the events are skipped.
			lock (syncRoot)
			{
				if (!instances.Contains(managedCooperationDevice))
				{
					return;
				}
				// Dictionary.Add throws if this show entry is already a key.
				instancesByCooperationDevice.Add(cooperationDevice, managedCooperationDevice);
			}
			// Events are raised outside the lock, first the show-pairing event and then the
			// instance event.
			List<Tuple<ManagedCooperationDevice, CooperationDevice>> list = new List<Tuple<ManagedCooperationDevice, CooperationDevice>>
			{
				new Tuple<ManagedCooperationDevice, CooperationDevice>(managedCooperationDevice, cooperationDevice)
			};
			SympholightCooperationInstanceInShowChanged?.Invoke(this, new ListChangedEventArgs<Tuple<ManagedCooperationDevice, CooperationDevice>>(null, list, ListAction.Add));
			// A self instance gets a Replace on the self event only when a handler is attached. A
			// non-self instance always gets a Replace on the general event.
			if (SelfSympholightInstanceChanged != null && managedCooperationDevice.IsSelf)
			{
				SelfSympholightInstanceChanged(this, new ListChangedEventArgs<ManagedCooperationDevice>(null, new List<ManagedCooperationDevice> { managedCooperationDevice }, ListAction.Replace));
			}
			else if (!managedCooperationDevice.IsSelf)
			{
				SympholightInstancesChanged?.Invoke(this, new ListChangedEventArgs<ManagedCooperationDevice>(null, new ManagedCooperationDevice[1] { managedCooperationDevice }, ListAction.Replace));
			}
		}

		/// <summary>
		/// Only updates the matcher's addressing under the lock; no events are raised.
		/// </summary>
		internal void SystemDeviceAdressChanged(CooperationDeviceAddress cooperationDeviceAddress)
		{
			lock (syncRoot)
			{
				matcher.ChangeSystemDeviceAddress(cooperationDeviceAddress);
			}
		}

		internal void SystemDevicesChanged(CooperationDeviceAddress cooperationDeviceAddress)
		{
			List<ManagedCooperationDevice> list = new List<ManagedCooperationDevice>();
			List<ManagedCooperationDevice> list2 = new List<ManagedCooperationDevice>();
			List<ManagedCooperationDevice> list3 = new List<ManagedCooperationDevice>();
			lock (syncRoot)
			{
				// The lists are passed to the matcher in the order list, list3, list2. Below, list
				// is reported as added, list2 as replaced and list3 as removed, so the matcher's
				// second list argument feeds the Remove event.
				matcher.UpdateSystemDevice(cooperationDeviceAddress, list, list3, list2);
			}
			// Each of the three lists uses the either-or rule from LiveDeviceAdded: only the self
			// event when a self instance and a self handler exist, otherwise the whole list on the
			// general event.
			if (list.Count > 0)
			{
				ManagedCooperationDevice selfSympholight = GetSelfSympholight(list);
				if (SelfSympholightInstanceChanged != null && selfSympholight != null)
				{
					SelfSympholightInstanceChanged(this, new ListChangedEventArgs<ManagedCooperationDevice>(null, new List<ManagedCooperationDevice> { selfSympholight }, ListAction.Add));
				}
				else if (SympholightInstancesChanged != null && selfSympholight == null)
				{
					SympholightInstancesChanged(this, new ListChangedEventArgs<ManagedCooperationDevice>(null, list, ListAction.Add));
				}
			}
			if (list2.Count > 0)
			{
				ManagedCooperationDevice selfSympholight2 = GetSelfSympholight(list2);
				if (SelfSympholightInstanceChanged != null && selfSympholight2 != null)
				{
					SelfSympholightInstanceChanged(this, new ListChangedEventArgs<ManagedCooperationDevice>(null, new List<ManagedCooperationDevice> { selfSympholight2 }, ListAction.Replace));
				}
				else if (SympholightInstancesChanged != null && selfSympholight2 == null)
				{
					SympholightInstancesChanged(this, new ListChangedEventArgs<ManagedCooperationDevice>(null, list2, ListAction.Replace));
				}
			}
			if (list3.Count <= 0)
			{
				return;
			}
			ManagedCooperationDevice selfSympholight3 = GetSelfSympholight(list3);
			if (SelfSympholightInstanceChanged != null && selfSympholight3 != null)
			{
				SelfSympholightInstanceChanged(this, new ListChangedEventArgs<ManagedCooperationDevice>(new List<ManagedCooperationDevice> { selfSympholight3 }, null, ListAction.Remove));
			}
			else if (SympholightInstancesChanged != null && selfSympholight3 == null)
			{
				SympholightInstancesChanged(this, new ListChangedEventArgs<ManagedCooperationDevice>(list3, null, ListAction.Remove));
			}
		}

		private void DeviceOnNewCommand(object sender, ValueEventArgs<CooperationDevice> args)
		{
			// Wired to DeviceConnectedFirst. It wraps the sender's hardware id and device into an
			// address and updates the matcher without raising events.
			SystemDeviceAdressChanged(new CooperationDeviceAddress(args.Value.HardwareId, args.Value));
		}

		private void ReceivedNewCommand(object sender, ValueEventArgs<CooperationDevice> args)
		{
			// Wired to DeviceConnected. It runs the full update path, which may raise added,
			// replaced and removed events.
			SystemDevicesChanged(new CooperationDeviceAddress(args.Value.HardwareId, args.Value));
		}

		/// <summary>
		/// Returns the first IsSelf instance in list order, or null for an empty list or one
		/// without a self instance. Any further self instances stay in the list and go out with the
		/// general event.
		/// </summary>
		private static ManagedCooperationDevice GetSelfSympholight(List<ManagedCooperationDevice> instances)
		{
			for (int i = 0; i < instances.Count; i++)
			{
				if (instances[i].IsSelf)
				{
					return instances[i];
				}
			}
			return null;
		}
	}
}
