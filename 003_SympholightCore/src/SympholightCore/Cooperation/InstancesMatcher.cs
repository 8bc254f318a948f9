using System;
using System.Collections.Generic;
using Torverex.Devices.DeviceManagement;
using SympholightCore.Cooperation.Management;
using SympholightCore.Cooperation.Model;

namespace SympholightCore.Cooperation
{
	/// <summary>
	/// Pairs the Sympholight instances found on the network (live devices) with the instances of
	/// the show (cooperation devices): a pair is one managed instance. A live device and a
	/// cooperation device belong together when the cooperation device's hardware id is the live
	/// device's identifier. Works on the instances manager's lists, under its lock; the callers
	/// raise the events from the lists filled here (added, replaced, removed).
	/// </summary>
	internal sealed class InstancesMatcher
	{
		private readonly InstancesManager _instancesManager;
		private readonly List<ManagedCooperationDevice> _instances;
		private readonly Dictionary<LiveENet2InterfaceSympholight, ManagedCooperationDevice> _byLiveDevice;
		private readonly Dictionary<CooperationDevice, ManagedCooperationDevice> _byCooperationDevice;
		private readonly CooperationManager _cooperationManager;

		internal InstancesMatcher(InstancesManager instancesManager, List<ManagedCooperationDevice> instances,
			Dictionary<LiveENet2InterfaceSympholight, ManagedCooperationDevice> byLiveDevice,
			Dictionary<CooperationDevice, ManagedCooperationDevice> byCooperationDevice, CooperationManager cooperationManager)
		{
			_instancesManager = instancesManager;
			_instances = instances;
			_byLiveDevice = byLiveDevice;
			_byCooperationDevice = byCooperationDevice;
			_cooperationManager = cooperationManager;
		}

		/// <summary>
		/// Splits a paired instance into the live device alone and the show entry alone. False
		/// when the instance is not paired.
		/// </summary>
		internal bool BreakMatch(ManagedCooperationDevice managed)
		{
			if (managed == null || managed.LiveDevice == null || managed.CooperationDevice == null || !_instances.Contains(managed))
				return false;

			var live = managed.LiveDevice;
			var cooperationDevice = managed.CooperationDevice;
			live.RemoveCooperationDevice();
			managed.LiveDevice = null;
			_byLiveDevice.Remove(live);

			var liveOnly = new ManagedCooperationDevice(_instancesManager, live);
			_instances.Add(liveOnly);
			_byLiveDevice[live] = liveOnly;
			_byCooperationDevice[cooperationDevice] = managed;
			return true;
		}

		/// <summary>
		/// A show entry was added: it joins the live device with its hardware id (replaced), or
		/// becomes an instance of its own (added).
		/// </summary>
		internal void AddSystemDevice(CooperationDevice device, List<ManagedCooperationDevice> added, List<ManagedCooperationDevice> replaced)
		{
			if (device == null || _byCooperationDevice.ContainsKey(device))
				return;

			var managed = FindUnpaired(device);
			if (managed != null)
			{
				Pair(managed, device);
				replaced.Add(managed);
				return;
			}

			managed = new ManagedCooperationDevice(_instancesManager, device);
			_instances.Add(managed);
			_byCooperationDevice[device] = managed;
			added.Add(managed);
		}

		/// <summary>
		/// A show entry was removed: a paired instance keeps its live device (replaced), an
		/// instance that was only the show entry goes (removed).
		/// </summary>
		internal void RemoveShowDevice(CooperationDevice device, List<ManagedCooperationDevice> removed, List<ManagedCooperationDevice> replaced)
		{
			if (device == null || !_byCooperationDevice.TryGetValue(device, out var managed))
				return;

			_byCooperationDevice.Remove(device);
			if (managed.LiveDevice != null)
			{
				managed.LiveDevice.RemoveCooperationDevice();
				managed.CooperationDevice = null;
				replaced.Add(managed);
			}
			else if (managed.IsSelf)
			{
				managed.CooperationDevice = null;
				replaced.Add(managed);
			}
			else
			{
				_instances.Remove(managed);
				removed.Add(managed);
			}
		}

		/// <summary>
		/// An instance was found on the network: it joins the show entry with its identifier as
		/// hardware id (replaced), or becomes an instance of its own (added).
		/// </summary>
		internal void AddLiveDevice(LiveENet2InterfaceSympholight live, List<ManagedCooperationDevice> added, List<ManagedCooperationDevice> replaced)
		{
			if (live == null || _byLiveDevice.ContainsKey(live))
				return;

			var identifier = ((LiveDevice<Guid>) live).Identifier;
			foreach (var managed in _instances)
			{
				if (managed.LiveDevice == null && !managed.IsSelf && managed.CooperationDevice != null &&
				    managed.CooperationDevice.HardwareId == identifier)
				{
					managed.LiveDevice = live;
					live.AssignCooperationDevice(managed.CooperationDevice);
					_byLiveDevice[live] = managed;
					replaced.Add(managed);
					return;
				}
			}

			var liveOnly = new ManagedCooperationDevice(_instancesManager, live);
			_instances.Add(liveOnly);
			_byLiveDevice[live] = liveOnly;
			added.Add(liveOnly);
		}

		/// <summary>
		/// An instance left the network: a paired instance keeps its show entry (replaced), an
		/// instance that was only the live device goes (removed).
		/// </summary>
		internal void RemoveLiveDevice(LiveENet2InterfaceSympholight live, List<ManagedCooperationDevice> removed, List<ManagedCooperationDevice> replaced)
		{
			if (live == null || !_byLiveDevice.TryGetValue(live, out var managed))
				return;

			_byLiveDevice.Remove(live);
			managed.LiveDevice = null;
			if (managed.CooperationDevice != null)
			{
				replaced.Add(managed);
			}
			else
			{
				_instances.Remove(managed);
				removed.Add(managed);
			}
		}

		/// <summary>
		/// The show entry is about to get another hardware id (the address holds the old one): the
		/// pair with the old live device is split. The entry is paired again by UpdateSystemDevice.
		/// </summary>
		internal void ChangeSystemDeviceAddress(CooperationDeviceAddress address)
		{
			if (address?.CooperationDevice == null || !_byCooperationDevice.TryGetValue(address.CooperationDevice, out var managed))
				return;

			if (managed.LiveDevice != null)
				BreakMatch(managed);
		}

		/// <summary>
		/// Pairs the show entry of the address anew: with the live device that has its hardware id
		/// (that live-only instance is removed, the entry's instance replaced), or as an entry of its
		/// own.
		/// </summary>
		internal void UpdateSystemDevice(CooperationDeviceAddress address, List<ManagedCooperationDevice> added,
			List<ManagedCooperationDevice> removed, List<ManagedCooperationDevice> replaced)
		{
			var device = address?.CooperationDevice;
			if (device == null)
				return;

			if (!_byCooperationDevice.TryGetValue(device, out var managed))
			{
				AddSystemDevice(device, added, replaced);
				return;
			}

			if (managed.LiveDevice != null || address.IsEmptyOrDefault())
				return;

			foreach (var candidate in _instances.ToArray())
			{
				if (candidate.CooperationDevice == null && candidate.LiveDevice != null &&
				    ((LiveDevice<Guid>) candidate.LiveDevice).Identifier == address.Uid)
				{
					var live = candidate.LiveDevice;
					candidate.LiveDevice = null;
					_instances.Remove(candidate);
					removed.Add(candidate);
					managed.LiveDevice = live;
					live.AssignCooperationDevice(device);
					_byLiveDevice[live] = managed;
					replaced.Add(managed);
					return;
				}
			}
		}

		private ManagedCooperationDevice FindUnpaired(CooperationDevice device)
		{
			foreach (var managed in _instances)
			{
				if (managed.CooperationDevice != null)
					continue;
				if (device.IsSelf ? managed.IsSelf
					    : managed.LiveDevice != null && device.HardwareId != Guid.Empty &&
					      ((LiveDevice<Guid>) managed.LiveDevice).Identifier == device.HardwareId)
					return managed;
			}

			return null;
		}

		private void Pair(ManagedCooperationDevice managed, CooperationDevice device)
		{
			managed.CooperationDevice = device;
			managed.LiveDevice?.AssignCooperationDevice(device);
			_byCooperationDevice[device] = managed;
		}
	}
}
