/*
 * Design-time workflow block that observes RDM devices and shapes its properties and output ports
 * by a target mode: Any, SingleDevice or LayoutGroup. Fixed properties sit in a snapshot taken at
 * construction, and per-output properties and ports sit in lists indexed by output number;
 * RecombineProperties merges them and SetProperties publishes the result. The constructor
 * subscribes to RDM topology, device discovery, layout group list and layout collection changes,
 * and most of those handlers run their refresh through the synchronization target. OnDestroy
 * detaches the same handlers. In LayoutGroup mode the manager builds an observer group whose
 * identifiers are copied into a locked set; the parameters those devices report then fill the
 * per-output device ID options.
 */
using Torverex.Base.Data;
using Torverex.Base.Utils;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Interfaces.Rdm;
using Torverex.Devices.Rdm.Enum;
using Torverex.Devices.Rdm.Logic;
using Torverex.Devices.Rdm.Logic.Args;
using Torverex.Devices.Rdm.Model;
using Torverex.Devices.Rdm.Model.RunTimeModel;
using Torverex.OldRenderEngine.Rendering.Faders;
using SympholightCore.Workflow.Blocks.Rdm.Model;
using SympholightCore.Workflow.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Torverex.Contracts.Internal.Threading;
using Torverex.Devices.Configuration;

namespace SympholightCore.Workflow.Blocks.Rdm.Action
{
    using Math = System.Math;

    /// <summary>
    /// The main RDM Receive block.
    /// </summary>
    sealed internal class RdmObserverBlock : DesignTimeBlock
    {
        #region Fields
        /// <summary>
        /// Function classes whose layout groups get name-change subscriptions in the group
        /// overloads of BuildPropertyLists and DestroyPropertyLists. Groups of any other class are
        /// skipped both when subscribing and when unsubscribing, so the two calls stay balanced.
        /// </summary>
        private static readonly HashSet<DeviceFunctionClass> FilterByFunctionClass = new HashSet<DeviceFunctionClass>
        {
            IntensityFaderFuncSpec.Class,
            RgbFaderFuncSpec.Class
        };

        /// <summary>
        /// Builds and disposes the observer group extensions that feed _observerGroup.
        /// </summary>
        private readonly RdmObserverBlockManager _manager;

        /// <summary>
        /// Supplies the RDM model manager and the device discovery event; the block holds it for
        /// its whole lifetime.
        /// </summary>
        private readonly SympholightRdmManager _deviceManager;
        private readonly LayoutModel _layoutModel;
        private readonly ISynchronizationTarget _synchronize;
        
        /// <summary>
        /// One inner list per output index, where inner list i holds the properties created for
        /// output i. RecombineProperties appends these lists in index order after the mode-specific
        /// properties.
        /// </summary>
        private readonly List<List<IDesignTimeBlockProperty>> _targetProperties;
        /// <summary>
        /// Snapshot of the descriptor's fixed properties. RecombineProperties starts from this list
        /// on every rebuild, so later changes to the published list do not leak back into it.
        /// </summary>
        private readonly List<IDesignTimeBlockProperty> _nonTargetProperties;
        /// <summary>
        /// One inner list per output, holding the value, fade-in and fade-out ports in that order.
        /// UpdateOutputCount adds and removes these through AddPorts and RemovePorts.
        /// </summary>
        private readonly List<List<IDesignTimePort>> _outputPorts;
        /// <summary>
        /// Shared between the identifier collection handler and the synchronized refreshes, so
        /// every access locks on the set itself. Readers get a copy through AvailableDeviceIds.
        /// </summary>
        private readonly HashSet<RdmIdentifier> _availableDeviceIds;
        /// <summary>
        /// Null while no layout group is observed. It is assigned through the manager's out
        /// parameter and released through its ref parameter; nothing else writes it.
        /// </summary>
        private RdmObserverGroup _observerGroup;
        #endregion

        #region Ctor
        public RdmObserverBlock(IDesignTimeWorkflowModel owner, double x, double y, Guid id, Guid sourceBlockId, WorkflowScheduleModes modes,
            Guid instanceId, RdmObserverBlockManager manager, SympholightRdmManager deviceManager, LayoutModel layoutModel, ISynchronizationTarget synchronize)
            : base(owner, RdmObserverBlockDescriptor.Descriptor, x, y, id, sourceBlockId, modes, instanceId)
        {
            // Stored before any property work below, because UpdateObserverModes and
            // BuildPropertyLists use these fields.
            _manager = manager;

            _deviceManager = deviceManager;
            _layoutModel = layoutModel;
            _synchronize = synchronize;
            _targetProperties = new List<List<IDesignTimeBlockProperty>>();
            // Copied before any per-output property exists, so the snapshot holds only the
            // descriptor's fixed properties.
            _nonTargetProperties = new List<IDesignTimeBlockProperty>(Properties.ToList()); 
            _outputPorts = new List<List<IDesignTimePort>>();

            _availableDeviceIds = new HashSet<RdmIdentifier>();

            // Each of these four subscriptions has a matching unsubscription in OnDestroy; a new
            // subscription needs one there as well, or the block stays reachable from the models.
            ModelManager.RunTimeModel.TopologyElementChanged += OnTopologyElementChanged;
            _deviceManager.RdmDeviceDiscoveryEvent += OnDeviceDiscoveryEvent;
            _layoutModel.LayoutGroupsListChanged += OnLayoutGroupsListChanged;
            ((INotifyCollectionChanged)_layoutModel.Layouts).CollectionChanged += OnTopologyModified;

            // The stored mode builds the per-output properties. UpdateObserverModes also calls
            // UpdateOutputCount, using the output count it can find or 1 if it finds none.
            var target = GetPropertyValue<RdmObserverBlockTarget, RdmObserverBlockTarget>(RdmObserverBlockDescriptor.RdmObserverBlockTargetPropertyDescriptor);
            UpdateObserverModes(target);

            // Reconciles again with the stored count when the mode is not Any. When the lists
            // already match that count, UpdateOutputCount changes nothing.
            if (target != RdmObserverBlockTarget.Any)
                UpdateOutputCount((int)GetPropertyValue<long, long>(RdmObserverBlockDescriptor.OutputCountPropertyDescriptor));

            // Subscribes to name changes of every existing layout and of each of its groups whose
            // function class is in FilterByFunctionClass.
            BuildPropertyLists(_layoutModel.Layouts);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Resolved through the device manager on each access rather than cached in a field.
        /// </summary>
        public RdmModelManager ModelManager => _deviceManager.ModelManager;

        /// <summary>
        /// Copy of the observed device identifiers.
        /// </summary>
        public ReadOnlyCollection<RdmIdentifier> AvailableDeviceIds
        {
            get
            {
                // The copy is made under the lock, so callers can enumerate it while
                // OnIdentifiersCollectionChanged replaces the set on another thread.
                lock (_availableDeviceIds)
                    return _availableDeviceIds.ToList().AsReadOnly();
            }
        }
        #endregion

        #region Method Overrides - IBlock
        #region Properties on blocks

        /// <summary>
        /// Routes a changed property by its descriptor. The first match wins, and the exact
        /// descriptor comparisons come before the identifier substring checks.
        /// </summary>
        protected override void OnPropertyChanged(IDesignTimeBlockProperty property)
        {
            // The new count may be zero; UpdateOutputCount then removes every output.
            if (property.Descriptor == RdmObserverBlockDescriptor.OutputCountPropertyDescriptor)
            {
                this.UpdateOutputCount(((IDesignTimeBlockProperty<long>)property).Value);
            }
            else if (property.Descriptor == RdmObserverBlockDescriptor.RdmObserverBlockTargetPropertyDescriptor)
            {
                UpdateObserverModes(((IDesignTimeBlockProperty<RdmObserverBlockTarget>)property).Value);
            }
            else if (property.Descriptor == RdmObserverBlockDescriptor.SingleDevicePropertyDescriptor)
            {
                // A change of the single device narrows every device ID target option list to that
                // one device.
                UpdateDeviceIdOptions(property);
            }
            else if (property.Descriptor.Identifier.Contains(RdmObserverBlockDescriptor.Constants.DeviceIdTargetSectionIdentifier))
            {
                // Per-output properties are recognised by a section identifier inside their
                // identifier, because their identifiers end in the output number.
                UpdateSingleDeviceSourceProperties(property);
            }
            else if (property.Descriptor.Identifier.Contains(RdmObserverBlockDescriptor.Constants.FadeOutDurationSectionIdentifier) || 
                     property.Descriptor.Identifier.Contains(RdmObserverBlockDescriptor.Constants.FadeInDurationSectionIdentifier))
            {
                // Both fade directions share one handler, which finds the sibling property from
                // the output number.
                OnFadeDurationChanged(property);
            }
            else if (property.Descriptor.Identifier.Contains(RdmObserverBlockDescriptor.Constants.FunctionNameSectionIdentifier))
            {
                // The output number is parsed from the identifier suffix, and the property's
                // current value becomes the label used for that output's ports and properties.
                var portNumber = RdmObserverBlockDescriptor.GetRdmObserverPortNumber(property.Descriptor.Identifier);
                UpdateFunctionName(portNumber, property.Value.ToString());
            }
            else if (property.Descriptor == RdmObserverBlockDescriptor.LayoutTargetPropertyDescriptor)
            {
                // The cast yields null for other property types, and the handler checks for null
                // before using it.
                HandleObserverLayoutChange(property as DropDownDesignTimeProperty<GuidDescriptionPair>);
            }
            else if (property.Descriptor == RdmObserverBlockDescriptor.GroupTargetPropertyDescriptor)
            {
                HandeObserverGroupChange(property as DropDownDesignTimeProperty<GuidDescriptionPair>);
            }
        }

        /// <summary>
        /// The base veto is checked first. A negative output count throws instead of returning
        /// false, so the caller sees the failure rather than a silent rejection.
        /// </summary>
        protected override bool OnPropertyIsChanging(IDesignTimeBlockProperty property, ref object newValue)
        {
            if (base.OnPropertyIsChanging(property, ref newValue) == false)
                return false;

            if (property.Descriptor == RdmObserverBlockDescriptor.OutputCountPropertyDescriptor && (long)newValue < 0)
            {
                throw new ArgumentException("Output Count needs be greater than or equal to 0");
            }

            return true;
        }

        /// <summary>
        /// Base teardown runs first. Then the event handlers are detached, the name subscriptions
        /// of all layouts and groups are removed, and the observed group is disposed, which also
        /// clears _availableDeviceIds.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();

            ModelManager.RunTimeModel.TopologyElementChanged -= OnTopologyElementChanged;
            _deviceManager.RdmDeviceDiscoveryEvent -= OnDeviceDiscoveryEvent;
            _layoutModel.LayoutGroupsListChanged -= OnLayoutGroupsListChanged;
            ((INotifyCollectionChanged)_layoutModel.Layouts).CollectionChanged -= OnTopologyModified;
            DestroyPropertyLists(_layoutModel.Layouts);
            UpdateObserverGroupExtensions();
        }
        #endregion
        #endregion 

        #region Methods
        /// <summary>
        /// Handles when the observer group is changed
        /// </summary>
        private void HandeObserverGroupChange(DropDownDesignTimeProperty<GuidDescriptionPair> property)
        {
            // Reads the layout selection, since a group is looked up inside the layout that owns
            // it; the group property's new value comes in as the parameter.
            var groupTargetProperty = GetProperty<GuidDescriptionPair, GuidDescriptionPair>(RdmObserverBlockDescriptor.LayoutTargetPropertyDescriptor) as DropDownDesignTimeProperty<GuidDescriptionPair>;

            if (groupTargetProperty != null && property != null)
            {
                var layout = _layoutModel.GetLayout(groupTargetProperty.Value.Id);
                // Yields null when the layout is missing or the selected group ID is not among its
                // groups.
                var foundGroup = layout?.Groups.FirstOrDefault(e => e.ID.Equals(property.Value.Id));
            
                // Any mismatch tears the current group down, including observed versus null.
                // Example: switching from group A to group B disposes A, and with _observerGroup
                // now empty B is built next. Selecting A again while A is observed changes
                // nothing.
                if (_observerGroup?.CurrentGroup != foundGroup)
                    UpdateObserverGroupExtensions();

                // Builds only when nothing is observed and a matching group exists, so clearing
                // the selection leaves the block without an observer group.
                if (_observerGroup == null && foundGroup != null)
                    UpdateObserverGroupExtensions(foundGroup);
            }
        }

        /// <summary>
        /// Handles when the observer layout is changed
        /// </summary>
        private void HandleObserverLayoutChange(DropDownDesignTimeProperty<GuidDescriptionPair> property)
        {
            // Holds the group selection that is to be resolved inside the newly chosen layout.
            var groupTargetProperty = GetProperty<GuidDescriptionPair, GuidDescriptionPair>(RdmObserverBlockDescriptor.GroupTargetPropertyDescriptor) as DropDownDesignTimeProperty<GuidDescriptionPair>;

            // Refreshes the group options and the default group choice before the lookup below
            // reads the group property's value.
            if (property != null)
                UpdateGroupTargetOptions(property.Value.Id);

            if (groupTargetProperty != null && property != null)
            {
                // Resolved from the new layout ID; a missing layout leaves foundGroup null, and
                // that only tears down the current group.
                var layout = _layoutModel.GetLayout(property.Value.Id);
                var foundGroup = layout?.Groups.FirstOrDefault(e => e.ID.Equals(groupTargetProperty.Value.Id));

                // Same teardown and rebuild rule as the group handler: dispose on mismatch, build
                // only when nothing is left observed.
                if (_observerGroup?.CurrentGroup != foundGroup)
                    UpdateObserverGroupExtensions();

                if (_observerGroup == null && foundGroup != null)
                    UpdateObserverGroupExtensions(foundGroup);
            }
        }

        /// <summary>
        /// Fills the group options from the selected layout and selects its first observable group
        /// </summary>
        private void UpdateGroupTargetOptions(Guid layoutId)
        {
            // Nothing happens when the group property is not in the current property list, for
            // example outside LayoutGroup mode.
            var groupProperty = GetProperty<GuidDescriptionPair, GuidDescriptionPair>(RdmObserverBlockDescriptor.GroupTargetPropertyDescriptor) as DropDownDesignTimeProperty<GuidDescriptionPair>;

            if (groupProperty != null)
            {
                // Default result: an empty layout ID keeps the old options but clears the
                // selection.
                var selectedValue = RdmObserverBlockDescriptor.NoSelectionValue;

                if (layoutId != Guid.Empty)
                {
                    var layout = _layoutModel.GetLayout(layoutId);
                    // The options list every group the descriptor takes from the layout, but the
                    // default below only picks one whose function class is observed.
                    groupProperty.SetOptions(RdmObserverBlockDescriptor.GetLayoutGroup(layout));

                    // The first group in layout order whose function class is in
                    // ObservedFunctionClasses becomes the selection; with none, NoSelectionValue
                    // stays.
                    var firstGroup = layout?.Groups.FirstOrDefault(e => RdmObserverBlockDescriptor.ObservedFunctionClasses.Contains(e.FunctionClass));

                    if (firstGroup != null)
                        selectedValue = new GuidDescriptionPair(firstGroup.ID, firstGroup.Name);
                }

                // Written even when unchanged, so the group selection is always reset whenever the
                // layout changes.
                groupProperty.Value = selectedValue;
            }
        }

        /// <summary>
        /// Updates the observer group and creates the new observer group extensions and device id observer block extensions
        /// </summary>
        private void UpdateObserverGroupExtensions(LayoutGroup group)
        {
            // The manager assigns the field through the out parameter, and it may leave it null,
            // which the check below covers.
            _manager.BuildObserverGroupExtensions(group, out _observerGroup);

            if (_observerGroup != null)
            {
                ((INotifyCollectionChanged)_observerGroup.Identifiers).CollectionChanged += OnIdentifiersCollectionChanged;
                _observerGroup.Initialize();
            }
        }

        /// <summary>
        /// Removes the current observer group and its extensions
        /// </summary>
        private void UpdateObserverGroupExtensions()
        {
            // No-op when nothing is observed, so OnDestroy and the change handlers can call it
            // unconditionally.
            if(_observerGroup != null)
            {
                ((INotifyCollectionChanged)_observerGroup.Identifiers).CollectionChanged -= OnIdentifiersCollectionChanged;
                // Passed by reference so the manager can reset the field itself.
                _manager.DisposeObserverGroupExtensions(ref _observerGroup);

                // The cached IDs belong to the old group, so they are dropped under the same lock
                // the readers use.
                lock (_availableDeviceIds)
                    _availableDeviceIds.Clear();
            }
        }


        /// <summary>
        /// Updates the device ID options so all the device name properties contain the device ids
        /// </summary>
        private void UpdateDeviceIdOptions(IDesignTimeBlockProperty property)
        {
            // Walks the published property list rather than _targetProperties, so only properties
            // currently shown are updated.
            for (int i = 0; i < Properties.Count; i++)
            {
                if (Properties[i].CanEditText && Properties[i].Descriptor.Identifier.Contains(RdmObserverBlockDescriptor.Constants.DeviceIdTargetSectionIdentifier))
                {
                    var targetProperty = Properties[i] as EditableDesignTimeProperty;

                    // A value that does not parse as a device ID leaves every option list
                    // unchanged instead of emptying it.
                    if (targetProperty != null && property is EditableDesignTimeProperty singleDeviceProp &&
                        RdmDeviceIdWrapper.TryParse(singleDeviceProp.Value, out RdmDeviceIdWrapper wrapper))
                    {
                        // Options are limited to the one device parsed from the single device
                        // property.
                        targetProperty.SetOptions(RdmObserverBlockDescriptor.GetDeviceNames(ModelManager, new List<RdmIdentifier> { wrapper.RdmIdentifier }));
                    }
                }
            }
        }

        /// <summary>
        /// Determines what is displayed in the single device source options based on single device target
        /// </summary>
        private void UpdateSingleDeviceSourceProperties(IDesignTimeBlockProperty property)
        {
            // Output number parsed from the changed property's identifier suffix.
            var targetNumber = RdmObserverBlockDescriptor.GetRdmObserverPortNumber(property.Descriptor.Identifier);

            // Only outputs that already have ports are handled; any number past the last port list
            // returns without changes.
            if (targetNumber <= _outputPorts.Count - 1)
            {
                var targetTypeProperty = GetProperty<RdmObserverBlockTarget, RdmObserverBlockTarget>(RdmObserverBlockDescriptor.RdmObserverBlockTargetPropertyDescriptor);
                // The device ID target and source properties of the same output are found by
                // section identifier plus output number.
                var singleDeviceNameProperty = FindPropertyByIdentifier($"{RdmObserverBlockDescriptor.Constants.DeviceIdTargetSectionIdentifier}{targetNumber}") as EditableDesignTimeProperty;
                var currentProperty = FindPropertyByIdentifier($"{RdmObserverBlockDescriptor.Constants.SourceSectionIdentifier}{targetNumber}") as EditableDesignTimeProperty;

                // Without a mode property there is nothing to decide on, so the method stops.
                if (targetTypeProperty == null)
                    return;

                switch (targetTypeProperty.Value)
                {
                    // SingleDevice mode needs both the single device and this output's device ID
                    // target before it can list source addresses.
                    case var type when type == RdmObserverBlockTarget.SingleDevice:
                        {
                            var singleDeviceProperty = GetProperty<string, string>(RdmObserverBlockDescriptor.SingleDevicePropertyDescriptor) as EditableDesignTimeProperty;

                            if (singleDeviceProperty == null || singleDeviceNameProperty == null)
                                return;

                            // Source options come from the chosen device ID target value together
                            // with the selected single device.
                            currentProperty?.SetOptions(RdmObserverBlockDescriptor.GetDeviceSourceAddressStrings(ModelManager, singleDeviceNameProperty.Value, singleDeviceProperty.Value));

                            for (int i = 0; i < _outputPorts[targetNumber].Count; i++)
                            {
                                // When the changed value parses as an observer type, that type's
                                // display name becomes the function name of the same output.
                                if (ObserverTypeWrapper.TryParse(property.Value.ToString(), out ObserverTypeWrapper typeWrapper))
                                {
                                    var outputPortLabelProperty =
                                        FindPropertyByIdentifier(
                                            $"{RdmObserverBlockDescriptor.Constants.FunctionNameSectionIdentifier}{targetNumber}") as
                                            EditableDesignTimeProperty;

                                    if (outputPortLabelProperty != null)
                                        outputPortLabelProperty.Value = typeWrapper.DisplayName;
                                }
                            }
                        }
                        break;
                    // LayoutGroup mode needs only the output's device ID target, since the devices
                    // come from the observed group.
                    case var type when type == RdmObserverBlockTarget.LayoutGroup:
                        if (singleDeviceNameProperty != null)
                        {
                            // Source options are drawn from every device currently in the observed
                            // group, read as a locked copy.
                            currentProperty?.SetOptions(RdmObserverBlockDescriptor.GetDeviceSourceAddressStrings(ModelManager, AvailableDeviceIds, singleDeviceNameProperty.Value));

                            for (int i = 0; i < _outputPorts[targetNumber].Count; i++)
                            {
                                if (ObserverTypeWrapper.TryParse(property.Value.ToString(), out ObserverTypeWrapper typeWrapper))
                                {
                                    var outputPortLabelProperty =
                                        FindPropertyByIdentifier(
                                            $"{RdmObserverBlockDescriptor.Constants.FunctionNameSectionIdentifier}{targetNumber}") as
                                            EditableDesignTimeProperty;

                                    if (outputPortLabelProperty != null)
                                        outputPortLabelProperty.Value = typeWrapper.DisplayName;
                                }
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Shows the transition port of a fade duration and keeps the fade in duration below the fade out duration
        /// </summary>
        private void OnFadeDurationChanged(IDesignTimeBlockProperty property)
        {
            // Both fade properties of one output are found from the output number in the changed
            // property's identifier.
            var targetNumber = RdmObserverBlockDescriptor.GetRdmObserverPortNumber(property.Descriptor.Identifier);
            var fadeInProperty = FindPropertyByIdentifier($"{RdmObserverBlockDescriptor.Constants.FadeInDurationSectionIdentifier}{targetNumber}") as IDesignTimeBlockProperty<double?>;
            var fadeOutProperty = FindPropertyByIdentifier($"{RdmObserverBlockDescriptor.Constants.FadeOutDurationSectionIdentifier}{targetNumber}") as IDesignTimeBlockProperty<double?>;

            if (fadeInProperty != null && fadeOutProperty != null)
            {
                // Reference comparison tells which direction changed, so only that direction's
                // port is shown or hidden.
                var isFadeIn = ReferenceEquals(property, fadeInProperty);
                // A duration with a value shows its transition port, and a cleared duration hides
                // it.
                UpdateTransitionPropertyActiveState(((IDesignTimeBlockProperty<double?>)property).Value.HasValue, isFadeIn, targetNumber);

                // When both durations are set and fade in exceeds fade out, the two values are
                // swapped. Example: fade in 5 and fade out 2 become fade in 2 and fade out 5;
                // equal values stay as they are.
                if (fadeInProperty.Value.HasValue && fadeOutProperty.Value.HasValue &&
                    fadeInProperty.Value.Value > fadeOutProperty.Value.Value)
                {
                    var lowerValue = Math.Min(fadeInProperty.Value.Value, fadeOutProperty.Value.Value);
                    var upperValue = Math.Max(fadeInProperty.Value.Value, fadeOutProperty.Value.Value);

                    fadeInProperty.SetValue(lowerValue);
                    fadeOutProperty.SetValue(upperValue);
                }
            }
        }

        /// <summary>
        /// Shows or hides the transition port of the given target
        /// </summary>
        private void UpdateTransitionPropertyActiveState(bool value, bool fadeInProp, int targetNumber)
        {
            // The value -1 is rejected here, before it can build a port identifier.
            if (targetNumber == -1)
                throw new ArgumentOutOfRangeException(nameof(targetNumber));

            // The port identifier is the fade-in or fade-out port section followed by the output
            // number, matching the ports made by UpdateOutputCount.
            var propertyIdentifier =
                $"{(fadeInProp ? RdmObserverBlockDescriptor.Constants.FadeInPortSectionIdentifier : RdmObserverBlockDescriptor.Constants.FadeOutPortSectionIdentifier)}{targetNumber}";

            var portProperty = FindPortByIdentifier(propertyIdentifier);

            // A missing port is skipped, so changing a duration before its ports exist does
            // nothing here.
            if (portProperty != null)
            {
                ((PortHiddenAttribute)portProperty.GetAttribute(PortHiddenAttribute.AttributeID)).Hidden = !value;
            }
        }


        /// <summary>
        /// Updates all the port labels function class with the new output port name if the source is RDM
        /// </summary>
        private void UpdateFunctionName(int portNumber, string displayName)
        {
            // Each label is the display name, the identifier text before the first '|', and the
            // output number counted from 1. Example: output 0 named Dimmer with an identifier
            // starting "Value|" gets "Dimmer Value 1".
            if (_outputPorts.Count > portNumber)
            {
                for (int i = 0; i < _outputPorts[portNumber].Count; i++)
                {
                    var portTypeFunctionName = _outputPorts[portNumber][i].Identifier.Split('|')[0];
                    _outputPorts[portNumber][i].DisplayName = $"{displayName} {portTypeFunctionName} {portNumber + 1}";
                }
            }

            // The per-output properties get the same labelling as the ports, and the bounds check
            // keeps an output number past the lists from doing anything.
            if (_targetProperties.Count > portNumber)
            {
                for (int i = 0; i < _targetProperties[portNumber].Count; i++)
                {
                    var portTypeFunctionName = _targetProperties[portNumber][i].Identifier.Split('|')[0];
                    _targetProperties[portNumber][i].DisplayName = $"{displayName} {portTypeFunctionName} {portNumber + 1}";
                }
            }
        }

        /// <summary>
        /// Adds or removes the output ports and target properties so they match the output count
        /// </summary>
        private void UpdateOutputCount(long count)
        {
            // Negative counts are clamped to zero, so no output remains.
            if (count < 0)
                count = 0;

            // Ports and properties are resized separately, and removal runs from the end. Example:
            // going from 3 outputs to 1 removes index 2 and then index 1.
            if (_outputPorts.Count > count)
            {
                for (var i = _outputPorts.Count - 1; i >= count; i--)
                {
                    RemovePorts(_outputPorts[i]);
                    _outputPorts.RemoveAt(i);
                }
            }
            else if (_outputPorts.Count < count)
            {
                for (var i = _outputPorts.Count; i < count; i++)
                {
                    // Each new output gets its value, fade-in and fade-out ports, all built for
                    // index i, and they are added to the block right away.
                    _outputPorts.Add(new List<IDesignTimePort>
                    {
                        RdmObserverBlockDescriptor.CreateValuePort(i, this, null),
                        RdmObserverBlockDescriptor.CreateFadeInPort(i, this, null),
                        RdmObserverBlockDescriptor.CreateFadeOutPort(i, this, null)
                    });
                    AddPorts(_outputPorts[i]);
                }
            }

            // After shrinking, the merged list is republished and the method returns, so the
            // growth branch below cannot run in the same call.
            if (_targetProperties.Count > count)
            {
                for (var i = _targetProperties.Count - 1; i >= count; i--)
                {
                    _targetProperties.RemoveAt(i);
                }

                SetProperties(RecombineProperties());
                return;
            }

            if (_targetProperties.Count < count)
            {
                // Only SingleDevice and LayoutGroup add properties; in Any mode the loop adds
                // nothing, but the list is still republished.
                var target = GetPropertyValue<RdmObserverBlockTarget, RdmObserverBlockTarget>(RdmObserverBlockDescriptor.RdmObserverBlockTargetPropertyDescriptor);

                for (var i = _targetProperties.Count; i < count; i++)
                {
                    if (target == RdmObserverBlockTarget.SingleDevice)
                    {
                        var singleDeviceProperty = GetProperty<string, string>(RdmObserverBlockDescriptor.SingleDevicePropertyDescriptor) as EditableDesignTimeProperty;
                        // Stays null when the single device value does not parse, so the device ID
                        // target is created without a device list.
                        List<RdmIdentifier> deviceIds = null;

                        if (singleDeviceProperty != null && RdmDeviceIdWrapper.TryParse(singleDeviceProperty.Value, out var wrapper))
                            deviceIds = new List<RdmIdentifier> { wrapper.RdmIdentifier };

                        // SingleDevice outputs have five properties: function name, device ID
                        // target, source and the two fade durations.
                        _targetProperties.Add(new List<IDesignTimeBlockProperty>
                        {
                            RdmObserverBlockDescriptor.CreateFunctionNameProperty(i, this, ModelManager),
                            RdmObserverBlockDescriptor.CreateDeviceIdTargetProperty(i, this, ModelManager, deviceIds, null),
                            RdmObserverBlockDescriptor.CreateSourceProperty(i, this, ModelManager, null),
                            RdmObserverBlockDescriptor.CreateFadeInDurationProperty(i, this, null),
                            RdmObserverBlockDescriptor.CreateFadeOutDurationProperty(i, this, null)
                        });
                    }
                    else if (target == RdmObserverBlockTarget.LayoutGroup)
                    {
                        // LayoutGroup outputs also get a synchronize property, and their device ID
                        // options start from the devices currently observed.
                        _targetProperties.Add(new List<IDesignTimeBlockProperty>
                        {
                            RdmObserverBlockDescriptor.CreateFunctionNameProperty(i, this, ModelManager),
                            RdmObserverBlockDescriptor.CreateDeviceIdTargetProperty(i, this, ModelManager, AvailableDeviceIds.ToList(), null),
                            RdmObserverBlockDescriptor.CreateSourceProperty(i, this, ModelManager, null),
                            RdmObserverBlockDescriptor.CreateSynchronizeProperty(i, this, null),
                            RdmObserverBlockDescriptor.CreateFadeInDurationProperty(i, this, null),
                            RdmObserverBlockDescriptor.CreateFadeOutDurationProperty(i, this, null)
                        });
                    }
                }

                SetProperties(RecombineProperties());
            }
        }

        /// <summary>
        /// Combines the fixed properties, the target selection properties and the per output properties
        /// </summary>
        private List<IDesignTimeBlockProperty> RecombineProperties()
        {
            // Each rebuild starts from the fixed snapshot and adds the mode-specific properties
            // and then the per-output properties.
            var properties = new List<IDesignTimeBlockProperty>();
            properties.AddRange(_nonTargetProperties);

            var targetProperty = GetProperty<RdmObserverBlockTarget, RdmObserverBlockTarget>(RdmObserverBlockDescriptor.RdmObserverBlockTargetPropertyDescriptor);

            if (targetProperty != null)
            {
                switch (targetProperty.Value)
                {
                    case RdmObserverBlockTarget.Any:
                        // Any mode hides the output count from the published list, while
                        // _nonTargetProperties still holds it.
                        properties.Remove(GetProperty<long, long>(RdmObserverBlockDescriptor.OutputCountPropertyDescriptor));
                        break;
                    case RdmObserverBlockTarget.SingleDevice:
                        // When the published list has no single device property, a fresh instance
                        // is created from its descriptor.
                        var singleDeviceProperty = GetProperty<string, string>(RdmObserverBlockDescriptor.SingleDevicePropertyDescriptor) as EditableDesignTimeProperty
                            ?? RdmObserverBlockDescriptor.SingleDevicePropertyDescriptor.CreateDesignTimeInstance(this) as EditableDesignTimeProperty;

                        if (singleDeviceProperty != null)
                        {
                            singleDeviceProperty.CanEditText = true;
                            singleDeviceProperty.CanUnsetValue = false;
                            // The device name options are reloaded on every rebuild, so they
                            // follow devices found since the last rebuild.
                            singleDeviceProperty.SetOptions(RdmHelperFunctions.GetDeviceNames(ModelManager));
                            properties.Add(singleDeviceProperty);
                        }
                        break;
                    case RdmObserverBlockTarget.LayoutGroup:
                        // As with the single device, the layout and group properties are reused
                        // when already published and created from their descriptors otherwise.
                        var layoutProperty = GetProperty<GuidDescriptionPair, GuidDescriptionPair>(RdmObserverBlockDescriptor.LayoutTargetPropertyDescriptor) as DropDownDesignTimeProperty<GuidDescriptionPair>
                            ?? RdmObserverBlockDescriptor.LayoutTargetPropertyDescriptor.CreateDesignTimeInstance(this) as DropDownDesignTimeProperty<GuidDescriptionPair>;

                        if (layoutProperty != null)
                        {
                            layoutProperty.CanUnsetValue = false;
                            layoutProperty.SetOptions(RdmObserverBlockDescriptor.GetLayouts(_layoutModel));
                            properties.Add(layoutProperty);
                        }

                        var groupProperty = GetProperty<GuidDescriptionPair, GuidDescriptionPair>(RdmObserverBlockDescriptor.GroupTargetPropertyDescriptor) as DropDownDesignTimeProperty<GuidDescriptionPair>
                            ?? RdmObserverBlockDescriptor.GroupTargetPropertyDescriptor.CreateDesignTimeInstance(this) as DropDownDesignTimeProperty<GuidDescriptionPair>;

                        if (groupProperty != null)
                        {
                            groupProperty.CanUnsetValue = false;
                            // Group options come from the layout currently selected, or from null
                            // when no layout property exists.
                            groupProperty.SetOptions(RdmObserverBlockDescriptor.GetLayoutGroup(GetGroupsOwningLayout(layoutProperty)));
                            properties.Add(groupProperty);
                        }
                        break;
                }

                // Per-output properties follow the mode properties, in output order, except in Any
                // mode.
                if (targetProperty.Value != RdmObserverBlockTarget.Any)
                {
                    for (var i = 0; i < _targetProperties.Count; i++)
                    {
                        properties.AddRange(_targetProperties[i]);
                    }
                }
            }

            return properties;
        }
        
        /// <summary>
        /// Subscribes to the name changes of the layouts and their groups
        /// </summary>
        private void BuildPropertyLists(IEnumerable<Layout> layouts)
        {
            // Each item is a layout; its own name change is watched, and then its groups go
            // through the group overload.
            foreach (var group in layouts)
            {
                group.NameChanged += OnObserverLayoutNameChanged;
                BuildPropertyLists(group.Groups);
            }
        }

        /// <summary>
        /// Unsubscribes from the name changes of the layouts and their groups
        /// </summary>
        private void DestroyPropertyLists(IEnumerable<Layout> layouts)
        {
            // Mirror of the layout subscription, so a layout removed from the model stops raising
            // name changes into this block.
            foreach (var group in layouts)
            {
                group.NameChanged -= OnObserverLayoutNameChanged;
                DestroyPropertyLists(group.Groups);
            }
        }


        /// <summary>
        /// Subscribes to the name changes of the observable groups
        /// </summary>
        private void BuildPropertyLists(IEnumerable<LayoutGroup> groups)
        {
            foreach (var group in groups)
            {
                // Only groups whose function class is in FilterByFunctionClass are subscribed.
                if (FilterByFunctionClass.Contains(group.FunctionClass))
                {
                    group.NameChanged += OnObserverGroupNameChanged;
                }
            }
        }


        /// <summary>
        /// Removes all the property lists of event listeners for the group layouts
        /// </summary>
        private void DestroyPropertyLists(IEnumerable<LayoutGroup> groups)
        {
            foreach (var group in groups)
            {
                // Uses the same filter as subscription, so every handler added there is removed
                // here.
                if (FilterByFunctionClass.Contains(group.FunctionClass))
                {
                    group.NameChanged -= OnObserverGroupNameChanged;
                }
            }
        }

        /// <summary>
        /// Helper method to get the selected layout based on the layout ID stored in the chosen GUID property
        /// </summary>
        private Layout GetGroupsOwningLayout(DropDownDesignTimeProperty<GuidDescriptionPair> property)
        {
            // Null when the property is null; otherwise whatever GetLayout returns for the
            // selected ID.
            Layout foundLayout = null;

            if (property != null)
            {
                var selectedPropertyLayouts = _layoutModel.GetLayout(property.Value.Id);

                foundLayout = selectedPropertyLayouts;
            }

            return foundLayout;
        }
        #endregion

        #region Methods - Event Handlers
        /// <summary>
        /// Rebuilds the target properties when the observer target type changes
        /// </summary>
        private void UpdateObserverModes(RdmObserverBlockTarget sender)
        {     
            // The output count is read from the published list first, because in Any mode it is
            // removed from that list.
            var outputCountProperty = GetProperty<long, long>(RdmObserverBlockDescriptor.OutputCountPropertyDescriptor) as RangedIntegerDesignTimeProperty;
            var outputValue = 1;

            if (outputCountProperty != null)
                outputValue = (int)outputCountProperty.Value;
            else
            {
                // Falls back to the fixed snapshot, which keeps the output count in every mode; if
                // neither is found, 1 output is used.
                var outputCountProp = _nonTargetProperties.Find(e => e.Descriptor == RdmObserverBlockDescriptor.OutputCountPropertyDescriptor) as RangedIntegerDesignTimeProperty;

                if (outputCountProp != null)
                    outputValue = (int)outputCountProp.Value;
            }

            // The per-output properties of the old mode are dropped and rebuilt for the new one.
            _targetProperties.Clear();
            
            switch (sender)
            {
                case RdmObserverBlockTarget type when type == RdmObserverBlockTarget.LayoutGroup:
                    {
                        for (int i = 0; i < outputValue; i++)
                        {
                            _targetProperties.Add(new List<IDesignTimeBlockProperty>
                                {
                                    RdmObserverBlockDescriptor.CreateFunctionNameProperty(i, this, ModelManager),
                                    RdmObserverBlockDescriptor.CreateDeviceIdTargetProperty(i, this, ModelManager, null, null),
                                    RdmObserverBlockDescriptor.CreateSourceProperty(i, this, ModelManager, null),
                                    RdmObserverBlockDescriptor.CreateSynchronizeProperty(i, this, null),
                                    RdmObserverBlockDescriptor.CreateFadeInDurationProperty(i, this, null),
                                    RdmObserverBlockDescriptor.CreateFadeOutDurationProperty(i, this, null)
                                });

                            // Ports of outputs that already exist get their default labels back,
                            // because their function names were reset with the new properties.
                            if (i < _outputPorts.Count)
                            {
                                for (int j = 0; j < _outputPorts[i].Count; j++)
                                {
                                    _outputPorts[i][j].DisplayName = RdmObserverBlockDescriptor.GetFunctionName(RdmObserverBlockDescriptor.GetRdmObserverPortNumber(_outputPorts[i][j].Identifier), null);
                                }
                            }
                        }

                        // The new list is published before the layout lookup, so the layout
                        // property this code reads is the one just published.
                        SetProperties(RecombineProperties());
                        var layoutProperty = GetProperty<GuidDescriptionPair, GuidDescriptionPair>(RdmObserverBlockDescriptor.LayoutTargetPropertyDescriptor) as DropDownDesignTimeProperty<GuidDescriptionPair>;

                        if (layoutProperty != null)
                            layoutProperty.Value = layoutProperty.AvailableValues[0];
                    }
                    break;
                // Any mode publishes without per-output properties and sets outputValue to 0, so
                // UpdateOutputCount below removes every port.
                case RdmObserverBlockTarget type when type == RdmObserverBlockTarget.Any:
                    SetProperties(RecombineProperties());
                    outputValue = 0;
                    break;
                case RdmObserverBlockTarget type when type == RdmObserverBlockTarget.SingleDevice:
                    {
                        for (int i = 0; i < outputValue; i++)
                        {
                            // Same properties as LayoutGroup but without the synchronize property,
                            // matching the SingleDevice branch of UpdateOutputCount.
                            _targetProperties.Add(new List<IDesignTimeBlockProperty>
                                {
                                    RdmObserverBlockDescriptor.CreateFunctionNameProperty(i, this, ModelManager),
                                    RdmObserverBlockDescriptor.CreateDeviceIdTargetProperty(i, this, ModelManager, null, null),
                                    RdmObserverBlockDescriptor.CreateSourceProperty(i, this, ModelManager, null),
                                    RdmObserverBlockDescriptor.CreateFadeInDurationProperty(i, this, null),
                                    RdmObserverBlockDescriptor.CreateFadeOutDurationProperty(i, this, null)
                                });
                            
                            if (i < _outputPorts.Count)
                            {
                                for (int j = 0; j < _outputPorts[i].Count; j++)
                                {
                                    _outputPorts[i][j].DisplayName = RdmObserverBlockDescriptor.GetFunctionName(RdmObserverBlockDescriptor.GetRdmObserverPortNumber(_outputPorts[i][j].Identifier), null);
                                }
                            }
                        }

                        SetProperties(RecombineProperties());
                    }
                    break;
                default:
                    break;
            }

            // The properties already match the count, so for SingleDevice and LayoutGroup this
            // mostly adds or removes ports.
            UpdateOutputCount(outputValue);
        }

        /// <summary>
        /// Handles determining what has been modified and updates the block accordingly
        /// </summary>
        private void OnTopologyModified(object sender, NotifyCollectionChangedEventArgs args)
        {
            // Only Add and Remove change subscriptions and start a refresh; Replace, Move and
            // Reset are ignored.
            var flag = false;

            switch (args.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    flag = true;
                    // New layouts and their observable groups get name-change handlers.
                    BuildPropertyLists(args.NewItems.Cast<Layout>());
                    break;
                case NotifyCollectionChangedAction.Remove:
                    flag = true;
                    // Materialised once, because it is enumerated for unsubscription and again for
                    // the selection check.
                    var removedItems = args.OldItems.Cast<Layout>().ToList();
                    DestroyPropertyLists(removedItems);
                    var layoutTargetProperty = GetProperty<GuidDescriptionPair, GuidDescriptionPair>(RdmObserverBlockDescriptor.LayoutTargetPropertyDescriptor) as DropDownDesignTimeProperty<GuidDescriptionPair>;

                    // When the removed layouts include the selected one, the selection is cleared.
                    if (layoutTargetProperty != null && removedItems.FirstOrDefault(e => e.ID.Equals(layoutTargetProperty.Value.Id)) != null)
                    {
                        layoutTargetProperty.Value = RdmObserverBlockDescriptor.NoSelectionValue;
                    }
                    break;
            }

            if (flag)
                _synchronize.ExecuteSynchronized(OnTargetModified);
        }
        
        /// <summary>
        /// Handles the name changed event of a layout
        /// </summary>
        private void OnObserverLayoutNameChanged(object sender, ValueChangedEventArgs<string> args)
        {
            // Renames the matching option in place, so the dropdown shows the new name without
            // rebuilding its options or changing the selection.
            if(sender is Layout layout)
            {
                var property = GetProperty<GuidDescriptionPair, GuidDescriptionPair>(RdmObserverBlockDescriptor.LayoutTargetPropertyDescriptor) as DropDownDesignTimeProperty<GuidDescriptionPair>;

                if (property != null)
                {
                    var option = property.AvailableValues.FirstOrDefault(e => layout.ID.Equals(e.Id));

                    if (option != null)
                        option.Name = args.NewValue;
                }
            }
        }


        /// <summary>
        /// Handles the name changed event when the group's function class is in the list
        /// </summary>
        private void OnObserverGroupNameChanged(object sender, ValueChangedEventArgs<string> args)
        {
            // Rechecks the function class against ObservedFunctionClasses, separate from the
            // FilterByFunctionClass check made when subscribing.
            if (sender is LayoutGroup group && RdmObserverBlockDescriptor.ObservedFunctionClasses.Contains(group.FunctionClass))
            {
                var property = GetProperty<GuidDescriptionPair, GuidDescriptionPair>(RdmObserverBlockDescriptor.GroupTargetPropertyDescriptor) as DropDownDesignTimeProperty<GuidDescriptionPair>;
                // Null when the group property is not published or the group is not among its
                // options.
                var option = property?.AvailableValues.FirstOrDefault(e => e.Id.Equals(group.ID));

                if (option != null)
                    option.Name = args.NewValue;
            }
        }

        /// <summary>
        /// Handles groups being added to or removed from the layouts
        /// </summary>
        private void OnLayoutGroupsListChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            // Same rule as the layout handler: only Add and Remove lead to a refresh.
            var flag = false;

            switch (args.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    flag = true;
                    BuildPropertyLists(args.NewItems.Cast<LayoutGroup>());
                    break;
                case NotifyCollectionChangedAction.Remove:
                    flag = true;
                    var removedItems = args.OldItems.Cast<LayoutGroup>().ToList();
                    DestroyPropertyLists(removedItems);
                    var portProperty = GetProperty<GuidDescriptionPair, GuidDescriptionPair>(RdmObserverBlockDescriptor.GroupTargetPropertyDescriptor) as DropDownDesignTimeProperty<GuidDescriptionPair>;

                    // The group selection is cleared only when a removed group is both observable
                    // and the selected one.
                    if (portProperty != null && removedItems.FirstOrDefault(e => RdmObserverBlockDescriptor.ObservedFunctionClasses.Contains(e.FunctionClass) && portProperty.Value.Id.Equals(e.ID)) != null)
                    {
                        portProperty.Value = RdmObserverBlockDescriptor.NoSelectionValue;
                    }
                    break;
            }

            if (flag)
                _synchronize.ExecuteSynchronized(OnGroupTargetModified);
        }

        /// <summary>
        /// Handles the topology elements being modified on target property changes
        /// </summary>
        private void OnTargetModified()
        {
            // Runs on the synchronization target after topology, discovery or layout changes, and
            // refreshes option lists for the current mode.
            var rdmTargetProperty = GetProperty<RdmObserverBlockTarget, RdmObserverBlockTarget>(RdmObserverBlockDescriptor.RdmObserverBlockTargetPropertyDescriptor);

            if (rdmTargetProperty != null)
            {
                switch (rdmTargetProperty.Value)
                {
                    case var type when type == RdmObserverBlockTarget.SingleDevice:
                        
                        // In SingleDevice mode all device names are reloaded, and then each
                        // editable per-output property is refreshed by its section.
                        if (GetProperty<string, string>(RdmObserverBlockDescriptor.SingleDevicePropertyDescriptor) is EditableDesignTimeProperty rdmTarget)
                        {
                            rdmTarget.SetOptions(RdmHelperFunctions.GetDeviceNames(ModelManager));

                            for (var i = 0; i < Properties.Count; i++)
                            {
                                if (Properties[i].CanEditText)
                                {

                                    if (Properties[i].Descriptor.Identifier.Contains(RdmObserverBlockDescriptor
                                        .Constants.DeviceIdTargetSectionIdentifier))
                                    {
                                        var targetProperty = Properties[i] as EditableDesignTimeProperty;

                                        // Device ID target options are narrowed to the selected
                                        // device only when its value parses; otherwise they are
                                        // kept.
                                        if (RdmDeviceIdWrapper.TryParse(rdmTarget.Value, out var wrapper))
                                        {
                                            targetProperty?.SetOptions(RdmObserverBlockDescriptor.GetDeviceNames(ModelManager, new List<RdmIdentifier>
                                            {
                                                wrapper.RdmIdentifier
                                            }));
                                        }
                                    }
                                    else if (Properties[i].Descriptor.Identifier.Contains(RdmObserverBlockDescriptor
                                        .Constants.SourceSectionIdentifier))
                                    {
                                        var sourceProperty = Properties[i] as EditableDesignTimeProperty;
                                        // The output number comes from the source property's own
                                        // identifier and must not be negative before the matching
                                        // device ID target is looked up.
                                        var portNumber = RdmObserverBlockDescriptor.GetRdmObserverPortNumber(sourceProperty?.Descriptor?.Identifier);

                                        if (portNumber >= 0)
                                        {
                                            var groupNameProperty = 
                                                FindPropertyByIdentifier(
                                                    $"{RdmObserverBlockDescriptor.Constants.DeviceIdTargetSectionIdentifier}{portNumber}") as
                                                    EditableDesignTimeProperty;

                                            // Source options combine this output's device ID
                                            // target value with the selected single device.
                                            sourceProperty?.SetOptions(RdmObserverBlockDescriptor.GetDeviceSourceAddressStrings(ModelManager, groupNameProperty?.Value, rdmTarget.Value));
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    case var type when type == RdmObserverBlockTarget.LayoutGroup:
                        (GetProperty<GuidDescriptionPair, GuidDescriptionPair>(RdmObserverBlockDescriptor.LayoutTargetPropertyDescriptor) as DropDownDesignTimeProperty<GuidDescriptionPair>)?.SetOptions(RdmObserverBlockDescriptor.GetLayouts(_layoutModel));
                        OnGroupTargetModified();
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Handles when the rdm target property is group and when sub group layout model target property is changed
        /// </summary>
        private void OnGroupTargetModified()
        {
            // Holds the layout selection; its layout decides which groups the group property
            // offers.
            var portProperty = GetProperty<GuidDescriptionPair, GuidDescriptionPair>(RdmObserverBlockDescriptor.LayoutTargetPropertyDescriptor) as DropDownDesignTimeProperty<GuidDescriptionPair>;
            // Null when there is no layout property or the layout lookup finds nothing.
            var owningLayout = GetGroupsOwningLayout(portProperty);
            
            (GetProperty<GuidDescriptionPair, GuidDescriptionPair>(RdmObserverBlockDescriptor.GroupTargetPropertyDescriptor) as DropDownDesignTimeProperty<GuidDescriptionPair>)?.SetOptions(RdmObserverBlockDescriptor.GetLayoutGroup(owningLayout));
        }

        /// <summary>
        /// Handles when a topology element of the RDM model has changed
        /// </summary>
        private void OnTopologyElementChanged(object sender, RdmModelTopologyElementChangedEventArgs args)
        {
            // Only this one event type causes a refresh; every other topology event is ignored.
            if (args.EventType == (RdmModelEventType)2)
            {
                _synchronize.ExecuteSynchronized(OnTargetModified);
            }
        }

        /// <summary>
        /// Handles when a device has been removed
        /// </summary>
        private void OnDeviceDiscoveryEvent(object sender, RdmDeviceDiscoveryEventArgs args)
        {
            // Only device removals refresh the options; other discovery events are ignored.
            if (args.EventType == RdmDeviceDiscoveryEventType.DeviceRemoved)
            {
                _synchronize.ExecuteSynchronized(OnTargetModified);
            }
        }

        /// <summary>
        /// Handles when the identifiers have been modified and no longer contain the previous identifier
        /// </summary>
        private void OnIdentifiersCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            // The whole set is replaced from the group's identifiers under the lock, so readers
            // never see a partly updated set.
            lock (_availableDeviceIds)
            {
                _availableDeviceIds.Clear();
                // Reads the field, so the handler depends on the group still being assigned; it is
                // detached before the group is disposed.
                _availableDeviceIds.UnionWith(_observerGroup.Identifiers);
            }

            // The parameter scan touches the RDM model, so it runs through the synchronization
            // target.
            _synchronize.ExecuteSynchronized(OnObserverModified);
        }

        /// <summary>
        /// Handles when we modify what devices we are watching
        /// </summary>
        private void OnObserverModified()
        {
            // Collects one string for each distinct parameter entry across every connected node of
            // every observed device. The set drops entries that several devices or nodes share.
            var availableMethodologies = new HashSet<string>();

            foreach (var rdmId in AvailableDeviceIds)
            {
                foreach (var node in ModelManager.RunTimeModel.FindTopologyElements(rdmId))
                {
                    if (node.IsConnected)
                    {
                        // Supported parameter IDs of the node; only connected nodes are asked.
                        var targetList = RdmModelHelper.GetSupportedParameterList(node, true, false);
                    
                        for (var i = 0; i < targetList.Count; i++)
                        {
                            // The raw ID is kept as a 16-bit value, and its byte-reversed form is
                            // the second field of every entry.
                            var value = (ushort)targetList[i];

                            var identifier = RdmStaticDefs.GetIdentifierByPid(targetList[i]);

                            // Well-known parameters use their static identifier; all others are
                            // looked up as vendor-specific elements.
                            if (targetList[i].IsWellKnownRdmParameterId())
                            {
                                // A prefix identifier expands to one entry per matching element,
                                // and the element number is added as a third field.
                                if (RdmStaticDefs.IsPrefixIdentifier(identifier))
                                {
                                    foreach (var element in node.GetElementsByPrefix(identifier))
                                    {
                                        availableMethodologies.Add($"{element.Identifier};{value.ReverseBytes()};{RdmObserverBlockDescriptor.GetElementNumber(element.Identifier)}");
                                    }
                                }
                                else
                                {
                                    availableMethodologies.Add($"{identifier};{value.ReverseBytes()}");
                                }
                            }
                            else
                            {
                                // Vendor-specific elements are found by category identifier plus
                                // the raw ID; IDs without such an element add nothing.
                                var element = node.GetElement($"{RdmStaticDefs.VendorSpecificCategoryIdentifier}{value}");

                                if (element != null)
                                {
                                    var identifierAttribute = element.GetAttribute(RdmParameterAttributeIdentifiers.IdentifierAttributeIdentifier) as RdmAttribute<string>;
                                    
                                    // A missing identifier attribute leaves the first field empty,
                                    // but the entry is still added.
                                    availableMethodologies.Add($"{identifierAttribute?.Value};{value.ReverseBytes()}");
                                }
                            }
                        }
                    }
                }
            }

            // This reads the output count property directly; in Any mode it is removed from the
            // visible list by RecombineProperties, so no outputs are updated.
            var outputValue = (int)(GetProperty<long, long>(RdmObserverBlockDescriptor.OutputCountPropertyDescriptor)?.Value ?? 0);

            // Every output from 0 up to the count gets the same full option list for its device ID
            // target.
            for (var i = 0; i < outputValue; i++)
            {
                if (FindPropertyByIdentifier($"{RdmObserverBlockDescriptor.Constants.DeviceIdTargetSectionIdentifier}{i}") is EditableDesignTimeProperty targetProp)
                    targetProp.SetOptions(availableMethodologies.ToList());
            }
        }

        #endregion
    }
}
