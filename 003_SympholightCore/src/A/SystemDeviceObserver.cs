/*
 * Keeps a local set of the system model's devices and republishes model changes as events.
 * DevicesChanged reports clears, additions and removals. DeviceNameChanged fires when a device's
 * name attribute changes, and DeviceAttributeChanged fires for any other attribute. ShowLoaded
 * passes on the show file manager's loaded notification. The overridden hooks keep the local set
 * in step: create and delete callbacks notify handlers first and then update the set, and
 * LoadFromModel resynchronizes the set with the model only for open-show updates.
 */
using System;
using System.Collections.Generic;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using Torverex.Devices.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Accessors;
using Torverex.Devices.Contracts.Internal.Configuration.Enums;

namespace A
{
    internal sealed class SystemDeviceObserver : ShowTopologyObserver
    {
        public SystemDeviceObserver(ISystemModel systemModel, IShowFileManager showFileManager) : base(systemModel)
        {
            // Show-loaded notifications from the file manager are passed on as this object's
            // ShowLoaded event.
            showFileManager.ShowLoaded += this.OnShowFileLoaded;
        }

        public event EventHandler<ListChangedEventArgs<ISystemDevice>> DevicesChanged;

        public event EventHandler<SystemDeviceNameChangedEventArgs> DeviceNameChanged;

        public event EventHandler<SystemDeviceAttributeChangedEventArgs> DeviceAttributeChanged;

        public event EventHandler ShowLoaded;

        protected override void Clear()
        {
            // The set is emptied before handlers run, and the Clear event carries neither a
            // removed nor an added list.
            this.devices.Clear();
            EventHandler<ListChangedEventArgs<ISystemDevice>> eventHandler = this.DevicesChanged;
            if (eventHandler == null)
            {
                return;
            }
            eventHandler(this, new ListChangedEventArgs<ISystemDevice>(null, null, ListAction.Clear));
        }

        protected override void LoadFromModel(UpdateCallerType callerType)
        {
            // Only updates caused by opening a show trigger a resync; every other caller type
            // leaves the set as it is.
            if (callerType != UpdateCallerType.OpenShowEvent)
            {
                return;
            }
            // A resync runs only when the counts differ or the model reports a list change during
            // a silent update. With equal counts and no flag, the set is left unchanged.
            if (this.devices.Count != base.Model.Devices.Count || base.Model.DeviceListChangedDuringSilentUpdate)
            {
                List<ISystemDevice> deviceList = new List<ISystemDevice>();
                List<ISystemDevice> deviceList2 = new List<ISystemDevice>();
                // Removed devices are collected first and then taken out with ExceptWith, because
                // the set cannot change while it is enumerated.
                foreach (ISystemDevice systemDevice in this.devices)
                {
                    if (!base.Model.Devices.Contains(systemDevice))
                    {
                        deviceList.Add(systemDevice);
                    }
                }
                this.devices.ExceptWith(deviceList);
                foreach (ISystemDevice systemDevice2 in base.Model.Devices)
                {
                    // HashSet.Add returns true only for devices not already present. Example:
                    // local {A, B} and model {B, C} give removed [A] and added [C].
                    if (this.devices.Add(systemDevice2))
                    {
                        deviceList2.Add(systemDevice2);
                    }
                }
                // The removal event is raised before the addition event, and each is raised only
                // when its list is not empty.
                if (deviceList.Count > 0)
                {
                    EventHandler<ListChangedEventArgs<ISystemDevice>> eventHandler = this.DevicesChanged;
                    if (eventHandler != null)
                    {
                        eventHandler(this, new ListChangedEventArgs<ISystemDevice>(deviceList, null, ListAction.Remove));
                    }
                }
                if (deviceList2.Count > 0)
                {
                    EventHandler<ListChangedEventArgs<ISystemDevice>> eventHandler2 = this.DevicesChanged;
                    if (eventHandler2 == null)
                    {
                        return;
                    }
                    eventHandler2(this, new ListChangedEventArgs<ISystemDevice>(null, deviceList2, ListAction.Add));
                }
            }
        }

        protected override void OnAttributeChanged(IAttributeAccessorBase attribute)
        {
            // Only the owner's name attribute counts as a rename; the event carries the device ID
            // and the new text value.
            if (attribute.Descriptor == attribute.Owner.NameAttributeDescriptor)
            {
                EventHandler<SystemDeviceNameChangedEventArgs> eventHandler = this.DeviceNameChanged;
                if (eventHandler != null)
                {
                    eventHandler(this, new SystemDeviceNameChangedEventArgs(attribute.Owner.ID, attribute.TextValue));
                }
            }
            else
            {
                EventHandler<SystemDeviceAttributeChangedEventArgs> eventHandler2 = this.DeviceAttributeChanged;
                if (eventHandler2 == null)
                {
                    return;
                }
                eventHandler2(this, new SystemDeviceAttributeChangedEventArgs(attribute));
            }
        }

        protected override void OnDevicesCreated(ISystemDevice[] devices)
        {
            // Handlers are notified before the new devices are added to the local set, and they
            // get a list copied from the array.
            EventHandler<ListChangedEventArgs<ISystemDevice>> eventHandler = this.DevicesChanged;
            if (eventHandler != null)
            {
                eventHandler(this, new ListChangedEventArgs<ISystemDevice>(null, new List<ISystemDevice>(devices), ListAction.Add));
            }
            ISystemDevice[] array = devices;
            for (int i = 0; i < array.Length; i++)
            {
                this.devices.Add(array[i]);
            }
        }

        protected override void OnDevicesDeleted(ISystemDevice[] devices)
        {
            // As with creation, handlers run before the deleted devices leave the local set.
            EventHandler<ListChangedEventArgs<ISystemDevice>> eventHandler = this.DevicesChanged;
            if (eventHandler != null)
            {
                eventHandler(this, new ListChangedEventArgs<ISystemDevice>(new List<ISystemDevice>(devices), null, ListAction.Remove));
            }
            ISystemDevice[] array = devices;
            for (int i = 0; i < array.Length; i++)
            {
                this.devices.Remove(array[i]);
            }
        }

        private void RaiseShowLoaded()
        {
            EventHandler eventHandler = this.ShowLoaded;
            if (eventHandler == null)
            {
                return;
            }
            eventHandler(this, EventArgs.Empty);
        }

        private void OnShowFileLoaded(object sender, EventArgs e)
        {
            this.RaiseShowLoaded();
        }

        /// <summary>
        /// The observer's copy of the model's device list, which LoadFromModel compares against the
        /// model to find removals and additions.
        /// </summary>
        private readonly HashSet<ISystemDevice> devices = new HashSet<ISystemDevice>();
    }
}
