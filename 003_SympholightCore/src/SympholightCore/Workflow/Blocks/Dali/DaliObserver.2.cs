/*
 * Design-time workflow trigger block for DALI device state changes, which keeps its editable
 * property list in step with both the user's choices and live device and layout data. The
 * constructor subscribes to device-list and layout events from the injected managers, and
 * OnDestroy detaches the same handlers. Choosing an event type or a target rebuilds the property
 * list: it copies the current list, removes the properties that no longer apply, inserts new ones
 * right after the event or target property, and commits the result with SetProperties. Layout and
 * group choices come from the layout model, with groups filtered to ballast and input function
 * classes, and name listeners on layouts and groups keep the shown names current. Removing the
 * selected device, layout or group clears IsValid, and a new target, device or group selection
 * sets it again.
 */
using Torverex.Base.Data;
using Torverex.Base.Utils;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Configuration;
using Torverex.Devices.Interfaces.Dali;
using Torverex.OldRenderEngine.Dali;
using Torverex.OldRenderEngine.Rendering.Faders;
using SympholightCore.DaliSL;
using SympholightCore.Workflow.Blocks.Dali.Model;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Specialized;

namespace SympholightCore.Workflow.Blocks.Dali
{
    [Description( "Reports state changes for DALI devices, device groups and layouts." )]
    [Group( WorkflowBlockGroups.TriggerGroup )]
    [IconResource( "enter.ico" )]
    [DefaultBlockName( "DALI Observer" )]
    [InternalName( "d1321e51-f031-42d4-8acd-61376bb1ed1a" )]
    internal sealed class DaliObserver : DesignTimeBlock
    {
        #region Construction and Destruction

        /// <summary>
        /// Stores the three data sources and hooks their change events before filling the device
        /// choices, so a list change after construction already reaches this block.
        /// </summary>
        public DaliObserver( IDesignTimeWorkflowModel model, double x, double y, Guid inputBlockId, Guid workflowId, WorkflowScheduleModes scheduleMode, Guid id, LayoutModel layoutModel, ExternalDaliManager daliManager, DaliManager daliEngine )
            : base( model, DaliObserverBlockDescriptor.Instance, x, y, inputBlockId, workflowId, scheduleMode, id )
        {
            _layoutModel = layoutModel;
            _daliManager = daliManager;
            _daliEngine = daliEngine;
            _daliEngine.DaliDevicesListChanged += OnDaliDevicesListChanged;
            _daliEngine.DaliDevicesUpdated += OnDaliEngineDeviceUpdated;
            _layoutModel.LayoutGroupsListChanged += OnLayoutGroupsListChanged;
            _layoutModel.Layouts.CollectionChanged += OnLayoutsCollectionChanged;
            PopulateDaliDevicePropertyOptions();
        }

        /// <summary>
        /// Detaches every handler the constructor or TargetChanged attached. Name listeners are
        /// removed from all current layouts and their qualifying groups, whatever the current
        /// target is.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            _daliEngine.DaliDevicesListChanged -= OnDaliDevicesListChanged;
            _daliEngine.DaliDevicesUpdated -= OnDaliEngineDeviceUpdated;
            _layoutModel.LayoutGroupsListChanged -= OnLayoutGroupsListChanged;
            // Runs before the collection handler is detached, while the layout list is still the
            // one the listeners were attached to.
            RemoveLayoutsListeners( _layoutModel.Layouts );
            _layoutModel.Layouts.CollectionChanged -= OnLayoutsCollectionChanged;
        }

        #endregion Construction and Destruction

        #region IDesignTimeBlock

        /// <summary>
        /// Routes each edited property to its handler by comparing descriptors. Any new target,
        /// device or group selection marks the block valid again after an earlier removal
        /// invalidated it.
        /// </summary>
        protected override void OnPropertyChanged( IDesignTimeBlockProperty property )
        {
            base.OnPropertyChanged( property );
            if( property.Descriptor == DaliObserverBlockDescriptor.EventProperty )
            {
                EventChanged( ((IDesignTimeBlockProperty<DaliDeviceStateEventArgs.DeviceStateType>)property).Value );
            }
            else if( property.Descriptor == DaliObserverBlockDescriptor.TargetProperty )
            {
                // Validity is restored before TargetChanged, so a rebuild for the new target
                // starts from a valid block.
                IsValid = true;
                TargetChanged( ((IDesignTimeBlockProperty<DaliObserverBlockTarget>)property).Value );
            }
            else if( property.Descriptor == DaliObserverBlockDescriptor.TargetEvaluationProperty )
            {
                TargetEvaluationChanged( ((IDesignTimeBlockProperty<GuidDescriptionPair>)property).Value );
            }
            else if( property.Descriptor == DaliObserverBlockDescriptor.DeviceProperty )
            {
                IsValid = true;
            }
            else if( property.Descriptor == DaliObserverBlockDescriptor.TargetEvaluationGroupProperty )
            {
                IsValid = true;
            }
        }

        #endregion IDesignTimeBlock

        #region Content Management

        /// <summary>
        /// Builds fresh id and name pairs from the layout model on each call. The pairs are then
        /// edited in place by OnLayoutNameChanged when a layout is renamed.
        /// </summary>
        private IList<GuidDescriptionPair> GetLayouts()
        {
            var result = new List<GuidDescriptionPair>();
            foreach( var layout in _layoutModel.Layouts )
            {
                result.Add(new GuidDescriptionPair( layout.ID, layout.Name ) );
            }
            return result;
        }

        /// <summary>
        /// Device choices are read from the external DALI manager, while device change
        /// notifications come from the DALI engine field.
        /// </summary>
        private IList<DaliDevice> GetDaliDevices()
        {
            var result = new List<DaliDevice>();
            foreach( var item in _daliManager.DaliDevices )
            {
                result.Add( new DaliDevice( item.ID, item.Name ) );
            }
            return result;
        }

        /// <summary>
        /// Resolves the layout chosen in the layout property back to a Layout through the model.
        /// Returns null when that property is absent, has no value, or GetLayout finds nothing.
        /// </summary>
        private Layout GetCurrentLayout()
        {
            Layout result = null;
            var property = GetProperty( DaliObserverBlockDescriptor.TargetEvaluationProperty ) as DesignTimeItemsBlockProperty<GuidDescriptionPair>;
            if( property?.Value != null )
            {
                result = _layoutModel.GetLayout( property.Value.Id );
            }
            return result;
        }

        /// <summary>
        /// Lists only the groups whose function class is the DALI ballast or DALI input class, so
        /// groups of other device types never appear. A null layout yields an empty list.
        /// </summary>
        private static IList<GuidDescriptionPair> GetGroups( Layout layout )
        {
            var result = new List<GuidDescriptionPair>();
            if( layout != null )
            {
                var groups = layout.Groups.Where(group => group.FunctionClass == DaliBallastFuncSpec.Class || group.FunctionClass == DaliInputFuncSpec.Class );
                foreach( var group in groups )
                {
                    result.Add(new GuidDescriptionPair( group.ID, group.Name ) );
                }
            }
            return result;
        }

        #endregion Content Management

        #region Observation

        #region Local Handlers


        /// <summary>
        /// Replaces the device choices with a freshly built list and keeps the previous selection
        /// unless it was DaliDevice.Empty. In that case it falls back to the first available
        /// device, or to null when the list is empty. Does nothing when the device property is
        /// absent, for example when the target is not a single device.
        /// </summary>
        private void PopulateDaliDevicePropertyOptions()
        {
            var property = GetProperty( DaliObserverBlockDescriptor.DeviceProperty ) as IDesignTimeBlockProperty<DaliDevice>;
            if( property != null )
            {
                var lastValue = property.Value;
                ((DesignTimeBlockProperty<DaliDevice>)property).SetAvailableValues( GetDaliDevices() );
                property.Value = lastValue == DaliDevice.Empty ? ( property.AvailableValues.Count > 0 ? property.AvailableValues[0] : null ) : lastValue;
            }
        }

        /// <summary>
        /// Renames the matching entry in place when the engine reports a device update. No list
        /// rebuild happens, so the current selection object stays the same.
        /// </summary>
        private void OnDaliEngineDeviceUpdated( object sender, DaliDeviceEngineUpdatedArgs e )
        {
            var property = GetProperty( DaliObserverBlockDescriptor.DeviceProperty ) as IDesignTimeBlockProperty<DaliDevice>;
            var device = property?.AvailableValues.FirstOrDefault( dev => dev.ID == e.Id );
            if( device != null )
            {
                device.Name = e.Name;
            }
        }

        /// <summary>
        /// Reacts to device list changes only while a device property exists. Add and Remove act
        /// only when at least one affected item passes DaliBallastType.IsDaliDevice, and Reset
        /// always rebuilds.
        /// </summary>
        private void OnDaliDevicesListChanged( object sender, ListChangedEventArgs<ISystemDevice> e )
        {
            var property = GetProperty( DaliObserverBlockDescriptor.DeviceProperty ) as IDesignTimeBlockProperty<DaliDevice>;
            if( property != null )
            {
                switch( e.Action )
                {
                    case ListAction.Add:
                        if( e.NewItems != null && e.NewItems.Any( DaliBallastType.IsDaliDevice ) )
                        {
                            PopulateDaliDevicePropertyOptions();
                        }
                        break;
                    case ListAction.Remove:
                        if( e.OldItems != null && e.OldItems.Any( DaliBallastType.IsDaliDevice ) )
                        {
                            // The block becomes invalid when the removed items include the
                            // selected device's ID. The selection itself is left for
                            // PopulateDaliDevicePropertyOptions to carry over.
                            if( property.Value != null && e.OldItems.Any( device => device.ID == property.Value.ID ) )
                            {
                                IsValid = false;
                            }
                            PopulateDaliDevicePropertyOptions();
                        }
                        break;
                    case ListAction.Reset:
                        PopulateDaliDevicePropertyOptions();
                        break;
                }
            }
        }

        /// <summary>
        /// Active only while the group property exists, which is when the target is a DALI group.
        /// Each change refreshes the group choices from the currently selected layout.
        /// </summary>
        private void OnLayoutGroupsListChanged( object sender, NotifyCollectionChangedEventArgs e )
        {
            var property = GetProperty( DaliObserverBlockDescriptor.TargetEvaluationGroupProperty );
            var itemsProperty = property as DesignTimeItemsBlockProperty<GuidDescriptionPair>;
            if( itemsProperty != null )
            {
                switch( e.Action )
                {
                    case NotifyCollectionChangedAction.Add:
                        // Calls the LayoutGroup overload of AddLayoutsListeners, so only ballast
                        // and input groups get a name listener.
                        AddLayoutsListeners( e.NewItems.Cast<LayoutGroup>());
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        // Copied to a list because the removed items are enumerated twice: once to
                        // detach listeners and once to check the selection.
                        var toBeRemoved = e.OldItems.Cast<LayoutGroup>().ToList();
                        RemoveLayoutGroupsListeners( toBeRemoved );
                        // Marks the block invalid when the selected group is among the removed
                        // ones. The null check sits inside the lambda, so an empty selection never
                        // matches.
                        if( toBeRemoved.FirstOrDefault( group => itemsProperty.Value != null && itemsProperty.Value.Id.Equals( group.ID ) ) != null )
                        {
                            IsValid = false;
                        }
                        break;
                }

                itemsProperty.SetAvailableValues( GetGroups( GetCurrentLayout() ) );
            }
        }

        /// <summary>
        /// Active only while the layout property exists. New layouts get name listeners, and
        /// removed ones lose them along with their groups' listeners. The layout choices are
        /// rebuilt afterwards in every case.
        /// </summary>
        private void OnLayoutsCollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
        {
            var property = GetProperty( DaliObserverBlockDescriptor.TargetEvaluationProperty );
            var itemsProperty = property as DesignTimeItemsBlockProperty<GuidDescriptionPair>;
            if( itemsProperty != null )
            {
                switch( e.Action )
                {
                    case NotifyCollectionChangedAction.Add:
                        AddLayoutsListeners( e.NewItems.Cast<Layout>());
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        var toBeRemoved = e.OldItems.Cast<Layout>().ToList();
                        RemoveLayoutsListeners( toBeRemoved );
                        // When the removed layouts include the selected layout, the group list
                        // built from it is emptied and the block is marked invalid.
                        if( toBeRemoved.FirstOrDefault( layout => itemsProperty.Value != null && itemsProperty.Value.Id.Equals( layout.ID ) ) != null )
                        {
                            var lastProperty = GetProperty( DaliObserverBlockDescriptor.TargetEvaluationGroupProperty );
                            var groupsProperty = lastProperty as DesignTimeItemsBlockProperty<GuidDescriptionPair>;
                            groupsProperty?.SetAvailableValues( new GuidDescriptionPair[] { } );
                            IsValid = false;
                        }
                        break;
                }

                itemsProperty.SetAvailableValues( GetLayouts() );
            }
        }

        /// <summary>
        /// Updates the display name of the renamed layout in the current choice list. When that
        /// layout is the selected one, the same pair is assigned to Value again so the selection
        /// goes through the property setter with its new name.
        /// </summary>
        private void OnLayoutNameChanged( object sender, ValueChangedEventArgs<string> e )
        {
            var property = GetProperty( DaliObserverBlockDescriptor.TargetEvaluationProperty );
            var itemsProperty = property as DesignTimeItemsBlockProperty<GuidDescriptionPair>;
            if( itemsProperty != null )
            {
                var layout = sender as Layout;
                if( layout != null )
                {
                    var pair = itemsProperty.AvailableValues.FirstOrDefault( value => layout.ID.Equals( value.Id ) );
                    if( pair != null )
                    {
                        pair.Name = e.NewValue;
                        if( itemsProperty.Value != null && itemsProperty.Value.Id.Equals( layout.ID ))
                        {
                            itemsProperty.Value = pair;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors OnLayoutNameChanged for groups: it renames the matching group pair and reassigns
        /// the selection if that group is selected. Groups missing from the current choice list are
        /// ignored.
        /// </summary>
        private void OnLayoutGroupNameChanged( object sender, ValueChangedEventArgs<string> e )
        {
            var group = sender as LayoutGroup;
            if( group != null )
            {
                var property = GetProperty( DaliObserverBlockDescriptor.TargetEvaluationGroupProperty );
                var itemsProperty = property as DesignTimeItemsBlockProperty<GuidDescriptionPair>;
                var pair = itemsProperty?.AvailableValues.FirstOrDefault( value => value.Id.Equals( group.ID ) );
                if( pair != null )
                {
                    pair.Name = e.NewValue;
                    if( itemsProperty.Value != null && itemsProperty.Value.Id.Equals( group.ID ))
                    {
                        itemsProperty.Value = pair;
                    }
                }
            }
        }

        /// <summary>
        /// Keeps at most one state property, and it matches the chosen event type. Example: with
        /// the list [Event, Target, ErrorState] and type Warning, ErrorState is removed and
        /// WarningState is inserted at index 1, giving [Event, WarningState, Target]. PowerLoss
        /// removes all three state properties and adds none.
        /// </summary>
        private void EventChanged( DaliDeviceStateEventArgs.DeviceStateType type )
        {
            var newProperties = new List<IDesignTimeBlockProperty>( Properties );
            // The insert position is directly after the event property. If that property were
            // missing, FindIndex returns -1 and the position becomes 0.
            var position = newProperties.FindIndex(property => property.Descriptor == DaliObserverBlockDescriptor.EventProperty ) + 1;
            switch( type )
            {
                case DaliDeviceStateEventArgs.DeviceStateType.PowerLoss:
                    newProperties.Remove( GetProperty( DaliObserverBlockDescriptor.ConnectionStateProperty ) );
                    newProperties.Remove( GetProperty( DaliObserverBlockDescriptor.WarningStateProperty ) );
                    newProperties.Remove( GetProperty( DaliObserverBlockDescriptor.ErrorStateProperty ) );
                    break;
                case DaliDeviceStateEventArgs.DeviceStateType.Connectivity:
                    newProperties.Remove( GetProperty( DaliObserverBlockDescriptor.WarningStateProperty ) );
                    newProperties.Remove( GetProperty( DaliObserverBlockDescriptor.ErrorStateProperty ) );
                    // Inserts the state property only if it is absent, so selecting the same type
                    // twice does not duplicate it.
                    if( newProperties.Any( property => property.Descriptor == DaliObserverBlockDescriptor.ConnectionStateProperty ) == false )
                    {
                        newProperties.Insert( position, CreateDesignTimeProperties( DaliObserverBlockDescriptor.ConnectionStateProperty )[0] );
                    }
                    break;
                case DaliDeviceStateEventArgs.DeviceStateType.Warning:
                    newProperties.Remove( GetProperty( DaliObserverBlockDescriptor.ConnectionStateProperty ) );
                    newProperties.Remove( GetProperty( DaliObserverBlockDescriptor.ErrorStateProperty ) );
                    if( newProperties.Any( property => property.Descriptor == DaliObserverBlockDescriptor.WarningStateProperty ) == false )
                    {
                        newProperties.Insert( position, CreateDesignTimeProperties( DaliObserverBlockDescriptor.WarningStateProperty )[0] );
                    }
                    break;
                case DaliDeviceStateEventArgs.DeviceStateType.Error:
                    newProperties.Remove( GetProperty( DaliObserverBlockDescriptor.ConnectionStateProperty ) );
                    newProperties.Remove( GetProperty( DaliObserverBlockDescriptor.WarningStateProperty ) );
                    if( newProperties.Any( property => property.Descriptor == DaliObserverBlockDescriptor.ErrorStateProperty ) == false )
                    {
                        newProperties.Insert( position, CreateDesignTimeProperties( DaliObserverBlockDescriptor.ErrorStateProperty )[0] );
                    }
                    break;
            }
            // The list is committed in one call, after all removals and insertions are done on the
            // copy.
            SetProperties( newProperties );
        }

        /// <summary>
        /// Swaps the target-specific properties. All devices needs no extra property, a single
        /// device needs the device property, and a DALI group needs a layout property followed by a
        /// group property. Layout name listeners are attached only for the group target.
        /// </summary>
        private void TargetChanged( DaliObserverBlockTarget type )
        {
            var newProperties = new List<IDesignTimeBlockProperty>( Properties );
            IDesignTimeBlockProperty[] p = null;
            switch( type )
            {
                case DaliObserverBlockTarget.AllDaliDevices:
                    RemoveLayoutsListeners( _layoutModel.Layouts );
                    newProperties.Remove( GetProperty( DaliObserverBlockDescriptor.DeviceProperty ));
                    newProperties.Remove( GetProperty( DaliObserverBlockDescriptor.TargetEvaluationGroupProperty ));
                    newProperties.Remove( GetProperty( DaliObserverBlockDescriptor.TargetEvaluationProperty ));
                    break;
                case DaliObserverBlockTarget.DaliDevice:
                    RemoveLayoutsListeners( _layoutModel.Layouts );
                    newProperties.Remove( GetProperty( DaliObserverBlockDescriptor.TargetEvaluationGroupProperty ));
                    newProperties.Remove( GetProperty( DaliObserverBlockDescriptor.TargetEvaluationProperty ));
                    // Builds the device property through the descriptor's factory, with the
                    // current device list as its choices.
                    p = new IDesignTimeBlockProperty[] { DaliObserverBlockDescriptor.CreateBlockProperty( this, GetDaliDevices() ) };
                    break;
                case DaliObserverBlockTarget.DaliGroup:
                    AddLayoutsListeners( _layoutModel.Layouts );
                    newProperties.Remove( GetProperty( DaliObserverBlockDescriptor.DeviceProperty ));
                    var layouts = DaliObserverBlockDescriptor.CreateBlockProperty( DaliObserverBlockDescriptor.TargetEvaluationProperty, this, GetLayouts() );
                    // The group choices start from the layout the new layout property selects by
                    // default, or are empty when it has no value.
                    var current = layouts.Value != null ? _layoutModel.GetLayout( layouts.Value.Id ) : null;
                    p = new IDesignTimeBlockProperty[] { layouts, DaliObserverBlockDescriptor.CreateBlockProperty( DaliObserverBlockDescriptor.TargetEvaluationGroupProperty, this, GetGroups( current ) ) };
                    break;
            }

            if( p != null )
            {
                // New properties go right after the target property in array order. Example: with
                // the target at index 1, the layout property lands at 2 and the group property at
                // 3.
                var target = newProperties.FindIndex(item => item.Descriptor == DaliObserverBlockDescriptor.TargetProperty ) + 1;
                for( var i = 0; i < p.Length; i++ )
                {
                    newProperties.Insert( target + i, p[i] );
                }
            }
            SetProperties( newProperties );
        }

        #endregion Local Handlers

        #region Helper Methods

        /// <summary>
        /// Refreshes the group choices when another layout is picked. The group selection is
        /// cleared when the layout cannot be resolved. When the current group is not among the new
        /// choices, it is replaced by the first one, or by null when there are none.
        /// </summary>
        private void TargetEvaluationChanged( GuidDescriptionPair layout )
        {
            var lastProperty = GetProperty( DaliObserverBlockDescriptor.TargetEvaluationGroupProperty );
            var groupsProperty = lastProperty as DesignTimeItemsBlockProperty<GuidDescriptionPair>;
            if( groupsProperty != null )
            {
                var current = layout != null ? _layoutModel.GetLayout( layout.Id ) : null;
                var items = GetGroups( current );
                groupsProperty.SetAvailableValues( items );
                if( current == null )
                {
                    groupsProperty.Value = null;
                }
                else if( groupsProperty.Value == null || items.Contains( groupsProperty.Value ) == false )
                {
                    groupsProperty.Value = items.Count > 0 ? items[0] : null;
                }
            }
        }


        /// <summary>
        /// Attaches a rename listener to each layout and then to that layout's ballast and input
        /// groups through the LayoutGroup overload.
        /// </summary>
        private void AddLayoutsListeners( IEnumerable<Layout> layouts )
        {
            foreach( var layout in layouts )
            {
                layout.NameChanged += OnLayoutNameChanged;
                AddLayoutsListeners( layout.Groups );
            }
        }

        /// <summary>
        /// Reverses AddLayoutsListeners for the given layouts, including their qualifying groups.
        /// </summary>
        private void RemoveLayoutsListeners( IEnumerable<Layout> layouts )
        {
            foreach( var layout in layouts )
            {
                layout.NameChanged -= OnLayoutNameChanged;
                RemoveLayoutGroupsListeners( layout.Groups );
            }
        }

        /// <summary>
        /// Uses the same function-class filter as subscription, so only handlers that were attached
        /// get detached.
        /// </summary>
        private void RemoveLayoutGroupsListeners( IEnumerable<LayoutGroup> groups )
        {
            foreach( var group in groups.Where(group => group.FunctionClass == DaliBallastFuncSpec.Class || group.FunctionClass == DaliInputFuncSpec.Class ))
            {
                group.NameChanged -= OnLayoutGroupNameChanged;
            }
        }

        /// <summary>
        /// Subscribes only ballast and input groups, the same groups that GetGroups offers as
        /// choices.
        /// </summary>
        private void AddLayoutsListeners( IEnumerable<LayoutGroup> groups )
        {
            foreach( var group in groups.Where(group => group.FunctionClass == DaliBallastFuncSpec.Class || group.FunctionClass == DaliInputFuncSpec.Class ) )
            {
                group.NameChanged += OnLayoutGroupNameChanged;
            }
        }

        #endregion Helper Methods

        #endregion Observation

        #region Fields

        /// <summary>
        /// Provides layouts and their groups for the layout and group choices, and raises
        /// collection and group-list events.
        /// </summary>
        private readonly LayoutModel _layoutModel;

        /// <summary>
        /// Provides the device list used to build device choices.
        /// </summary>
        private readonly ExternalDaliManager _daliManager;

        /// <summary>
        /// Raises the device list and device update events this block listens to.
        /// </summary>
        private readonly DaliManager _daliEngine;

        #endregion
    }
}
