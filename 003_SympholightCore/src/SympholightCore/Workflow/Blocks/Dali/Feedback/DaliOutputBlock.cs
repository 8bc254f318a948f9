/*
 * A design-time workflow block that lets the user pick which DALI devices to watch and which kind
 * of device state to report. It keeps its editable property list in step with the monitor manager,
 * the DALI manager and the layout model. The constructor subscribes to device-list, device-state,
 * layout-group and layout-collection events and seeds the device choice, and OnDestroy removes
 * those subscriptions. OnPropertyChanged sends changes of the target, line and device-state
 * properties to overloads of SetDynamicProperties, which rebuild the visible property list by
 * removing properties and inserting new ones next to their selector. The event handlers refresh
 * the offered values, rename offered entries in place and clear IsValid when a removed item was
 * the selected one.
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
using Torverex.OldRenderEngine.Dali;
using Torverex.OldRenderEngine.Rendering.Faders;
using SympholightCore.DaliSL;
using SympholightCore.Workflow.Blocks.Dali.Model;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Dali.Feedback
{
    /// <summary>
    /// A block to observe the state of DALI devices.
    /// </summary>
    internal sealed class DaliOutputBlock : DesignTimeBlock
    {
        /// <summary>
        /// The three collaborators are kept for the block's lifetime so that OnDestroy can
        /// unsubscribe from the same instances the constructor subscribed to.
        /// </summary>
        private readonly LayoutModel _layoutModel;
        private readonly ExternalDaliManager _daliManager;
        private readonly MonitorManagerDevice _monitorManager;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="model">Parent <see cref="IDesignTimeWorkflowModel"/> model</param>
        /// <param name="x">X position of the block</param>
        /// <param name="y">Y position of the block</param>
        /// <param name="layers">Layers</param>
        /// <param name="page">Page</param>
        /// <param name="mode">Schedule mode</param>
        /// <param name="id">ID of the block</param>
        /// <param name="layoutModel">Layout model holding the DALI layouts and groups</param>
        /// <param name="daliManager">Manager of the DALI devices</param>
        /// <param name="monitorManager">Monitor reporting changes of the DALI devices</param>
        public DaliOutputBlock(IDesignTimeWorkflowModel model, double x, double y, Guid layers, Guid page, WorkflowScheduleModes mode, Guid id, LayoutModel layoutModel, ExternalDaliManager daliManager, MonitorManagerDevice monitorManager)
            : base(model, DaliObserverBlockType.BlockDefinition, x, y, layers, page, mode, id)
        {
            _layoutModel = layoutModel;
            _daliManager = daliManager;
            _monitorManager = monitorManager;
            // These subscriptions stay live until OnDestroy, so every handler below can run while
            // the block exists. Each handler first checks that its property is currently shown.
            _monitorManager.DaliDevicesListChanged += OnDaliDevicesListChanged;
            _monitorManager.DaliDeviceStateChanged += OnDaliDeviceStateChanged;
            _layoutModel.LayoutGroupsListChanged += OnLayoutGroupsListChanged;

            // Layouts is used through an INotifyCollectionChanged variable to reach its
            // CollectionChanged event. The same cast is repeated in OnDestroy to unsubscribe.
            INotifyCollectionChanged daliLayouts = _layoutModel.Layouts;
            daliLayouts.CollectionChanged += OnLayoutsCollectionChanged;
            // This does nothing when no device property is loaded. Otherwise it fills the device
            // choices from the DALI manager and settles the initial selection.
            SetInitialDaliDeviceProperties();
        }

        /// <see cref="DesignTimeBlock.OnDestroy"/>
        protected override void OnDestroy()
        {
            // The base teardown runs first, and every event subscription made in the constructor
            // is removed after it.
            base.OnDestroy();

            _monitorManager.DaliDevicesListChanged -= OnDaliDevicesListChanged;
            _monitorManager.DaliDeviceStateChanged -= OnDaliDeviceStateChanged;
            _layoutModel.LayoutGroupsListChanged -= OnLayoutGroupsListChanged;
            // Name handlers are detached from all current layouts and their DALI groups whatever
            // the target is. Removing a handler that was never attached has no effect on a
            // standard event.
            DetachNameChangedHandlers(_layoutModel.Layouts);
            INotifyCollectionChanged daliLayouts = _layoutModel.Layouts;
            daliLayouts.CollectionChanged -= OnLayoutsCollectionChanged;
        }

        /// <see cref="IDesignTimeBlock.OnPropertyChanged"/>
        protected override void OnPropertyChanged(IDesignTimeBlockProperty property)
        {
            base.OnPropertyChanged(property);

            // Descriptors are compared with ==, and each branch casts the property to the generic
            // type that matches its descriptor.
            if (property.Descriptor == DaliObserverBlockType.DeviceStateProperty)
            {
                SetDynamicProperties(((IDesignTimeBlockProperty<DaliDeviceStateEventArgs.DeviceStateType>)property).Value);
            }
            else if (property.Descriptor == DaliObserverBlockType.TargetProperty)
            {
                // Choosing a target marks the block valid again before its selector properties are
                // rebuilt for that target.
                IsValid = true;
                SetDynamicProperties(((IDesignTimeBlockProperty<DaliObserverBlockTarget>)property).Value);
            }
            else if (property.Descriptor == DaliObserverBlockType.LineProperty)
            {
                // A new line (layout) selection rebuilds the group choices for that layout.
                SetDynamicProperties(((IDesignTimeBlockProperty<GuidDescriptionPair>)property).Value);
            }
            else if (property.Descriptor == DaliObserverBlockType.DaliDeviceProperty)
                IsValid = true;
            else if (property.Descriptor == DaliObserverBlockType.GroupProperty)
                IsValid = true;
        }

        /// <summary>
        /// Create a list of DALI layouts from the layout model
        /// </summary>
        private IList<GuidDescriptionPair> CreateDaliLayoutList()
        {
            // One pair is made for each layout, with no filtering. These pairs are the objects
            // that OnLayoutNameChanged later renames in place.
            var daliLayouts = new List<GuidDescriptionPair>();
            foreach (var layout in _layoutModel.Layouts)
            {
                daliLayouts.Add(new GuidDescriptionPair(layout.ID, layout.Name));
            }

            return daliLayouts;
        }

        /// <summary>
        /// Create a list of DALI devices from the DALI manager
        /// </summary>
        private IList<DaliDevice> CreateDaliDeviceList()
        {
            var daliDevices = new List<DaliDevice>();
            foreach (var daliDevice in _daliManager.DaliDevices)
            {
                // Each offered device is a new DaliDevice built from the manager device's ID and
                // name. Renaming in OnDaliDeviceStateChanged changes these objects, not the
                // manager's devices.
                daliDevices.Add(new DaliDevice(daliDevice.ID, daliDevice.Name));
            }

            return daliDevices;
        }

        /// <summary>
        /// Get the selected DALI layout property <see cref="DaliObserverBlockType.LineProperty"/>.
        /// </summary>
        /// <returns>Selected DALI layout property. Is null if not selected.</returns>
        private Layout GetSelectedDaliLayout()
        {
            Layout selected = null;
            // The result is null when the line property is not loaded, is not a
            // DesignTimeBlockProperty<GuidDescriptionPair>, or has no value. Otherwise it is
            // whatever GetLayout returns for the stored ID.
            if (GetProperty(DaliObserverBlockType.LineProperty) is DesignTimeBlockProperty<GuidDescriptionPair> property && property.Value != null)
            {
                selected = _layoutModel.GetLayout(property.Value.Id);
            }

            return selected;
        }

        /// <summary>
        /// Create a list of DALI group from the given DALI layout
        /// </summary>
        /// <param name="layout">The DALI layout, may be null</param>
        /// <returns>The DALI ballast and input groups of the layout</returns>
        private static IList<GuidDescriptionPair> CreateDaliGroupList(Layout layout)
        {
            // A null layout yields an empty list, which callers use to clear the group choices.
            var daliGroups = new List<GuidDescriptionPair>();
            if (layout != null)
            {
                // Only ballast and OSM input groups are offered. This is the same filter that
                // decides which groups get rename handlers.
                foreach (var group in from g in layout.Groups
                                      where g.FunctionClass == DaliBallastFuncSpec.Class ||
                                            g.FunctionClass == DaliOsmInputFuncSpec.Class
                                      select g)
                {
                    daliGroups.Add(new GuidDescriptionPair(group.ID, group.Name));
                }
            }

            return daliGroups;
        }

        /// <summary>
        /// Setup the DALI device property list. <see cref="DaliObserverBlockType.DaliDeviceProperty"/>
        /// </summary>
        private void SetInitialDaliDeviceProperties()
        {
            // GetProperty returns null when the device property is not part of the current
            // property list, and in that case nothing changes.
            var property = GetProperty(DaliObserverBlockType.DaliDeviceProperty);
            if (property != null)
            {
                // The old value is saved before the available values are replaced so that it can
                // be matched again by ID. The property must be a
                // DesignTimeBlockProperty<DaliDevice>, because the cast below is unchecked. For
                // example, if the old value has ID 7 and the new list holds devices 3 and 7, the
                // new instance with ID 7 is selected. If the old value is Empty and the list is
                // empty, no entry matches and the value becomes null.
                var temp = property.Value;
                ((DesignTimeBlockProperty<DaliDevice>)property).UpdateAvailableValues(CreateDaliDeviceList());
                // Only the placeholder DaliDevice.Empty is swapped for the first device; any other
                // previous value is taken again from the new list, or becomes null if it left it.
                property.Value = ReferenceEquals(temp, DaliDevice.Empty) && property.AvailableValues.Count > 0 ? property.AvailableValues[0] : property.AvailableValues.FirstOrDefault(e => temp != null && e.ID == temp.ID);
            }
        }

        /// <summary>
        /// Listen to name changes of the given layouts and of their DALI groups
        /// </summary>
        private void AttachNameChangedHandlers(IEnumerable<Layout> layouts)
        {
            // Each call adds one more subscription per layout and per qualifying group, and
            // DetachNameChangedHandlers removes the same two kinds of handler.
            foreach (var layout in layouts)
            {
                layout.NameChanged += OnLayoutNameChanged;
                AttachGroupNameChangedHandlers(layout.Groups);
            }
        }

        /// <summary>
        /// Stop listening to name changes of the given layouts and of their DALI groups
        /// </summary>
        private void DetachNameChangedHandlers(IEnumerable<Layout> layouts)
        {
            // This mirrors AttachNameChangedHandlers: layout rename handlers and group rename
            // handlers are removed together.
            foreach (var layout in layouts)
            {
                layout.NameChanged -= OnLayoutNameChanged;
                DetachGroupNameChangedHandlers(layout.Groups);
            }
        }

        /// <summary>
        /// Stop listening to name changes of the given DALI groups
        /// </summary>
        private void DetachGroupNameChangedHandlers(IEnumerable<LayoutGroup> groups)
        {
            // The group filter matches CreateDaliGroupList, so only groups that can appear in the
            // group property lose their handler.
            foreach (var group in from g in groups
                                  where g.FunctionClass == DaliBallastFuncSpec.Class ||
                                        g.FunctionClass == DaliOsmInputFuncSpec.Class
                                  select g)
            {
                group.NameChanged -= OnLayoutGroupNameChanged;
            }
        }

        /// <summary>
        /// Listen to name changes of the given DALI groups
        /// </summary>
        private void AttachGroupNameChangedHandlers(IEnumerable<LayoutGroup> groups)
        {
            // Only groups that can be offered in the group property are listened to, using the
            // same ballast or OSM input filter.
            foreach (var group in from g in groups
                                  where g.FunctionClass == DaliBallastFuncSpec.Class ||
                                        g.FunctionClass == DaliOsmInputFuncSpec.Class
                                  select g)
            {
                group.NameChanged += OnLayoutGroupNameChanged;
            }
        }

        /// <summary>
        /// Update the name of a DALI device offered in the device property
        /// </summary>
        private void OnDaliDeviceStateChanged(object sender, DaliDeviceStateChangedEventArgs eventArgs)
        {
            // The device property may be missing when the device target is not selected, and then
            // the event is ignored.
            var property = GetProperty(DaliObserverBlockType.DaliDeviceProperty);
            // The offered device is found by ID and renamed in place. A device that is not in the
            // offered list is ignored.
            var daliDevice = property != null ? property.AvailableValues.FirstOrDefault(d => d.ID == eventArgs.Id) : null;
            if (daliDevice != null)
                daliDevice.Name = eventArgs.Name;
        }

        /// <summary>
        /// Refresh the DALI device property when DALI devices were added or removed
        /// </summary>
        private void OnDaliDevicesListChanged(object sender, ListChangedEventArgs<ISystemDevice> eventArgs)
        {
            var daliDeviceProperty = GetProperty(DaliObserverBlockType.DaliDeviceProperty);
            // Ignore events if no property is loaded i.e. no editor.
            if (daliDeviceProperty == null)
            {
                return;
            }

            // Add and Remove only react when at least one affected item is a DALI device. Clear
            // always rebuilds, and any other action is ignored.
            switch (eventArgs.Action)
            {
                case ListAction.Remove when eventArgs.OldItems != null && eventArgs.OldItems.Any(DaliTypes.IsDaliDevice):
                    // If the selected device is among the removed items, the block is marked
                    // invalid before the device list is rebuilt and the selection is matched again
                    // by ID.
                    bool conains = daliDeviceProperty.Value != null && eventArgs.OldItems.Any(i => i.ID == daliDeviceProperty.Value.ID);
                    if (conains) // If the old item is used
                        IsValid = false;
                    SetInitialDaliDeviceProperties();
                    break;
                case ListAction.Add when eventArgs.NewItems != null && eventArgs.NewItems.Any(DaliTypes.IsDaliDevice):
                    SetInitialDaliDeviceProperties();
                    break;
                // Clear rebuilds the choices without checking whether the selected device was
                // affected, so IsValid is left as it was.
                case ListAction.Clear:
                    SetInitialDaliDeviceProperties();
                    break;
            }
        }

        /// <summary>
        /// Update the DALI group list of the selected layout
        /// </summary>
        /// <param name="layoutPair">The selected DALI layout</param>
        private void SetDynamicProperties(GuidDescriptionPair layoutPair)
        {
            // The method returns early when the group property is not shown, for example when the
            // target is not DaliGroup.
            var groupProperty = GetProperty(DaliObserverBlockType.GroupProperty) as DesignTimeBlockProperty<GuidDescriptionPair>;
            if (groupProperty == null)
                return;

            // A null pair, or an ID that GetLayout cannot resolve, gives a null layout and
            // therefore an empty group list.
            var layout = layoutPair != null ? _layoutModel.GetLayout(layoutPair.Id) : null;
            var daliGroups = CreateDaliGroupList(layout);
            groupProperty.UpdateAvailableValues(daliGroups);
            if (layout == null)
            {
                groupProperty.Value = null;
                return;
            }

            // The current group is kept if the new list contains it, using the pair type's
            // equality. Otherwise the first group is selected, or null when there is none. For
            // example, with groups A and B and no current value, A is selected.
            if (groupProperty.Value == null || !daliGroups.Contains(groupProperty.Value))
                groupProperty.Value = daliGroups.Count > 0 ? daliGroups[0] : null;
        }

        /// <summary>
        /// Refresh the DALI group property when groups were added to or removed from a layout
        /// </summary>
        private void OnLayoutGroupsListChanged(object sender, NotifyCollectionChangedEventArgs eventArgs)
        {
            var groupProperty = GetProperty(DaliObserverBlockType.GroupProperty) as DesignTimeBlockProperty<GuidDescriptionPair>;
            if (groupProperty == null)
                return;

            // Add attaches rename handlers to the new groups, and the filter inside skips groups
            // that are not DALI groups. Remove detaches them and may invalidate the block. Other
            // actions only refresh the list.
            switch (eventArgs.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    AttachGroupNameChangedHandlers(eventArgs.NewItems.Cast<LayoutGroup>());
                    break;
                case NotifyCollectionChangedAction.Remove:
                    // The removed groups are materialised once because they are enumerated twice:
                    // once for detaching and once for the selection check.
                    var removedGroups = eventArgs.OldItems.Cast<LayoutGroup>().ToList();
                    DetachGroupNameChangedHandlers(removedGroups);
                    var isUsed = groupProperty.Value != null && removedGroups.Any(g => groupProperty.Value.Id.Equals(g.ID));
                    if (isUsed) // If the removed group is selected
                        IsValid = false;
                    break;
            }

            // The group choices are rebuilt from the currently selected layout, whichever layout
            // raised the event. The selected value itself is not changed here.
            groupProperty.UpdateAvailableValues(CreateDaliGroupList(GetSelectedDaliLayout()));
        }

        /// <summary>
        /// Refresh the DALI layout property when layouts were added or removed
        /// </summary>
        private void OnLayoutsCollectionChanged(object sender, NotifyCollectionChangedEventArgs eventArgs)
        {
            // Without a line property, layout additions and removals are ignored, so no rename
            // handlers are attached or detached in that state.
            var layoutProperty = GetProperty(DaliObserverBlockType.LineProperty) as DesignTimeBlockProperty<GuidDescriptionPair>;
            if (layoutProperty == null)
                return;

            switch (eventArgs.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    AttachNameChangedHandlers(eventArgs.NewItems.Cast<Layout>());
                    break;
                case NotifyCollectionChangedAction.Remove:
                    var removedLayouts = eventArgs.OldItems.Cast<Layout>().ToList();
                    DetachNameChangedHandlers(removedLayouts);
                    var isUsed = layoutProperty.Value != null && removedLayouts.Any(l => layoutProperty.Value.Id.Equals(l.ID));
                    if (isUsed) // If the removed layout is selected
                    {
                        var groupProperty = GetProperty(DaliObserverBlockType.GroupProperty) as DesignTimeBlockProperty<GuidDescriptionPair>;
                        // When the selected layout is removed, the group choices are emptied and
                        // the block is marked invalid.
                        groupProperty?.UpdateAvailableValues(new GuidDescriptionPair[0]);
                        IsValid = false;
                    }
                    break;
            }

            // The layout choices are always rebuilt from the whole layout model after handling the
            // action.
            layoutProperty.UpdateAvailableValues(CreateDaliLayoutList());
        }

        /// <summary>
        /// Update the name of a layout offered in the layout property
        /// </summary>
        private void OnLayoutNameChanged(object sender, Torverex.Base.Utils.ValueChangedEventArgs<string> eventArgs)
        {
            // This handler is attached only while layout rename handlers are active, and it does
            // nothing if the line property is not shown.
            var layoutProperty = GetProperty(DaliObserverBlockType.LineProperty) as DesignTimeBlockProperty<GuidDescriptionPair>;
            if (layoutProperty == null)
                return;

            var layout = sender as Layout;
            if (layout == null)
                return;

            // The offered pair for the renamed layout is found by ID and its name is changed in
            // place.
            var layoutPair = layoutProperty.AvailableValues.FirstOrDefault(p => layout.ID.Equals(p.Id));
            if (layoutPair != null)
            {
                layoutPair.Name = eventArgs.NewValue;
                // When the selection refers to this layout, the value is assigned the renamed pair
                // so the selection carries the new name.
                if (layoutProperty.Value != null && layoutProperty.Value.Id.Equals(layout.ID))
                    layoutProperty.Value = layoutPair;
            }
        }

        /// <summary>
        /// Update the name of a DALI group offered in the group property
        /// </summary>
        private void OnLayoutGroupNameChanged(object sender, Torverex.Base.Utils.ValueChangedEventArgs<string> eventArgs)
        {
            // Only LayoutGroup senders are handled, and any other sender is ignored.
            var group = sender as LayoutGroup;
            if (group == null)
                return;

            var groupProperty = GetProperty(DaliObserverBlockType.GroupProperty) as DesignTimeBlockProperty<GuidDescriptionPair>;
            // This works like OnLayoutNameChanged: the offered group is renamed by ID, and the
            // selection is reassigned when it refers to that group.
            var groupPair = groupProperty != null ? groupProperty.AvailableValues.FirstOrDefault(p => p.Id.Equals(group.ID)) : null;
            if (groupPair != null)
            {
                groupPair.Name = eventArgs.NewValue;
                if (groupProperty.Value != null && groupProperty.Value.Id.Equals(group.ID))
                    groupProperty.Value = groupPair;
            }
        }

        /// <summary>
        /// Show the state property that belongs to the selected kind of device state
        /// </summary>
        /// <param name="property">The selected kind of device state</param>
        private void SetDynamicProperties(DaliDeviceStateEventArgs.DeviceStateType property)
        {
            // The edits are made on a copy of Properties and applied together by SetProperties at
            // the end.
            var properties = new List<IDesignTimeBlockProperty>(Properties);
            // New state properties go directly after the device-state selector. For example, if
            // the selector is at index 2, they are inserted at index 3. If the selector is
            // missing, FindIndex returns -1 and insertion happens at index 0.
            var idx = properties.FindIndex(p => p.Descriptor == DaliObserverBlockType.DeviceStateProperty) + 1;

            switch (property)
            {
                // None shows no state property. List.Remove simply returns false when GetProperty
                // yields null for a property that is already absent.
                case DaliDeviceStateEventArgs.DeviceStateType.None:
                    properties.Remove(GetProperty(DaliObserverBlockType.ConnectionStateProperty));
                    properties.Remove(GetProperty(DaliObserverBlockType.WarningStateProperty));
                    properties.Remove(GetProperty(DaliObserverBlockType.ErrorStateProperty));
                    break;

                case DaliDeviceStateEventArgs.DeviceStateType.Info:
                    properties.Remove(GetProperty(DaliObserverBlockType.WarningStateProperty));
                    properties.Remove(GetProperty(DaliObserverBlockType.ErrorStateProperty));

                    // The connection-state property is created only if it is not already shown, so
                    // an existing one keeps its value.
                    if (!properties.Any(p => p.Descriptor == DaliObserverBlockType.ConnectionStateProperty))
                        properties.Insert(idx, CreateDesignTimeProperties(new BlockPropertyDescriptor[] { DaliObserverBlockType.ConnectionStateProperty })[0]);
                    break;

                case DaliDeviceStateEventArgs.DeviceStateType.Warning:
                    properties.Remove(GetProperty(DaliObserverBlockType.ConnectionStateProperty));
                    properties.Remove(GetProperty(DaliObserverBlockType.ErrorStateProperty));

                    // The Warning case follows the same pattern: the other two state properties
                    // are hidden and the warning one is added only if it is missing.
                    if (!properties.Any(p => p.Descriptor == DaliObserverBlockType.WarningStateProperty))
                        properties.Insert(idx, CreateDesignTimeProperties(new BlockPropertyDescriptor[] { DaliObserverBlockType.WarningStateProperty })[0]);
                    break;

                case DaliDeviceStateEventArgs.DeviceStateType.Error:
                    properties.Remove(GetProperty(DaliObserverBlockType.ConnectionStateProperty));
                    properties.Remove(GetProperty(DaliObserverBlockType.WarningStateProperty));

                    // The Error case follows the same pattern: the error-state property is added
                    // once, and the connection and warning ones are removed.
                    if (!properties.Any(p => p.Descriptor == DaliObserverBlockType.ErrorStateProperty))
                        properties.Insert(idx, CreateDesignTimeProperties(new BlockPropertyDescriptor[] { DaliObserverBlockType.ErrorStateProperty })[0]);
                    break;
            }

            // The rebuilt list replaces the block's properties in one step.
            SetProperties(properties);
        }

        /// <summary>
        /// Show the properties that select the observed DALI devices
        /// </summary>
        /// <param name="property">The selected target</param>
        private void SetDynamicProperties(DaliObserverBlockTarget property)
        {
            // The selector properties of the old target are removed from a copy of the list. The
            // new selectors, if any, are collected and inserted after the target property.
            var properties = new List<IDesignTimeBlockProperty>(Properties);
            IDesignTimeBlockProperty[] dynamicProperties = null;

            switch (property)
            {
                // All devices needs no selector, so the device, line and group properties are all
                // removed and the layout rename handlers are dropped.
                case DaliObserverBlockTarget.AllDaliDevices:
                    DetachNameChangedHandlers(_layoutModel.Layouts);

                    properties.Remove(GetProperty(DaliObserverBlockType.DaliDeviceProperty));
                    properties.Remove(GetProperty(DaliObserverBlockType.LineProperty));
                    properties.Remove(GetProperty(DaliObserverBlockType.GroupProperty));
                    break;

                // A single device target removes the layout and group selectors and builds a
                // device property from the current DALI manager devices.
                case DaliObserverBlockTarget.DaliDevice:
                    DetachNameChangedHandlers(_layoutModel.Layouts);
                    properties.Remove(GetProperty(DaliObserverBlockType.LineProperty));
                    properties.Remove(GetProperty(DaliObserverBlockType.GroupProperty));

                    dynamicProperties = new IDesignTimeBlockProperty[]
                    {
                        DaliObserverBlockType.Manufacture(this, CreateDaliDeviceList())
                    };
                    break;

                // The group target attaches rename handlers for all layouts and their DALI groups
                // and removes the device selector.
                case DaliObserverBlockTarget.DaliGroup:
                    AttachNameChangedHandlers(_layoutModel.Layouts);
                    properties.Remove(GetProperty(DaliObserverBlockType.DaliDeviceProperty));

                    // The line property is built first because its initial value decides which
                    // layout's groups the group property offers. A null value gives an empty group
                    // list.
                    var daliLayoutProp = DaliObserverBlockType.Manufacture(DaliObserverBlockType.LineProperty, this, CreateDaliLayoutList());
                    var daliLayout = daliLayoutProp.Value != null ? _layoutModel.GetLayout(daliLayoutProp.Value.Id) : null;
                    dynamicProperties = new IDesignTimeBlockProperty[]
                    {
                        daliLayoutProp,
                        DaliObserverBlockType.Manufacture(DaliObserverBlockType.GroupProperty, this, CreateDaliGroupList(daliLayout))
                    };
                    break;
            }

            // The new selectors are inserted in order directly after the target property. For
            // example, if the target is at index 1, the line property goes to index 2 and the
            // group property to index 3.
            if (dynamicProperties != null)
            {
                var idx = properties.FindIndex(p => p.Descriptor == DaliObserverBlockType.TargetProperty) + 1;
                for (var i = 0; i < dynamicProperties.Length; i++)
                    properties.Insert(idx + i, dynamicProperties[i]);
            }

            // The rebuilt list replaces the block's properties in one step, as in the device-state
            // overload.
            SetProperties(properties);
        }
    }
}
