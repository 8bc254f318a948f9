/*
 * Keeps a set of schedulable devices, one wrapper per device Guid, in step with the cooperation
 * layer's slave list. The constructor seeds the set from the current slaves and then listens for
 * slave additions and removals and for time synchronization, which adds the local device when it
 * is the master. Every change goes through AddDevice or RemoveDevice, which raise
 * SympholightInstancesChanged. The selection properties scan the set on each read to pick a device
 * by block count and performance index. Dispose disposes all wrappers and detaches both
 * cooperation event handlers.
 */
using System;
using System.Collections.Generic;
using Torverex.Base.Utils;
using Torverex.Contracts.Internal.EventArgs;
using SympholightCore.Cooperation.Management;
using SympholightCore.Cooperation.Model;

namespace SympholightCore.Workflow.Engine
{
    public class StaticWorkflowScheduleDeviceHelper : IDisposable
    {
        /// <summary>
        /// Keyed by the cooperation device's Guid, so AddDevice can skip a device that is already
        /// present and RemoveDevice can find its wrapper.
        /// </summary>
        private readonly Dictionary<Guid, StaticWorkflowScheduleDevice> _devices;

        private readonly CooperationManager _cooperationManager;

        public StaticWorkflowScheduleDeviceHelper(CooperationManager cooperationManager)
        {
            if (cooperationManager == null)
            {
                throw new ArgumentNullException();
            }

            // CooperationManagement is also required, because the constructor reads its SlavesList
            // and subscribes to its SlavesListChanged event.
            if (cooperationManager.CooperationManagement == null)
            {
                throw new ArgumentNullException();
            }

            _cooperationManager = cooperationManager;

            _devices = new Dictionary<Guid, StaticWorkflowScheduleDevice>();
            // Each slave Guid is resolved to a cooperation device and wrapped in event args so the
            // initial fill uses the same AddDevice path as later events.
            for (int i = 0; i < _cooperationManager.CooperationManagement.SlavesList.Length; i++ )
            {
                AddDevice(new CooperationDeviceEventArgs(_cooperationManager.CooperationModel.GetCooperationDevice(_cooperationManager.CooperationManagement.SlavesList[i])));
            }
            // Handlers are attached only after the initial fill, so the fill loop runs before any
            // of these events reach this object.
            _cooperationManager.TimeSynchronization.SystemSynchronized += SystemSynchronized;
            _cooperationManager.CooperationManagement.SlavesListChanged += SlavesListChanged;
        }

        public void Dispose()
        {
            // Disposes each wrapper but leaves the dictionary filled.
            foreach (KeyValuePair<Guid, StaticWorkflowScheduleDevice> device in _devices)
            {
                device.Value.Dispose();
            }
            _cooperationManager.TimeSynchronization.SystemSynchronized -= SystemSynchronized;
            _cooperationManager.CooperationManagement.SlavesListChanged -= SlavesListChanged;
        }

        public StaticWorkflowScheduleDevice LeastUsedDevice
        {
            get
            {
                // Returns null when there are no devices, so callers must check for null.
                if (_devices.Count == 0) return null;
                StaticWorkflowScheduleDevice result = null;
                // Picks the lowest CalculateBlockCount and breaks ties with the higher
                // PerformanceIndex. For example, A with 2 blocks and index 300, B with 2 blocks
                // and index 500, and C with 3 blocks and index 900 gives B. When both values are
                // equal, the device enumerated first is kept.
                foreach (KeyValuePair<Guid, StaticWorkflowScheduleDevice> device in _devices)
                {
                    if (result != null)
                    {
                        if (device.Value.CalculateBlockCount < result.CalculateBlockCount)
                        {
                            result = device.Value;
                        }
                        else if(device.Value.CalculateBlockCount.Equals(result.CalculateBlockCount))
                        {
                            if(device.Value.PerformanceIndex > result.PerformanceIndex)
                            {
                                result = device.Value;
                            }
                        }
                    }
                    else
                    {
                        result = device.Value;
                    }
                }
                return result;
            }
        }

        public StaticWorkflowScheduleDevice DeviceWithHighestPerformanceIndex
        {
            get
            {
                if(_devices.Count == 0) return null;
                StaticWorkflowScheduleDevice result = null;
                // Scans all devices and keeps the first one with the strictly greatest
                // PerformanceIndex, so an equal later value does not replace it.
                foreach (KeyValuePair<Guid, StaticWorkflowScheduleDevice> device in _devices)
                {
                    if (result != null)
                    {
                        if (device.Value.PerformanceIndex > result.PerformanceIndex)
                        {
                            result = device.Value;
                        }
                    }
                    else
                    {
                        result = device.Value;
                    }
                }
                return result;
            }
        }

        public int DeviceCount
        {
            get
            {
                return _devices.Count;
            }
        }

        public event EventHandler SympholightInstancesChanged;

        public StaticWorkflowScheduleDevice GetDeviceByID(Guid id)
        {
            StaticWorkflowScheduleDevice device;
            if (_devices.TryGetValue(id, out device))
            {
                return device;
            }
            return null;
        }

        public int GetUsableDeviceCount()
        {
            int usableDeviceCount = 0;
            foreach (StaticWorkflowScheduleDevice device in _devices.Values)
            {
                // Only devices whose PerformanceIndex is strictly above 250 are counted. A device
                // at exactly 250 does not count.
                if (device.PerformanceIndex > 250)
                {
                    ++usableDeviceCount;
                }
            }
            return usableDeviceCount;
        }

        private void SystemSynchronized(object sender, EventArgs e)
        {
            // The local device joins the set only when this node is the time master, and only if
            // the managed device is not null.
            if (_cooperationManager.TimeSynchronization.IsLocalMasterDevice)
            {
                CooperationDevice localDevice = _cooperationManager.ManagedCooperationDevice.CooperationDevice;
                if (localDevice != null)
                {
                    AddDevice(new CooperationDeviceEventArgs(localDevice));
                }
            }
        }

        private void SlavesListChanged(object sender, ListChangedEventArgs<Guid> e)
        {
            // Only Add and Remove are handled. Any other list action changes nothing.
            switch (e.Action)
            {
                case ListAction.Add:
                    // Each new slave Guid is looked up in the cooperation model and added. Guids
                    // that are already present are skipped inside AddDevice.
                    for (int i = 0; i < e.NewItems.Count; i++)
                    {
                        AddDevice(new CooperationDeviceEventArgs(
                            _cooperationManager.CooperationModel.GetCooperationDevice(e.NewItems[i])));
                    }
                    break;
                case ListAction.Remove:
                    for (int i = 0; i < e.OldItems.Count; i++)
                    {
                        RemoveDevice(new CooperationDeviceEventArgs(
                            _cooperationManager.CooperationModel.GetCooperationDevice(e.OldItems[i])));
                    }
                    break;
            }
        }

        /// <summary>
        /// Adds a device. if device is not already in list.
        /// </summary>
        private void AddDevice(CooperationDeviceEventArgs e)
        {
            // One args object may carry several devices. Each one is added only if its Guid is
            // new, and its load-ok event is wired so it can report devices later.
            for (int i = 0; i < e.Devices.Length; i++)
            {
                if (!_devices.ContainsKey(e.Devices[i].Guid))
                {
                    StaticWorkflowScheduleDevice device = new StaticWorkflowScheduleDevice(e.Devices[i]);
                    _devices.Add(e.Devices[i].Guid, device);
                    device.DeviceLoadOkEvent += DeviceLoadOk;
                }
            }
            // Raised on every call, even when every device was already present and nothing was
            // added.
            if (SympholightInstancesChanged != null)
            {
                SympholightInstancesChanged(this, EventArgs.Empty);
            }
        }

        private void DeviceLoadOk(object sender, EventArgs e)
        {
            // Acts only when the sender is a wrapper and the args carry cooperation devices. Those
            // devices go through AddDevice, and the handler is then detached from that wrapper so
            // it fires at most once per wrapper.
            StaticWorkflowScheduleDevice device = sender as StaticWorkflowScheduleDevice;
            CooperationDeviceEventArgs dev = e as CooperationDeviceEventArgs;
            if (device != null && dev != null)
            {
                AddDevice(dev);
                device.DeviceLoadOkEvent -= DeviceLoadOk;
            }
        }

        /// <summary>
        /// Removes a Device.
        /// </summary>
        private void RemoveDevice(CooperationDeviceEventArgs e)
        {
            bool result = false;
            for (int i = 0; i < e.Devices.Length; i++)
            {
                StaticWorkflowScheduleDevice device;
                // Null entries and unknown Guids are skipped. A found wrapper is removed from the
                // dictionary before it is disposed.
                if (e.Devices[i] != null && _devices.TryGetValue(e.Devices[i].Guid, out device))
                {
                    result = true;
                    _devices.Remove(e.Devices[i].Guid);
                    device.Dispose();
                }
            }
            // Unlike AddDevice, this raises the change event only if at least one device was
            // actually removed.
            if (result)
            {
                if (SympholightInstancesChanged != null)
                {
                    SympholightInstancesChanged(this, EventArgs.Empty);
                }
            }
        }
    }
}
