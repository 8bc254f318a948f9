/*
 * Holds the cooperation devices keyed by hardware id; every dictionary access runs under one lock,
 * and CooperationDevices hands out copies. Create and CreateWithUid give each new device feature
 * affinities from the manager and device affinities for show-element interfaces, then mark the
 * model dirty. SystemDeviceChanged is watched on interfaces and on devices passed to
 * AddDefaultAffinityForDevices. A system device change then adds, removes or replaces the matching
 * affinity on all stored devices. The table methods lay out priorities per device for display.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using A;
using Torverex.Base.Utils;
using Torverex.Devices.Configuration;
using Torverex.Devices.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Attributes;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Scripting.Compatibility;
using SympholightCore.Cooperation.Management;

namespace SympholightCore.Cooperation.Model
{
	public sealed class CooperationModel : IEditableModel
	{
		private bool _isDirty;
		/// <summary>
		/// Keyed by each device's HardwareId, not its uid, so Create with an existing HardwareId
		/// replaces the stored device.
		/// </summary>
		private readonly Dictionary<Guid, CooperationDevice> _devices = new();
		private Guid _instanceUid;
		private bool _modifiedDuringLoad;
		private readonly object _syncRoot = new();
		public CooperationModel()
		{
		}
		/// <summary>
		/// Returns a snapshot copy; each call takes a new copy under the lock.
		/// </summary>
		public ReadOnlyCollection<CooperationDevice> CooperationDevices
		{
			get
			{
				lock (_syncRoot)
				{
					return _devices.Values.ToList().AsReadOnly();
				}
			}
		}

		public Guid InstanceUid
		{
			get => _instanceUid;
			set => _instanceUid = value;
		}

		public bool IsDirty
		{
			get => _isDirty;
			set
			{
				// IsDirtyChanged fires only on a real change, so setting true twice raises it
				// once.
				var changed = _isDirty != value;
				_isDirty = value;
				if (changed)
				{
					IsDirtyChanged?.Invoke(this, EventArgs.Empty);
				}
			}
		}

		public bool ModifiedDuringLoad
		{
			get => _modifiedDuringLoad;
			set => _modifiedDuringLoad = value;
		}

		public event EventHandler IsDirtyChanged;

		public bool IsDeviceAffinitySet(Guid deviceId)
		{
			// True when there are no devices; otherwise only the first device in the snapshot is
			// asked, using the Guid's text form.
			return CooperationDevices.Count <= 0 || CooperationDevices[0].ContainsAffinity(deviceId.ToString());
		}

		/// <summary>
		/// Row 0 holds a header cell followed by each device's name. Each later row holds one
		/// identifier of the first device, then every device's priority at the same position. With
		/// 2 devices and 3 identifiers the array is 3 by 3, and the result has 4 rows of 3 cells.
		/// Priorities are placed by position, so a device's priority count must not exceed the
		/// first device's identifier count. A device with fewer priorities leaves null cells.
		/// </summary>
		public List<List<object>> GetFeatureTable()
		{
			var list = new List<List<object>>();
			if (CooperationDevices.Count > 0)
			{
				var list2 = new List<object>
				{
					EHC.H(312354)
				};
				var list3 = CooperationDevices[0].GetIdentifiers();
				var array = new object[list3.Count, CooperationDevices.Count + 1];
				for (var j = 0; j < list3.Count; j++)
				{
					array[j, 0] = list3[j];
				}

				for (var k = 0; k < CooperationDevices.Count; k++)
				{
					list2.Add(CooperationDevices[k].Name);
					var list4 = CooperationDevices[k].GetPriorities();
					var num = 0;
					foreach (var item in list4)
					{
						array[num, k + 1] = item;
						num++;
					}
				}

				list.Add(list2);
				for (var l = 0; l < array.GetLength(0); l++)
				{
					var list5 = new List<object>();
					for (var m = 0; m < array.GetLength(1); m++)
					{
						list5.Add(array[l, m]);
					}

					list.Add(list5);
				}
			}

			return list;
		}
		/// <summary>
		/// Same layout as GetFeatureTable, with the first device's device names as row labels and
		/// each device's device priorities as cells.
		/// </summary>
		public List<List<object>> GetDeviceTable()
		{
			var list = new List<List<object>>();
			if (CooperationDevices.Count > 0)
			{
				var list2 = new List<object>
				{
					EHC.H(271032)
				};
				var list3 = CooperationDevices[0].GetDeviceNames();
				var array = new object[list3.Count, CooperationDevices.Count + 1];
				for (var i = 0; i < list3.Count; i++)
				{
					array[i, 0] = list3[i];
				}

				for (var j = 0; j < CooperationDevices.Count; j++)
				{
					list2.Add(CooperationDevices[j].Name);
					var list4 = CooperationDevices[j].GetDevicePriorities();
					var num = 0;
					foreach (var item in list4)
					{
						array[num, j + 1] = item;
						num++;
					}
				}

				list.Add(list2);
				for (var k = 0; k < array.GetLength(0); k++)
				{
					var list5 = new List<object>();
					for (var l = 0; l < array.GetLength(1); l++)
					{
						list5.Add(array[k, l]);
					}

					list.Add(list5);
				}
			}

			return list;
		}
		public void Reset()
		{
			// Clear on its own leaves IsDirty unchanged; Reset also marks the model clean.
			Clear();
			IsDirty = false;
		}

		public void Clear()
		{
			lock (_syncRoot)
			{
				_devices.Clear();
			}
		}

		public void Delete(CooperationDevice device)
		{
			lock (_syncRoot)
			{
				// The device is looked up by HardwareId, and the model is marked dirty even when
				// nothing was removed.
				_devices.Remove(device.HardwareId);
			}

			IsDirty = true;
		}

		public void AddDefaultAffinityForDevices(IList<IManagedDevice> devices)
		{
			// Devices with no system device or an empty ID are skipped. The handler is removed
			// before it is added, so repeated calls for the same device do not stack
			// subscriptions. The affinity list is built outside the lock and then given to every
			// stored device.
			var list = new List<CooperationAffinity>();
			foreach (var managedDevice in devices)
			{
				if (managedDevice.SystemDevice == null ||
				    ((IAttributedElement)managedDevice.SystemDevice).ID == Guid.Empty)
				{
					continue;
				}

				list.Add(new DeviceAffinity(((IAttributedElement)managedDevice.SystemDevice).ID)
				{
					Priority = 100u
				});
				managedDevice.SystemDeviceChanged -= this.OnSystemDeviceChanged;
				managedDevice.SystemDeviceChanged += this.OnSystemDeviceChanged;
			}

			lock (_syncRoot)
			{
				foreach (var cooperationDevice in _devices.Values)
				{
					cooperationDevice.AddAffinities(list);
				}
			}
		}

		public void RemoveAffinityForDevices(IList<IManagedDevice> devices)
		{
			for (var i = 0; i < devices.Count; i++)
			{
				var managedDevice = devices[i];
				// The handler is detached before the check, so devices without a system device are
				// unsubscribed too.
				managedDevice.SystemDeviceChanged -= this.OnSystemDeviceChanged;
				if (managedDevice.SystemDevice == null ||
				    ((IAttributedElement)managedDevice.SystemDevice).ID == Guid.Empty)
				{
					continue;
				}

				lock (_syncRoot)
				{
					foreach (var cooperationDevice in _devices.Values)
					{
						cooperationDevice.RemoveAffinity(((IAttributedElement)managedDevice.SystemDevice).ID.ToString());
					}
				}
			}
		}

		public CooperationDevice GetCooperationDevice(Guid id)
		{
			lock (_syncRoot)
			{
				if (_devices.TryGetValue(id, out var result))
				{
					return result;
				}
			}

			return null;
		}
		public CooperationDevice Create(CooperationManager cooperationManager, Guid hardwareId)
		{
			// The uid is a fresh Guid, while the caller's hardware id becomes the dictionary key;
			// affinities are added before the device is stored.
			var cooperationDevice = new CooperationDevice(this, Guid.NewGuid(), cooperationManager, false)
			{
				HardwareId = hardwareId
			};
			this.AddDefaultAffinities(cooperationDevice, cooperationManager);
			lock (_syncRoot)
			{
				_devices[cooperationDevice.HardwareId] = cooperationDevice;
			}

			IsDirty = true;
			return cooperationDevice;
		}
		internal CooperationDevice CreateWithUid(Guid uid, bool isLoaded, CooperationManager cooperationManager)
		{
			// Unlike Create, the uid comes from the caller, and HardwareId is not set here before
			// it is used as the key.
			var cooperationDevice = new CooperationDevice(this, uid, cooperationManager, isLoaded);
			this.AddDefaultAffinities(cooperationDevice, cooperationManager);
			lock (_syncRoot)
			{
				_devices[cooperationDevice.HardwareId] = cooperationDevice;
			}

			IsDirty = true;
			return cooperationDevice;
		}

		internal void Add(CooperationDevice device)
		{
			lock (_syncRoot)
			{
				// Dictionary.Add throws when the HardwareId is already present, and this path
				// leaves IsDirty untouched.
				_devices.Add(device.HardwareId, device);
			}
		}

		private void OnSystemDeviceChanged(object sender, Torverex.Contracts.Internal.EventArgs.ValueChangedEventArgs<ISystemDevice> e)
		{
			// A null new value removes the old ID's affinity from every device. A null old value
			// adds one at priority 100. Otherwise the old ID's text is replaced by the new one on
			// every device.
			if (e.NewValue == null)
			{
				lock (_syncRoot)
				{
					foreach (var cooperationDevice in _devices.Values)
					{
						cooperationDevice.RemoveAffinity(((IAttributedElement)e.OldValue).ID.ToString());
					}
				}
			}
			else if (e.OldValue == null)
			{
				lock (_syncRoot)
				{
					foreach (var cooperationDevice in _devices.Values)
					{
						cooperationDevice.AddAffinity(new DeviceAffinity(((IAttributedElement)e.NewValue).ID)
						{
							Priority = 100u
						});
					}
				}
			}
			else
			{
				lock (_syncRoot)
				{
					foreach (var cooperationDevice in _devices.Values)
					{
						cooperationDevice.ReplaceAffinity(((IAttributedElement)e.OldValue).ID.ToString(),
							((IAttributedElement)e.NewValue).ID.ToString());
					}
				}
			}
		}

		private void AddDefaultAffinities(CooperationDevice device, CooperationManager cooperationManager)
		{
			AddManagerAffinities(device, cooperationManager);
			this.AddInterfaceAffinities(device, cooperationManager);
		}

		private void AddInterfaceAffinities(CooperationDevice device, CooperationManager cooperationManager)
		{
			foreach (var managedInterface in cooperationManager.DevicesManager.GetInterfaces())
			{
				// Only interfaces marked as show elements get an affinity and a
				// SystemDeviceChanged subscription.
				if (managedInterface.IsShowElement)
				{
					device.AddAffinity(new DeviceAffinity(((IAttributedElement)managedInterface.SystemDevice).ID)
					{
						Priority = 100u
					});
					managedInterface.SystemDeviceChanged += this.OnSystemDeviceChanged;
				}
			}
		}

		private static void AddManagerAffinities(CooperationDevice device, CooperationManager cooperationManager)
		{
			for (var i = 0; i < cooperationManager.FeaturesToHandle.Count; i++)
			{
				// Adds one affinity per feature to handle, identified by the feature's text form,
				// at priority 100.
				device.AddAffinity(new FeatureAffinity(cooperationManager.FeaturesToHandle[i].ToString())
				{
					Priority = 100u
				});
			}
		}
	}
}
