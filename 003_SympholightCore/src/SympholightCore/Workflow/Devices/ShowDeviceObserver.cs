/*
 * Tracks the device list of a system model and turns model updates into events. DevicesChanged
 * reports additions, removals and clears; DeviceNameChanged and DeviceAttributeChanged report
 * attribute edits; ShowLoaded is relayed from the show file manager. The base observer calls the
 * protected overrides. knownDevices mirrors the devices last reported, so a silent model update
 * can be reduced to the difference between that set and the model.
 */
using System;
using System.Collections.Generic;
using Torverex.Base.Utils;
using Torverex.Devices.Configuration;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Accessors;
using Torverex.Devices.Contracts.Internal.Configuration.Enums;
using SympholightCore.ShowManagement.Persistence;

namespace SympholightCore.Workflow.Devices
{
    internal sealed class ShowDeviceObserver : ShowTopologyObserver
    {
        /// <summary>
        /// Devices already reported through DevicesChanged. The create and delete callbacks update
        /// it, and silent updates reconcile it against Model.Devices.
        /// </summary>
        private readonly HashSet<ISystemDevice> knownDevices = new HashSet<ISystemDevice>();

        public ShowDeviceObserver(SystemModel model, ShowFileManager showFileManager)
            : base(model)
        {
            // Subscribes at construction, so every ShowLoaded from the manager is forwarded as
            // this observer's own ShowLoaded.
            showFileManager.ShowLoaded += OnShowLoaded;
        }

        public event EventHandler<ListChangedEventArgs<ISystemDevice>> DevicesChanged;

        public event EventHandler<DeviceNameChangedEventArgs> DeviceNameChanged;

        public event EventHandler<DeviceAttributeChangedEventArgs> DeviceAttributeChanged;

        public event EventHandler ShowLoaded;

        protected override void Clear()
        {
            knownDevices.Clear();
            // The clear event carries null for both the removed and added lists.
            DevicesChanged?.Invoke(this, new ListChangedEventArgs<ISystemDevice>(null, null, ListAction.Clear));
        }

        protected override void LoadFromModel(UpdateCallerType callerType)
        {
            // Only silent updates are reconciled here; other caller types return without changes.
            if (callerType != UpdateCallerType.SilentUpdate)
            {
                return;
            }

            // Equal counts alone can hide a swap of devices, so the changed-during-silent-update
            // flag also forces the full comparison.
            if (knownDevices.Count != Model.Devices.Count || Model.DeviceListChangedDuringSilentUpdate)
            {
                var removedDevices = new List<ISystemDevice>();
                var addedDevices = new List<ISystemDevice>();

                // Removals are collected first and applied with ExceptWith afterward, because the
                // set cannot be changed while it is being enumerated.
                foreach (var device in knownDevices)
                {
                    if (!Model.Devices.Contains(device))
                    {
                        removedDevices.Add(device);
                    }
                }

                knownDevices.ExceptWith(removedDevices);

                foreach (var device in Model.Devices)
                {
                    // HashSet.Add returns false for devices already known, so only new ones land
                    // in addedDevices.
                    if (knownDevices.Add(device))
                    {
                        addedDevices.Add(device);
                    }
                }

                // Removals are raised before additions, and a side with no devices raises nothing.
                if (removedDevices.Count > 0)
                {
                    DevicesChanged?.Invoke(this, new ListChangedEventArgs<ISystemDevice>(removedDevices, null, ListAction.Remove));
                }

                if (addedDevices.Count > 0)
                {
                    DevicesChanged?.Invoke(this, new ListChangedEventArgs<ISystemDevice>(null, addedDevices, ListAction.Add));
                }
            }
        }

        protected override void OnAttributeChanged(IAttributeAccessorBase attribute)
        {
            // A change to the owner's name attribute raises only DeviceNameChanged, with the owner
            // ID and new text. Every other attribute goes to DeviceAttributeChanged.
            if (attribute.Descriptor == attribute.Owner.NameAttributeDescriptor)
            {
                DeviceNameChanged?.Invoke(this, new DeviceNameChangedEventArgs(attribute.Owner.ID, attribute.TextValue));
                return;
            }

            DeviceAttributeChanged?.Invoke(this, new DeviceAttributeChangedEventArgs(attribute));
        }

        protected override void OnDevicesCreated(ISystemDevice[] devices)
        {
            // Handlers get the array copied into a new list, and are notified before the devices
            // join knownDevices.
            DevicesChanged?.Invoke(this, new ListChangedEventArgs<ISystemDevice>(null, new List<ISystemDevice>(devices), ListAction.Add));

            foreach (var device in devices)
            {
                knownDevices.Add(device);
            }
        }

        protected override void OnDevicesDeleted(ISystemDevice[] devices)
        {
            // Same order as creation: the removal event goes out first, then the devices leave
            // knownDevices.
            DevicesChanged?.Invoke(this, new ListChangedEventArgs<ISystemDevice>(new List<ISystemDevice>(devices), null, ListAction.Remove));

            foreach (var device in devices)
            {
                knownDevices.Remove(device);
            }
        }

        private void RaiseShowLoaded()
        {
            ShowLoaded?.Invoke(this, EventArgs.Empty);
        }

        private void OnShowLoaded(object sender, EventArgs e)
        {
            RaiseShowLoaded();
        }
    }
}
