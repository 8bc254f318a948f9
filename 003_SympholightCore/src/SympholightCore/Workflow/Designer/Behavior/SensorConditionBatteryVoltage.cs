/*
 * Design-time block for a battery-voltage sensor condition that keeps its target-selection
 * properties in step with the DALI managers and the layout model. The constructor subscribes to
 * device, battery and layout events, and OnDestroy detaches them. Changing the target kind
 * rebuilds the property list with a device chooser, a layout and group pair, or neither. Changing
 * the state type swaps in the matching detail property. Removal handlers set IsValid to false when
 * the selected item disappears, and picking a target, device or group sets it back to true.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Torverex.Base.Data;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Interfaces.Dali;
using Torverex.Devices.Interfaces.Dali.Faders;
using SympholightCore.DaliSL;
using SympholightCore.Workflow.Blocks.Dali.Model;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using DaliDevice = SympholightCore.Workflow.Blocks.Dali.Model.DaliDevice;

namespace SympholightCore.Workflow.Designer.Behavior
{
    /// <summary>
    /// Reacts to property edits and to external model events by editing its own property list and
    /// the available values of its choosers.
    /// </summary>
    sealed class SensorConditionBatteryVoltage : DesignTimeBlock
    {
        /// <summary>
        /// Source of layouts and their groups for the layout and group choosers; its events are
        /// subscribed in the constructor and detached in OnDestroy.
        /// </summary>
        private readonly LayoutModel layoutModel;
        /// <summary>
        /// Read by GetDaliDevicesFromBus to list the selectable devices; no events are subscribed
        /// on it here.
        /// </summary>
        private readonly ExternalDaliManager externalDaliManager;
        /// <summary>
        /// Raises the device-list and battery events that refresh or rename the device chooser.
        /// </summary>
        private readonly SympholightDaliManager dalidalidali;

        /// <summary>
        /// Passes the factory's action name and the constant 80 to the base; the meaning of 80 is
        /// defined by DesignTimeBlock.
        /// </summary>
        public SensorConditionBatteryVoltage(IDesignTimeWorkflowModel designModel, double positionX, double positionY, Guid objectId, Guid matchingRuntimeBlockId, WorkflowScheduleModes ownerScheduleMode, Guid id, LayoutModel layoutModel, ExternalDaliManager externalDaliManager, SympholightDaliManager dalidalidali)
            : base(designModel, SensorConditionBatteryVoltageCationFactory.ActionName, positionX, positionY, objectId, matchingRuntimeBlockId, ownerScheduleMode, id, 80)
        {
            this.layoutModel = layoutModel;
            this.externalDaliManager = externalDaliManager;
            this.dalidalidali = dalidalidali;
            // Device add, remove and clear on this manager rebuild the device chooser through
            // OnExternalDaliDevicesChanged.
            dalidalidali.DaliDevicesChanged += OnExternalDaliDevicesChanged;
            dalidalidali.BatteryChanged += OnDaliObserverBatteryChanged;
            // Group-list changes refresh the group chooser, and the Layouts collection is watched
            // separately for layouts added or removed.
            this.layoutModel.LayoutGroupsListChanged += OnLayoutGroupsCollectionChanged;
            ((INotifyCollectionChanged)this.layoutModel.Layouts).CollectionChanged += OnLayoutModelCollectionChanged;
            // Fills the device chooser once at creation; it does nothing when the block has no
            // device property yet.
            UpdateDaliDevicesProperty();
        }

        /// <summary>
        /// Detaches every handler the constructor and SubscribeLayouts attached, so the shared
        /// models stop calling into a destroyed block.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();

            dalidalidali.DaliDevicesChanged -= OnExternalDaliDevicesChanged;
            dalidalidali.BatteryChanged -= OnDaliObserverBatteryChanged;
            layoutModel.LayoutGroupsListChanged -= OnLayoutGroupsCollectionChanged;
            // Layout and group name handlers are detached whatever the current target, covering
            // any subscription made while the target was DaliGroup.
            UnsubscribeLayouts(layoutModel.Layouts);
            ((INotifyCollectionChanged)this.layoutModel.Layouts).CollectionChanged -= OnLayoutModelCollectionChanged;
        }

        /// <summary>
        /// Dispatches on the descriptor of the edited property; edits to any other descriptor only
        /// reach the base implementation.
        /// </summary>
        protected override void OnPropertyChanged(IDesignTimeBlockProperty property)
        {
            base.OnPropertyChanged(property);

            if (property.Descriptor == SensorConditionBatteryVoltageCationFactory.TargetTypeProperty)
            {
                // The cast holds because the descriptor fixes the value type of the property.
                OnTargetTypeChanged(((IDesignTimeBlockProperty<DaliDeviceStateEventArgs.DeviceStateType>)property).Value);
            }
            else if (property.Descriptor == SensorConditionBatteryVoltageCationFactory.DaliBatteryTargetProperty)
            {
                // Choosing a target clears an invalid flag left by a removal handler before the
                // property list is reshaped.
                IsValid = true;
                OnDaliTargetTypeChanged(((IDesignTimeBlockProperty<DaliObserverBlockTarget>)property).Value);
            }
            else if (property.Descriptor == SensorConditionBatteryVoltageCationFactory.DaliGroupProperty)
            {
                // A new layout choice repopulates the group chooser from that layout.
                OnDaliTargetDaliGroupChanged(((IDesignTimeBlockProperty<GuidDescriptionPair>)property).Value);
            }
            else if (property.Descriptor == SensorConditionBatteryVoltageCationFactory.DaliDeviceProperty)
            {
                // Picking a device makes the block valid again after its previous device was
                // removed.
                IsValid = true;
            }
            else if (property.Descriptor == SensorConditionBatteryVoltageCationFactory.DaliGroupsProperty)
            {
                IsValid = true;
            }
        }

        /// <summary>
        /// Lists every layout, not DALI groups, as an (ID, Name) pair for the layout chooser; an
        /// empty layout model gives an empty list.
        /// </summary>
        private IList<GuidDescriptionPair> GetDaliGroups()
        {
            List<GuidDescriptionPair> groups = new List<GuidDescriptionPair>();

            foreach (var layout in layoutModel.Layouts)
            {
                groups.Add(new GuidDescriptionPair(layout.ID, layout.Name));
            }

            return groups;
        }

        /// <summary>
        /// Builds fresh DaliDevice objects from the external manager on each call, so callers must
        /// match earlier selections by ID rather than by reference.
        /// </summary>
        private IList<DaliDevice> GetDaliDevicesFromBus()
        {
            List<DaliDevice> devices = new List<DaliDevice>();

            foreach (ISystemDevice device in this.externalDaliManager.DaliDevices)
            {
                devices.Add(new DaliDevice(device.ID, device.Name));
            }

            return devices;
        }

        /// <summary>
        /// Returns null when the layout property is absent, is not an observable property, has no
        /// value, or when GetLayout finds no layout for the stored ID.
        /// </summary>
        private Layout GetCurrentLayout()
        {
            Layout layout = null;
            var nameDescriptionPair = GetProperty<GuidDescriptionPair, GuidDescriptionPair>(SensorConditionBatteryVoltageCationFactory.DaliGroupProperty) as ObservableValueDesignTimeProperty<GuidDescriptionPair>;
            if (nameDescriptionPair?.Value != null)
            {
                layout = layoutModel.GetLayout(nameDescriptionPair.Value.Id);
            }

            return layout;
        }

        /// <summary>
        /// Keeps only groups of the ballast or OSM-input function class; for example, a layout
        /// whose groups are two ballasts and one group of another class yields two pairs. A null
        /// layout yields an empty list.
        /// </summary>
        private static IList<GuidDescriptionPair> GetDaliDevicesFromLayout(Layout layout)
        {
            List<GuidDescriptionPair> layoutGroups = new List<GuidDescriptionPair>();

            if (layout != null)
            {
                var layouts = layout.Groups.Where(e => e.FunctionClass == DaliBallastFuncSpec.Class ||
                                                     e.FunctionClass == DaliOsmInputFuncSpec.Class);

                foreach (var layoutGroup in layouts)
                {
                    layoutGroups.Add(new GuidDescriptionPair(layoutGroup.ID, layoutGroup.Name));
                }
            }

            return layoutGroups;
        }

        /// <summary>
        /// Rebuilds the device chooser from the bus and then carries the previous selection over.
        /// </summary>
        private void UpdateDaliDevicesProperty()
        {
            var daliDeviceProperty = GetProperty<DaliDevice, DaliDevice>(SensorConditionBatteryVoltageCationFactory.DaliDeviceProperty);
            if (daliDeviceProperty != null)
            {
                // Captured before the list is replaced, so the old choice can be looked up in the
                // new objects.
                DaliDevice selected = daliDeviceProperty.Value;
                ((DesignTimeBlockProperty<DaliDevice>)daliDeviceProperty).SetAvailableValues(GetDaliDevicesFromBus());
                // An Empty selection with at least one device available becomes the first device.
                // Otherwise the entry with the previous ID is chosen, and the value becomes null
                // when that device has left the bus or nothing was selected.
                daliDeviceProperty.Value = selected == DaliDevice.Empty && daliDeviceProperty.AvailableValues.Count > 0 ? daliDeviceProperty.AvailableValues[0] : daliDeviceProperty.AvailableValues.FirstOrDefault(e => selected != null && e.ID == selected.ID);
            }
        }

        /// <summary>
        /// Attaches layout rename handlers and, for each layout, rename handlers on its ballast and
        /// OSM-input groups.
        /// </summary>
        private void SubscribeLayouts(IEnumerable<Layout> layouts)
        {
            foreach (Layout layout in layouts)
            {
                layout.NameChanged += OnLayoutNameChanged;
                SubscribeLayoutGroups(layout.Groups);
            }
        }

        /// <summary>
        /// Mirror of SubscribeLayouts; it walks the same layouts and group filter so the attach and
        /// detach calls pair up.
        /// </summary>
        private void UnsubscribeLayouts(IEnumerable<Layout> layouts)
        {
            foreach (Layout layout in layouts)
            {
                layout.NameChanged -= OnLayoutNameChanged;
                UnsubscribeLayoutGroups(layout.Groups);
            }
        }

        /// <summary>
        /// Uses the same function-class filter as SubscribeLayoutGroups and
        /// GetDaliDevicesFromLayout, so only groups shown in the chooser are tracked.
        /// </summary>
        private void UnsubscribeLayoutGroups(IEnumerable<LayoutGroup> layoutGroups)
        {
            foreach (LayoutGroup layoutGroup in layoutGroups.Where(e => e.FunctionClass == DaliBallastFuncSpec.Class || e.FunctionClass == DaliOsmInputFuncSpec.Class))
            {
                layoutGroup.NameChanged -= OnLayoutGroupNameChanged;
            }
        }

        /// <summary>
        /// Only groups that can appear in the group chooser get a rename handler.
        /// </summary>
        private void SubscribeLayoutGroups(IEnumerable<LayoutGroup> layoutGroups)
        {
            foreach (LayoutGroup layoutGroup in layoutGroups.Where(e => e.FunctionClass == DaliBallastFuncSpec.Class || e.FunctionClass == DaliOsmInputFuncSpec.Class))
            {
                layoutGroup.NameChanged += OnLayoutGroupNameChanged;
            }
        }

        /// <summary>
        /// Renames the matching device entry in place by ID; the selected value is not reassigned
        /// here, unlike in the layout rename handlers.
        /// </summary>
        private void OnDaliObserverBatteryChanged(object sender, BackupBattery args)
        {
            var daliDeviceProperty = GetProperty<DaliDevice, DaliDevice>(SensorConditionBatteryVoltageCationFactory.DaliDeviceProperty);
            DaliDevice daliDevice = daliDeviceProperty?.AvailableValues.FirstOrDefault(e => e.ID == args.Id);
            if (daliDevice != null)
            {
                daliDevice.Name = args.Name;
            }
        }

        /// <summary>
        /// Refreshes the device chooser when the bus list changes; list actions other than Remove,
        /// Add and Clear are ignored.
        /// </summary>
        private void OnExternalDaliDevicesChanged(object sender, ListChangedEventArgs<ISystemDevice> args)
        {
            var currentDaliDeviceProperty = GetProperty<DaliDevice, DaliDevice>(SensorConditionBatteryVoltageCationFactory.DaliDeviceProperty);

            if (currentDaliDeviceProperty != null)
            {
                switch (args.Action)
                {
                    case ListAction.Remove:
                        // Removals that contain no DALI device leave the chooser untouched.
                        if (args.OldItems != null && args.OldItems.Any(DaliTypes.IsDaliDevice))
                        {
                            // The selection counts as lost only when one of the removed items has
                            // the selected device's ID.
                            bool removeSelection = currentDaliDeviceProperty.Value != null && args.OldItems.Any(e => e.ID == currentDaliDeviceProperty.Value.ID);
                            if (removeSelection)
                            {
                                // Set before the rebuild, which then resets the selected value to
                                // null because no entry matches the old ID.
                                IsValid = false;
                            }

                            // Runs on any DALI removal, so unselected removed devices also drop
                            // out of the list.
                            UpdateDaliDevicesProperty();
                        }
                        break;
                    case ListAction.Add:
                        if (args.NewItems != null && args.NewItems.Any(DaliTypes.IsDaliDevice))
                        {
                            UpdateDaliDevicesProperty();
                        }
                        break;
                    case ListAction.Clear:
                        // Clear always rebuilds, since it carries no item list to filter on.
                        UpdateDaliDevicesProperty();
                        break;
                }
            }
        }

        /// <summary>
        /// Repopulates the group chooser for the newly chosen layout and keeps the group selection
        /// consistent with it.
        /// </summary>
        private void OnDaliTargetDaliGroupChanged(GuidDescriptionPair groupNamePair)
        {
            var nameDescriptionPairProperty = GetProperty<GuidDescriptionPair, GuidDescriptionPair>(SensorConditionBatteryVoltageCationFactory.DaliGroupsProperty) as ObservableValueDesignTimeProperty<GuidDescriptionPair>;
            if (nameDescriptionPairProperty != null)
            {
                // A null pair, or an ID that GetLayout does not resolve, leads to an empty group
                // list and a cleared selection.
                Layout layout = groupNamePair != null ? layoutModel.GetLayout(groupNamePair.Id) : null;
                IList<GuidDescriptionPair> layoutGroups = GetDaliDevicesFromLayout(layout);
                
                nameDescriptionPairProperty.SetAvailableValues(layoutGroups);

                if (layout == null)
                {
                    nameDescriptionPairProperty.Value = null;
                }
                else if (nameDescriptionPairProperty.Value == null || !layoutGroups.Contains(nameDescriptionPairProperty.Value))
                {
                    nameDescriptionPairProperty.Value = layoutGroups.Count > 0 ? layoutGroups[0] : null;
                }
            }
        }

        /// <summary>
        /// Handles groups added to or removed from the layout model and always ends by rebuilding
        /// the group chooser from the currently selected layout.
        /// </summary>
        private void OnLayoutGroupsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
        {
            var layoutGroupsProperty = GetProperty<GuidDescriptionPair, GuidDescriptionPair>(SensorConditionBatteryVoltageCationFactory.DaliGroupsProperty) as ObservableValueDesignTimeProperty<GuidDescriptionPair>;
            if (layoutGroupsProperty != null)
            {
                switch (args.Action)
                {
                    case System.Collections.Specialized.NotifyCollectionChangedAction.Add:

                        // New groups get rename handlers; the filter inside SubscribeLayoutGroups
                        // skips groups of other function classes.
                        SubscribeLayoutGroups(args.NewItems.Cast<LayoutGroup>());
                        break;

                    case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:

                        // Materialised once because the list is walked twice, to unsubscribe and
                        // to look for the selected group.
                        IList<LayoutGroup> removedLayoutGroups = args.OldItems.Cast<LayoutGroup>().ToList();
                        UnsubscribeLayoutGroups(removedLayoutGroups);

                        // Matches the removed groups against the selected group by ID; a hit marks
                        // the block invalid but leaves the selected value in place.
                        bool removeSelection = layoutGroupsProperty.Value != null && removedLayoutGroups.FirstOrDefault(e => layoutGroupsProperty.Value.Id.Equals(e.ID)) != null ;
                        if (removeSelection)
                        {
                            IsValid = false;
                        }

                        break;
                }

                // Runs for every action, so the chooser reflects the current groups of the
                // selected layout even after moves or resets.
                layoutGroupsProperty.SetAvailableValues(GetDaliDevicesFromLayout(GetCurrentLayout()));
            }
        }

        /// <summary>
        /// Handles layouts added to or removed from the model and then rebuilds the layout
        /// chooser's list.
        /// </summary>
        private void OnLayoutModelCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
        {
            var layoutProperty = GetProperty<GuidDescriptionPair, GuidDescriptionPair>(SensorConditionBatteryVoltageCationFactory.DaliGroupProperty) as ObservableValueDesignTimeProperty<GuidDescriptionPair>;
            if (layoutProperty != null)
            {
                switch (args.Action)
                {
                    case System.Collections.Specialized.NotifyCollectionChangedAction.Add:

                        // New layouts get rename handlers for themselves and their ballast and
                        // OSM-input groups.
                        SubscribeLayouts(args.NewItems.Cast<Layout>());
                        break;

                    case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:

                        IList<Layout> removedLayouts = args.OldItems.Cast<Layout>().ToList();
                        UnsubscribeLayouts(removedLayouts);
                        // Compares by ID, so the check works even when the removed layout objects
                        // differ from the pair held in the property.
                        bool removeSelection = layoutProperty.Value != null && removedLayouts.FirstOrDefault(e => layoutProperty.Value.Id.Equals(e.ID)) != null;
                        if (removeSelection)
                        {
                            ObservableValueDesignTimeProperty<GuidDescriptionPair> daliDeviceProperty = GetProperty<GuidDescriptionPair, GuidDescriptionPair>(SensorConditionBatteryVoltageCationFactory.DaliGroupsProperty) as ObservableValueDesignTimeProperty<GuidDescriptionPair>;
                            // The removed layout's groups no longer exist, so the group chooser is
                            // emptied and the block is marked invalid.
                            daliDeviceProperty?.SetAvailableValues(new GuidDescriptionPair[] { });
                            IsValid = false;
                        }
                        break;
                }

                // The layout selection value is not changed here; only the list of available
                // layouts is rebuilt.
                layoutProperty.SetAvailableValues(GetDaliGroups());
            }
        }

        /// <summary>
        /// Renames the matching layout entry in place and, when it is the selected one, reassigns
        /// the selection to that entry.
        /// </summary>
        private void OnLayoutNameChanged(object sender, ValueChangedEventArgs<string> args)
        {
            ObservableValueDesignTimeProperty<GuidDescriptionPair> nameDescriptionPairProperty = GetProperty<GuidDescriptionPair, GuidDescriptionPair>(SensorConditionBatteryVoltageCationFactory.DaliGroupProperty) as ObservableValueDesignTimeProperty<GuidDescriptionPair>;
            if(nameDescriptionPairProperty != null)
            {
                // Only Layout senders are handled; other senders are ignored.
                if (sender is Layout layoutChanged)
                {
                    GuidDescriptionPair currentValue = nameDescriptionPairProperty.AvailableValues.FirstOrDefault(e => layoutChanged.ID.Equals(e.Id));
                    if (currentValue != null)
                    {
                        currentValue.Name = args.NewValue;

                        if (nameDescriptionPairProperty.Value != null && nameDescriptionPairProperty.Value.Id.Equals(layoutChanged.ID))
                        {
                            // Reassigning the selection makes it refer to the renamed list entry,
                            // even if the stored pair was a different object with the same ID.
                            nameDescriptionPairProperty.Value = currentValue;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same rename logic as OnLayoutNameChanged, applied to the group chooser and matched by
        /// group ID.
        /// </summary>
        private void OnLayoutGroupNameChanged(object sender, ValueChangedEventArgs<string> args)
        {
            if (sender is LayoutGroup layoutGroupChanged)
            {
                ObservableValueDesignTimeProperty<GuidDescriptionPair> nameDescriptionPairProperty = GetProperty<GuidDescriptionPair, GuidDescriptionPair>(SensorConditionBatteryVoltageCationFactory.DaliGroupsProperty) as ObservableValueDesignTimeProperty<GuidDescriptionPair>;
                var currentValue = nameDescriptionPairProperty?.AvailableValues.FirstOrDefault(e => e.Id.Equals(layoutGroupChanged.ID));
                if (currentValue != null)
                {
                    currentValue.Name = args.NewValue;

                    if (nameDescriptionPairProperty.Value != null && nameDescriptionPairProperty.Value.Id.Equals(layoutGroupChanged.ID))
                    {
                        nameDescriptionPairProperty.Value = currentValue;
                    }
                }
            }
        }

        /// <summary>
        /// Shows exactly one detail property for the chosen state type and places it right after
        /// the target-type property. A Normal state shows none, and any other value leaves the list
        /// unchanged.
        /// </summary>
        private void OnTargetTypeChanged(DaliDeviceStateEventArgs.DeviceStateType value)
        {
            List<IDesignTimeBlockProperty> properties = new List<IDesignTimeBlockProperty>(Properties);
            // FindIndex gives -1 when the target-type property is missing, so the insert position
            // becomes 0; with the target type at index 2, the detail property goes to index 3.
            int voltageIndex = properties.FindIndex(e => e.Descriptor == SensorConditionBatteryVoltageCationFactory.TargetTypeProperty) + 1;

            switch (value)
            {
                case DaliDeviceStateEventArgs.DeviceStateType.Normal:
                    // List.Remove returns false and leaves the list unchanged when the given
                    // property is not in it.
                    properties.Remove(GetProperty<DaliDeviceInfoStateEventArgs.DeviceStateConnectionType, DaliDeviceInfoStateEventArgs.DeviceStateConnectionType>(SensorConditionBatteryVoltageCationFactory.ValueDeviceConnectionTypeProperty));
                    properties.Remove(GetProperty<DaliDeviceWarningStateEventArgs.DeviceStateWarningType, DaliDeviceWarningStateEventArgs.DeviceStateWarningType>(SensorConditionBatteryVoltageCationFactory.ValueDeviceWarningTypeProperty));
                    properties.Remove(GetProperty<DaliDeviceErrorStateEventArgs.DeviceStateErrorType, DaliDeviceErrorStateEventArgs.DeviceStateErrorType>(SensorConditionBatteryVoltageCationFactory.ValueDeviceErrorTypeProperty));
                    break;
                case DaliDeviceStateEventArgs.DeviceStateType.Info:
                    properties.Remove(GetProperty<DaliDeviceWarningStateEventArgs.DeviceStateWarningType, DaliDeviceWarningStateEventArgs.DeviceStateWarningType>(SensorConditionBatteryVoltageCationFactory.ValueDeviceWarningTypeProperty));
                    properties.Remove(GetProperty<DaliDeviceErrorStateEventArgs.DeviceStateErrorType, DaliDeviceErrorStateEventArgs.DeviceStateErrorType>(SensorConditionBatteryVoltageCationFactory.ValueDeviceErrorTypeProperty));

                    // A detail property that is already present is kept as it is, so switching to
                    // the same state type does not duplicate it or reset its value.
                    if (!properties.Any(e => e.Descriptor == SensorConditionBatteryVoltageCationFactory.ValueDeviceConnectionTypeProperty))
                    {
                        properties.Insert(voltageIndex, CreateDesignTimeProperties(SensorConditionBatteryVoltageCationFactory.ValueDeviceConnectionTypeProperty)[0]);
                    }
                    break;
                case DaliDeviceStateEventArgs.DeviceStateType.Warning:
                    properties.Remove(GetProperty<DaliDeviceInfoStateEventArgs.DeviceStateConnectionType, DaliDeviceInfoStateEventArgs.DeviceStateConnectionType>(SensorConditionBatteryVoltageCationFactory.ValueDeviceConnectionTypeProperty));
                    properties.Remove(GetProperty<DaliDeviceErrorStateEventArgs.DeviceStateErrorType, DaliDeviceErrorStateEventArgs.DeviceStateErrorType>(SensorConditionBatteryVoltageCationFactory.ValueDeviceErrorTypeProperty));

                    if (!properties.Any(e => e.Descriptor == SensorConditionBatteryVoltageCationFactory.ValueDeviceWarningTypeProperty))
                    {
                        properties.Insert(voltageIndex, CreateDesignTimeProperties(SensorConditionBatteryVoltageCationFactory.ValueDeviceWarningTypeProperty)[0]);
                    }
                    break;
                case DaliDeviceStateEventArgs.DeviceStateType.Error:
                    properties.Remove(GetProperty<DaliDeviceInfoStateEventArgs.DeviceStateConnectionType, DaliDeviceInfoStateEventArgs.DeviceStateConnectionType>(SensorConditionBatteryVoltageCationFactory.ValueDeviceConnectionTypeProperty));
                    properties.Remove(GetProperty<DaliDeviceWarningStateEventArgs.DeviceStateWarningType, DaliDeviceWarningStateEventArgs.DeviceStateWarningType>(SensorConditionBatteryVoltageCationFactory.ValueDeviceWarningTypeProperty));

                    if (!properties.Any(e => e.Descriptor == SensorConditionBatteryVoltageCationFactory.ValueDeviceErrorTypeProperty))
                    {
                        properties.Insert(voltageIndex, CreateDesignTimeProperties(SensorConditionBatteryVoltageCationFactory.ValueDeviceErrorTypeProperty)[0]);
                    }
                    break;
            }

            // The copy is edited and then handed back in a single SetProperties call.
            SetProperties(properties);
        }

        /// <summary>
        /// Reshapes the selector properties for the chosen target: none for all devices, a device
        /// chooser for a single device, or a layout chooser followed by a group chooser for a
        /// group.
        /// </summary>
        private void OnDaliTargetTypeChanged(DaliObserverBlockTarget achitectureTarget)
        {
            List<IDesignTimeBlockProperty> properties = new List<IDesignTimeBlockProperty>(Properties);
            IDesignTimeBlockProperty[] results = null;

            switch (achitectureTarget)
            {
                case DaliObserverBlockTarget.AllDaliDevices:

                    // Layout rename tracking is only needed while the target is DaliGroup, so it
                    // is dropped here.
                    UnsubscribeLayouts(layoutModel.Layouts);

                    properties.Remove(GetProperty<DaliDevice, DaliDevice>(SensorConditionBatteryVoltageCationFactory.DaliDeviceProperty));
                    properties.Remove(GetProperty<GuidDescriptionPair, GuidDescriptionPair>(SensorConditionBatteryVoltageCationFactory.DaliGroupsProperty));
                    properties.Remove(GetProperty<GuidDescriptionPair, GuidDescriptionPair>(SensorConditionBatteryVoltageCationFactory.DaliGroupProperty));
                    break;

                case DaliObserverBlockTarget.DaliDevice:

                    UnsubscribeLayouts(layoutModel.Layouts);

                    properties.Remove(GetProperty<GuidDescriptionPair, GuidDescriptionPair>(SensorConditionBatteryVoltageCationFactory.DaliGroupsProperty));
                    properties.Remove(GetProperty<GuidDescriptionPair, GuidDescriptionPair>(SensorConditionBatteryVoltageCationFactory.DaliGroupProperty));

                    // The new device chooser is built from the current bus devices by the factory.
                    results = new IDesignTimeBlockProperty[]
                    {
                            SensorConditionBatteryVoltageCationFactory.CreateBlockProperty(this, GetDaliDevicesFromBus())
                    };
                    break;

                case DaliObserverBlockTarget.DaliGroup:

                    // Group targeting needs layout and group renames reflected in the choosers, so
                    // their handlers are attached.
                    SubscribeLayouts(layoutModel.Layouts);

                    properties.Remove(GetProperty<DaliDevice, DaliDevice>(SensorConditionBatteryVoltageCationFactory.DaliDeviceProperty));
                    var nameDescriptionPairProperty = SensorConditionBatteryVoltageCationFactory.CreateBlockProperty(SensorConditionBatteryVoltageCationFactory.DaliGroupProperty, this, GetDaliGroups());
                    // The group list is built from whatever initial layout value the factory gave
                    // the new layout property; with no value it starts empty.
                    Layout layout = nameDescriptionPairProperty.Value != null ? layoutModel.GetLayout(nameDescriptionPairProperty.Value.Id) : null;
                    results = new IDesignTimeBlockProperty[]
                    {
                            nameDescriptionPairProperty,
                            SensorConditionBatteryVoltageCationFactory.CreateBlockProperty(SensorConditionBatteryVoltageCationFactory.DaliGroupsProperty, this, GetDaliDevicesFromLayout(layout))
                    };
                    break;
            }

            if (results != null)
            {
                // New selectors go right after the battery-target property, or at index 0 when it
                // is missing. With the target at index 1 and two results, they land at indexes 2
                // and 3 in their array order.
                int insertRangeIndex = properties.FindIndex(e => e.Descriptor == SensorConditionBatteryVoltageCationFactory.DaliBatteryTargetProperty) + 1;

                for (int id = 0; id < results.Length; id++)
                {
                    properties.Insert(insertRangeIndex + id, results[id]);
                }
            }

            // Also applied when results is null, so the AllDaliDevices removals take effect.
            SetProperties(properties);
        }
    }
}
