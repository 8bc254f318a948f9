/*
 * Keeps the property panel and ports of a design-time RDM observer block in step with its target
 * mode, its variable count, the layout model and live RDM discovery. The constructor subscribes to
 * runtime topology, discovery, layout-group and layout-collection events, then builds properties
 * and ports by replaying the target and count handlers; OnDestroy removes the same four
 * subscriptions. Each variable index owns one property group in _variablePropertyGroups and one
 * port group in _variablePortGroups, and GetAllProperties rebuilds the visible list from constant
 * properties, target-specific selectors and then every group in index order. Event handlers that
 * touch properties route their work through the synchronization target, while the
 * discovered-identifier cache is guarded by a lock. Choosing a layout and a group registers an
 * element-collection context whose identifier changes refill the per-index device-id choices.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;

using Torverex.Base.Contracts;
using Torverex.Base.Data;
using Torverex.Base.Utils;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.Contracts.Internal.Threading;

using Torverex.Devices.Arrangement;
using Torverex.Devices.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Interfaces.Rdm;
using Torverex.Devices.Interfaces.Rdm;
using Torverex.Devices.Rdm.Attributes;
using Torverex.Devices.Rdm.Enum;
using Torverex.Devices.Rdm.Logic;
using Torverex.Devices.Rdm.Logic.Args;
using Torverex.Devices.Rdm.Model;
using Torverex.Devices.Rdm.Model.RunTimeModel;

using SympholightCore.Extensions;
using SympholightCore.Workflow.Blocks.Rdm.Model;
using SympholightCore.Workflow.Blocks.Rdm.Properties;

using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Rdm
{
    using Math = System.Math;

  /// <summary>
  /// Block whose visible properties and ports vary with the PropertyTarget mode (SingleDevice,
  /// LayoutGroup or Any) and with the number property.
  /// </summary>
  internal sealed class RdmObserverBlock : DesignTimeBlock
  {
    private readonly LayoutsManager _layoutsManager;
    private readonly SympholightRdmManager _sympholightRdmManager;
    private readonly LayoutModel _layoutModel;
    private readonly ISynchronizationTarget _synchronizationTarget;
    /// <summary>
    /// One property list per variable index; entry i holds the properties built for variable i, and
    /// after OnNumberVariablesChanged the count equals the number property.
    /// </summary>
    private readonly List<List<IDesignTimeBlockProperty>> _variablePropertyGroups;
    /// <summary>
    /// Snapshot of the base properties taken before any target or variable properties exist;
    /// GetAllProperties starts from this list, so these fixed properties survive every
    /// SetProperties rebuild.
    /// </summary>
    private readonly List<IDesignTimeBlockProperty> _constantProperties;
    /// <summary>
    /// One list per variable index holding its device-id, parameter-target and array-value ports,
    /// in that order.
    /// </summary>
    private readonly List<List<IDesignTimePort>> _variablePortGroups;
    /// <summary>
    /// Identifiers reported by the registered element-collection context; every read and write
    /// happens under a lock on this set.
    /// </summary>
    private readonly HashSet<RdmIdentifier> _discoveredRdmDevicesCache = new HashSet<RdmIdentifier>();
    /// <summary>
    /// Null while no layout group is registered; OnPropertyChanged only registers a new context
    /// when this is null.
    /// </summary>
    private RdmElementsCollectionContext _rdmElementsCollectionContext;

    public RdmObserverBlock(IDesignTimeWorkflowModel workflow,
                            double positionX,
                            double positionY,
                            Guid contextId,
                            Guid identifier,
                            WorkflowScheduleModes scheduleMode,
                            Guid id,
                            LayoutsManager layoutsManager,
                            SympholightRdmManager sympholightRdmManager,
                            LayoutModel layoutModel,
                            ISynchronizationTarget synchronizationTarget)
      : base(workflow,
             WellKnownBlockProperties.RdmObserver,
             positionX,
             positionY,
             contextId,
             identifier,
             scheduleMode,
             id,
             80d)
    {
      // The managers and model must be assigned before the subscriptions below, since
      // RdmModelManager reads through _sympholightRdmManager.
      _layoutsManager = layoutsManager;
      _sympholightRdmManager = sympholightRdmManager;
      _layoutModel = layoutModel;
      _synchronizationTarget = synchronizationTarget;

      _variablePropertyGroups = new List<List<IDesignTimeBlockProperty>>();
      // Copied before the first SetProperties call, so it holds only the properties the base
      // constructor created.
      _constantProperties = new List<IDesignTimeBlockProperty>(Properties.ToList());
      _variablePortGroups = new List<List<IDesignTimePort>>();

      // Each subscription here has a matching removal in OnDestroy; adding one without the other
      // leaves the block reachable from the model after destruction.
      RdmModelManager.RunTimeModel.TopologyElementChanged += RunTimeModel_TopologyElementChanged;
      _sympholightRdmManager.RdmDeviceDiscoveryEvent += ModelManagerRdmDeviceDiscoveryEvent;
      _layoutModel.LayoutGroupsListChanged += LayoutModel_LayoutGroupsListChanged;
      ((INotifyCollectionChanged)_layoutModel.Layouts).CollectionChanged += Layouts_CollectionChanged;

      // Initial build: the target handler creates the property groups and already calls the count
      // handler, so the explicit count call afterwards skips both branches when the count matches.
      var prop = GetPropertyValue<RdmObserverBlockTarget, RdmObserverBlockTarget>(WellKnownBlockProperties.PropertyTarget);

      OnTargetPropertyChanged(prop);
      OnNumberVariablesChanged((int)GetPropertyValue<long, long>(WellKnownBlockProperties.NumberProperty));
      // Subscribes name-change handlers for every existing layout and its supported groups; later
      // additions come through Layouts_CollectionChanged.
      OnLayoutModelChanged(_layoutModel.Layouts);
    }

    /// <summary>
    /// Read each time through the Sympholight manager rather than cached.
    /// </summary>
    public RdmModelManager RdmModelManager => _sympholightRdmManager.ModelManager;
    /// <summary>
    /// Returns a copy taken under the lock, so callers can enumerate it while RdmDescovered
    /// rewrites the set; order follows the HashSet and is not defined.
    /// </summary>
    public ReadOnlyCollection<RdmIdentifier> DiscoveredRdmDevices
    {
      get
      {
        lock (_discoveredRdmDevicesCache)
          return _discoveredRdmDevicesCache.ToList().AsReadOnly();
      }
    }
    /// <summary>
    /// Function classes whose groups get name-change subscriptions in OnGroupLayoutChanged and lose
    /// them in LayoutGroupsListChanged.
    /// </summary>
    private readonly static HashSet<DeviceFunctionClass> _supportedLayoutGroupTypes =
      new HashSet<DeviceFunctionClass>()
      {
        Torverex.OldRenderEngine.Rendering.Faders.IntensityFaderFuncSpec.Class,
        Torverex.OldRenderEngine.Rendering.Faders.RgbFaderFuncSpec.Class
      };

    /// <summary>
    /// Dispatches a changed property: fixed descriptors are matched by reference, per-index
    /// properties by a substring of their identifier, and the first matching branch wins, so branch
    /// order decides where an identifier containing several markers goes.
    /// </summary>
    protected override void OnPropertyChanged(IDesignTimeBlockProperty property)
    {
      ObjectChoiceProperty<GuidDescriptionPair> layout = null;
      ObjectChoiceProperty<GuidDescriptionPair> selectedLayoutGroup = null;

      if (ReferenceEquals(property.Descriptor, WellKnownBlockProperties.NumberProperty))
      {
        OnNumberVariablesChanged(((IDesignTimeBlockProperty<long>)property).Value);
      }
      else if (ReferenceEquals(property.Descriptor, WellKnownBlockProperties.PropertyTarget))
      {
        OnTargetPropertyChanged(((IDesignTimeBlockProperty<RdmObserverBlockTarget>)property).Value);
      }
      else if (ReferenceEquals(property.Descriptor, WellKnownBlockProperties.PropertyTargetRdmDevice))
      {
        RdmDeviceIdChanged(property);
      }
      else if (property.Descriptor.Identifier.Contains(WellKnownBlockProperties.RDMDeviceIdProperty))
      {
        PropertyIndexChanged(property);
      }
      else if ((property.Descriptor.Identifier.Contains(WellKnownBlockProperties.FromPropertyTypeIndexRangeProperty) ||
                property.Descriptor.Identifier.Contains(WellKnownBlockProperties.ToPropertyTypeIndexRangeProperty)))
      {
        PropertyRangeChanged(property);
      }
      else if (property.Descriptor.Identifier.Contains(WellKnownBlockProperties.TargetPropertyIdentifier))
      {
        // The index extracted from the identifier selects which port and property group gets
        // renamed to the new parameter text.
        var index = WellKnownBlockProperties.ExtractIndex(property.Descriptor.Identifier);
        OnTargetParameterChanged(index, property.Value.ToString());
      }
      else if (ReferenceEquals(property.Descriptor, WellKnownBlockProperties.LayoutProperty))
      {
        // The group property is fetched as well so the registration step below runs with both
        // selections.
        layout = property as ObjectChoiceProperty<GuidDescriptionPair>;
        selectedLayoutGroup = GetProperty<GuidDescriptionPair, GuidDescriptionPair>(WellKnownBlockProperties.LayoutGroupProperty) as ObjectChoiceProperty<GuidDescriptionPair>;
        if (layout != null)
        {
          // Resets the group choices for the new layout and selects its first supported group.
          OnSelectedLayoutProperty(layout.Value.Id);
        }
      }
      else if (ReferenceEquals(property.Descriptor, WellKnownBlockProperties.LayoutGroupProperty))
      {
        // A group change needs the current layout to look the group up, since groups are found
        // through their layout.
        selectedLayoutGroup = property as ObjectChoiceProperty<GuidDescriptionPair>;
        layout = GetProperty<GuidDescriptionPair, GuidDescriptionPair>(WellKnownBlockProperties.LayoutProperty) as ObjectChoiceProperty<GuidDescriptionPair>;
      }

      // Both selectors must exist; for any other property both stay null and no registration work
      // happens.
      if (layout != null &&
          selectedLayoutGroup != null)
      {
        // Null when the layout id is unknown or the group id is not among its groups.
        var currentLayoutModel = _layoutModel.GetLayout(layout.Value.Id);
        var targetLayoutGroup = currentLayoutModel?.Groups
          .FirstOrDefault(lg => selectedLayoutGroup.Value.Id.Equals(lg.ID));

        if (_rdmElementsCollectionContext != null)
        {
          // Compared by reference; when the target group is null and a context exists, this is
          // true, so the old context is dropped and nothing new is registered.
          var groupChanged = !ReferenceEquals(_rdmElementsCollectionContext.CurrentGroup, targetLayoutGroup);
          if (groupChanged)
          {
            UnregisterElementCollectionContext();
          }
        }

        if (_rdmElementsCollectionContext == null &&
            targetLayoutGroup != null)
        {
          // Runs after a possible unregister, so at most one context is registered at a time.
          RegisterElementCollectionContext(targetLayoutGroup);
        }
      }
    }
    /// <summary>
    /// Lets the base veto first, then validates the variable count before it is stored.
    /// </summary>
    protected override bool OnPropertyIsChanging(IDesignTimeBlockProperty property,
                                                 ref object newValue)
    {
      if (!base.OnPropertyIsChanging(property, ref newValue))
        return false;

      if (ReferenceEquals(property.Descriptor, WellKnownBlockProperties.NumberProperty))
      {
        // A count of -1 throws ArgumentException instead of returning false; 0 is accepted and
        // later removes every port and property group.
        if ((long)newValue < 0)
        {
          throw new ArgumentException(Resources.NumberVariablesException);
        }
      }

      return true;
    }
    /// <summary>
    /// Undoes the constructor's subscriptions, removes name handlers from every layout and its
    /// supported groups, and then drops the element-collection context, which also empties the
    /// discovery cache.
    /// </summary>
    protected override void OnDestroy()
    {
      base.OnDestroy();

      RdmModelManager.RunTimeModel.TopologyElementChanged -= RunTimeModel_TopologyElementChanged;
      _sympholightRdmManager.RdmDeviceDiscoveryEvent -= ModelManagerRdmDeviceDiscoveryEvent;
      _layoutModel.LayoutGroupsListChanged -= LayoutModel_LayoutGroupsListChanged;
      ((INotifyCollectionChanged)_layoutModel.Layouts).CollectionChanged -= Layouts_CollectionChanged;

      LayoutGroupsListChanged(_layoutModel.Layouts);

      UnregisterElementCollectionContext();
    }
    /// <summary>
    /// The layouts manager supplies the context through the out parameter and may leave it null, in
    /// which case nothing is subscribed.
    /// </summary>
    private void RegisterElementCollectionContext(LayoutGroup selectedGroup)
    {
      _layoutsManager.RegisterRdmElementCollection(selectedGroup, out _rdmElementsCollectionContext);
      if (_rdmElementsCollectionContext != null)
      {
        ((INotifyCollectionChanged)_rdmElementsCollectionContext.Identifiers).CollectionChanged +=
          RdmDescovered;

        // Refresh runs after the subscription so identifiers it produces raise notifications that
        // RdmDescovered sees.
        _rdmElementsCollectionContext.RefreshElementsCollection();
      }
    }
    /// <summary>
    /// Does nothing when no context is registered, so a second call after OnDestroy or a group
    /// change has no effect.
    /// </summary>
    private void UnregisterElementCollectionContext()
    {
      if (_rdmElementsCollectionContext != null)
      {
        ((INotifyCollectionChanged)_rdmElementsCollectionContext.Identifiers).CollectionChanged -=
          RdmDescovered;

        // Passed by ref so the manager can reset the field; OnPropertyChanged registers anew only
        // when it is null afterwards.
        _layoutsManager.UnregisterRdmElementCollection(ref _rdmElementsCollectionContext);

        // Clearing keeps identifiers from the previous group out of later parameter lists.
        lock (_discoveredRdmDevicesCache)
          _discoveredRdmDevicesCache.Clear();
      }
    }
    /// <summary>
    /// Called with the target-device property; each editable per-index device-id property gets the
    /// parameter names of the parsed device, and an unparsable value leaves their choices as they
    /// were.
    /// </summary>
    private void RdmDeviceIdChanged(IDesignTimeBlockProperty value)
    {
      for (var i = 0; i < Properties.Count; i++)
      {
        if (Properties[i].CanEditText && Properties[i].Descriptor.Identifier.Contains(WellKnownBlockProperties.RDMDeviceIdProperty))
        {
          var prop = Properties[i] as StringChoiceProperty;
          if (prop != null)
          {
            var rdmProp = value as StringChoiceProperty;
            RdmDeviceIdWrapper rdmDeviceIdWrapper = null;
            if (rdmProp != null &&
                RdmDeviceIdWrapper.TryParse(rdmProp.Value, out rdmDeviceIdWrapper))
            {
              prop.SetAvailableValues(WellKnownBlockProperties.GetParameterNames(RdmModelManager, new List<RdmIdentifier> { rdmDeviceIdWrapper.RdmIdentifier }));
            }
          }
        }
      }
    }
    /// <summary>
    /// Reacts to a per-index device-id change by narrowing that index's group-name choices and
    /// copying the parsed parameter's display name into its target property.
    /// </summary>
    private void PropertyIndexChanged(IDesignTimeBlockProperty value)
    {
      var index = WellKnownBlockProperties.ExtractIndex(value.Descriptor.Identifier);
      // Indexes without a port group are ignored; with two groups, index 2 returns here.
      if (index > _variablePortGroups.Count - 1)
      {
        return;
      }

      var targetType = this.GetProperty<RdmObserverBlockTarget, RdmObserverBlockTarget>(WellKnownBlockProperties.PropertyTarget) as EnumProperty<RdmObserverBlockTarget>;

      // Both identifiers are built from the same template and index, so they address siblings in
      // the same variable group.
      var targetProperty = FindPropertyByIdentifier(string.Format(CultureInfo.InvariantCulture, WellKnownBlockProperties.TargetPropertyIdentifierTemplate,
                                                                  WellKnownBlockProperties.RDMDeviceIdProperty,
                                                                  index)) as StringChoiceProperty;

      var groupProperty = FindPropertyByIdentifier(string.Format(CultureInfo.InvariantCulture, WellKnownBlockProperties.TargetPropertyIdentifierTemplate,
                                                                 WellKnownBlockProperties.LayoutGroupName,
                                                                 index)) as StringChoiceProperty;

      if (targetType?.Value != null)
      {
        switch (targetType.Value)
        {
          // SingleDevice needs the sub-device selection and the device-id property; without
          // either, nothing changes.
          case RdmObserverBlockTarget.SingleDevice:
            var subDeviceTargetProperty = this.GetProperty<string, string>(WellKnownBlockProperties.PropertyTargetRdmDevice) as StringChoiceProperty;
            if (subDeviceTargetProperty == null ||
                targetProperty == null)
              break;

            // Group-name choices are filtered by the chosen parameter and the selected sub-device.
            groupProperty?.SetAvailableValues(WellKnownBlockProperties.GetParameterNames(RdmModelManager,
                                                                                        targetProperty.Value,
                                                                                        subDeviceTargetProperty.Value));

            // Runs once per port of the index, assigning the same display name each time; when the
            // value does not parse as an RdmParameter the target property keeps its text.
            for (var t = 0; t < _variablePortGroups[index].Count; t++)
            {
              if (RdmParameter.TryCreateParameter(value.Value.ToString(), out RdmParameter parameter))
              {
                var targetParam = FindPropertyByIdentifier(string.Format(CultureInfo.InvariantCulture, WellKnownBlockProperties.TargetPropertyIdentifierTemplate,
                                                                         WellKnownBlockProperties.TargetPropertyIdentifier,
                                                                         index)) as StringChoiceProperty;
                if (targetParam != null)
                {
                  targetParam.Value = parameter.DisplayName;
                }
              }
            }
            break;

          // Same steps as SingleDevice, but the group-name choices come from the discovered
          // devices instead of one sub-device; the Any mode has no case and changes nothing.
          case RdmObserverBlockTarget.LayoutGroup:
            if (targetProperty != null)
            {
              groupProperty?.SetAvailableValues(WellKnownBlockProperties.GetParameterNames(RdmModelManager,
                                                                                          DiscoveredRdmDevices,
                                                                                          targetProperty.Value));

              for (var t = 0; t < _variablePortGroups[index].Count; t++)
              {
                if (RdmParameter.TryCreateParameter(value.Value.ToString(), out RdmParameter parameter))
                {
                  var targetParam = FindPropertyByIdentifier(string.Format(CultureInfo.InvariantCulture, WellKnownBlockProperties.TargetPropertyIdentifierTemplate,
                                                                           WellKnownBlockProperties.TargetPropertyIdentifier,
                                                                           index)) as StringChoiceProperty;
                  if (targetParam != null)
                  {
                    targetParam.Value = parameter.DisplayName;
                  }
                }
              }
            }

            break;
        }
      }
    }
    /// <summary>
    /// Handles a change to either end of a per-index range: it toggles the matching PID port and
    /// keeps the bounds ordered.
    /// </summary>
    private void PropertyRangeChanged(IDesignTimeBlockProperty value)
    {
      var index = WellKnownBlockProperties.ExtractIndex(value.Descriptor.Identifier);

      var fromProperty = FindPropertyByIdentifier(string.Format(CultureInfo.InvariantCulture, WellKnownBlockProperties.TargetPropertyIdentifierTemplate,
                                                                WellKnownBlockProperties.FromPropertyTypeIndexRangeProperty,
                                                                index)) as NullableDoubleProperty;

      var toProperty = FindPropertyByIdentifier(string.Format(CultureInfo.InvariantCulture, WellKnownBlockProperties.TargetPropertyIdentifierTemplate,
                                                              WellKnownBlockProperties.ToPropertyTypeIndexRangeProperty,
                                                              index)) as NullableDoubleProperty;

      // Both ends must exist for the index; otherwise no port or value changes.
      if (fromProperty == null ||
          toProperty == null)
      {
        return;
      }

      // Reference comparison tells which end changed: the from end maps to the input PID port, the
      // to end to the output one.
      var isInput = ReferenceEquals(value, fromProperty);
      // Passes whether the changed end has a value; UpdatePortAvailability inverts it, so a set
      // value shows the port and a cleared value hides it.
      UpdatePortAvailability(((NullableDoubleProperty)value).Value.HasValue, isInput, index);

      // Only when both ends are set and reversed are they swapped: from 10 and to 3 become from 3
      // and to 10.
      if (fromProperty.Value.HasValue &&
          toProperty.Value.HasValue &&
          fromProperty.Value.Value > toProperty.Value.Value)
      {
        var lowerBound = Math.Min(fromProperty.Value.Value, toProperty.Value.Value);
        var upperBound = Math.Max(fromProperty.Value.Value, toProperty.Value.Value);
        fromProperty.SetValue(lowerBound);
        toProperty.SetValue(upperBound);
      }
    }
    /// <summary>
    /// Keeps name subscriptions and the layout selection in line with the layout collection; only
    /// Add and Remove trigger work, other actions are ignored.
    /// </summary>
    private void Layouts_CollectionChanged(object sender,
                                           NotifyCollectionChangedEventArgs e)
    {
      var refresh = false;

      switch (e.Action)
      {
        case NotifyCollectionChangedAction.Add:
          refresh = true;
          // New layouts get their own and their supported groups' name handlers.
          OnLayoutModelChanged(e.NewItems.Cast<Layout>());
          break;

        case NotifyCollectionChangedAction.Remove:
          refresh = true;
          var removedLayouts = e.OldItems.Cast<Layout>().ToList();
          // Handlers come off removed layouts before the selection check.
          LayoutGroupsListChanged(removedLayouts);

          var selectedLayout = GetProperty<GuidDescriptionPair, GuidDescriptionPair>(WellKnownBlockProperties.LayoutProperty) as ObjectChoiceProperty<GuidDescriptionPair>;
          if (selectedLayout != null)
          {
            var selectionRemoved = removedLayouts.FirstOrDefault(l => selectedLayout.Value.Id.Equals(l.ID)) != null;
            if (selectionRemoved)
            {
              // When the selected layout was removed the selection is reset to EmptyLayoutGroup.
              selectedLayout.Value = WellKnownBlockProperties.EmptyLayoutGroup;
            }
          }
          break;
      }

      if (refresh)
      {
        // Choice lists are rebuilt through the synchronization target rather than on the notifying
        // thread.
        _synchronizationTarget.ExecuteSynchronized(OnPropertyValuesChanged);
      }
    }
    /// <summary>
    /// Renames the matching entry of the layout choice list in place; layouts not in the list are
    /// ignored.
    /// </summary>
    private void Layout_NameChanged(object sender,
                                    Torverex.Base.Utils.ValueChangedEventArgs<string> e)
    {
      var layout = sender as Layout;
      if (layout != null)
      {
        var layoutProperty = GetProperty<GuidDescriptionPair, GuidDescriptionPair>(WellKnownBlockProperties.LayoutProperty) as ObjectChoiceProperty<GuidDescriptionPair>;
        if (layoutProperty != null)
        {
          var entry = layoutProperty.AvailableValues.FirstOrDefault(p => layout.ID.Equals(p.Id));
          if (entry != null)
          {
            entry.Name = e.NewValue;
          }
        }
      }
    }
    /// <summary>
    /// Only groups of a supported function class are renamed, matching those offered in the group
    /// choice list.
    /// </summary>
    private void LayoutGroup_NameChanged(object sender,
                                         Torverex.Base.Utils.ValueChangedEventArgs<string> e)
    {
      var layoutGroup = sender as LayoutGroup;
      if (layoutGroup != null &&
          WellKnownBlockProperties.SupportedLayoutGroupTypes.Cast<IDeviceFunctionClass>().Contains(layoutGroup.FunctionClass))
      {
        var layoutGroupProperty = GetProperty<GuidDescriptionPair, GuidDescriptionPair>(WellKnownBlockProperties.LayoutGroupProperty) as ObjectChoiceProperty<GuidDescriptionPair>;
        var entry = layoutGroupProperty?.AvailableValues.FirstOrDefault(p => p.Id.Equals(layoutGroup.ID));
        if (entry != null)
        {
          entry.Name = e.NewValue;
        }
      }
    }
    /// <summary>
    /// Mirror of Layouts_CollectionChanged for groups; it refreshes only the group choices of the
    /// selected layout.
    /// </summary>
    private void LayoutModel_LayoutGroupsListChanged(object sender,
                                                     NotifyCollectionChangedEventArgs e)
    {
      var refresh = false;

      switch (e.Action)
      {
        case NotifyCollectionChangedAction.Add:
          refresh = true;
          OnGroupLayoutChanged(e.NewItems.Cast<LayoutGroup>());
          break;

        case NotifyCollectionChangedAction.Remove:
          refresh = true;
          var removedGroups = e.OldItems.Cast<LayoutGroup>().ToList();
          LayoutGroupsListChanged(removedGroups);

          var selectedLayoutGroup = GetProperty<GuidDescriptionPair, GuidDescriptionPair>(WellKnownBlockProperties.LayoutGroupProperty) as ObjectChoiceProperty<GuidDescriptionPair>;
          if (selectedLayoutGroup != null)
          {
            // The selection is cleared only when a removed group is of a supported class and has
            // the selected id.
            var selectionRemoved = removedGroups.FirstOrDefault(g => WellKnownBlockProperties.SupportedLayoutGroupTypes.Cast<IDeviceFunctionClass>().Contains(g.FunctionClass) &&
                                                                     selectedLayoutGroup.Value.Id.Equals(g.ID)) != null;
            if (selectionRemoved)
            {
              selectedLayoutGroup.Value = WellKnownBlockProperties.EmptyLayoutGroup;
            }
          }
          break;
      }

      if (refresh)
      {
        _synchronizationTarget.ExecuteSynchronized(OnLayoutPropertiesValuesChanged);
      }
    }
    /// <summary>
    /// Rebuilds every property group for the new target mode, resets port names, republishes the
    /// properties and then aligns ports with the count.
    /// </summary>
    private void OnTargetPropertyChanged(RdmObserverBlockTarget value)
    {
      // Defaults to one variable when no LongProperty holds the count, first via GetProperty and
      // then via the constant snapshot.
      var numVariables = 1;
      var propertyIndexProperty = GetProperty<long, long>(WellKnownBlockProperties.NumberProperty) as LongProperty;

      if (propertyIndexProperty != null)
      {
        numVariables = (int)propertyIndexProperty.Value;
      }
      else
      {
        var propIndex = _constantProperties.Find(p => ReferenceEquals(p.Descriptor, WellKnownBlockProperties.NumberProperty)) as LongProperty;
        if (propIndex != null)
        {
          numVariables = (int)propIndex.Value;
        }
      }
      // All groups are rebuilt, so values held by the old per-index properties are not carried
      // over.
      _variablePropertyGroups.Clear();
      switch (value)
      {
        // LayoutGroup and Any build six properties per index, including the target device name;
        // SingleDevice builds five without it.
        case RdmObserverBlockTarget.LayoutGroup:
          for (var i = 0; i < numVariables; i++)
          {
            _variablePropertyGroups.Add(new List<IDesignTimeBlockProperty>
                                        {
                                          WellKnownBlockProperties.BlockRdmDeviceId(i, this, RdmModelManager),
                                          WellKnownBlockProperties.BlockParameterTarget(i, this, RdmModelManager),
                                          WellKnownBlockProperties.BlockParameterTypeTarget(i, this, RdmModelManager),
                                          WellKnownBlockProperties.BlockTargetDeviceName(i, this),
                                          WellKnownBlockProperties.BlockPropertyTargetRange(i, this),
                                          WellKnownBlockProperties.BlockPropertyTypeIndex(i, this)
                                        });
            // Port names are reset to the default derived from their identifier index, undoing
            // names set by OnTargetParameterChanged; only indexes that already have ports are
            // touched.
            if (i < _variablePortGroups.Count)
            {
              for (var m = 0; m < _variablePortGroups[i].Count; m++)
              {
                _variablePortGroups[i][m].DisplayName =
               WellKnownBlockProperties.GetPortDisplayName(WellKnownBlockProperties.ExtractIndex(_variablePortGroups[i][m].Identifier));
              }
            }
          }
          // Published before the layout selector is read, since GetAllProperties adds the layout
          // selectors for this mode.
          SetProperties(GetAllProperties());

          var selectedLayoutGroupProperty = GetProperty<GuidDescriptionPair, GuidDescriptionPair>(WellKnownBlockProperties.LayoutProperty) as ObjectChoiceProperty<GuidDescriptionPair>;

          // Picks the first layout choice, which in turn drives group selection through
          // OnPropertyChanged handling.
          if (selectedLayoutGroupProperty != null)
            selectedLayoutGroupProperty.Value = selectedLayoutGroupProperty.AvailableValues[0];
          break;

        case RdmObserverBlockTarget.Any:
          for (var i = 0; i < numVariables; i++)
          {
            _variablePropertyGroups.Add(new List<IDesignTimeBlockProperty>
                                        {
                                          WellKnownBlockProperties.BlockRdmDeviceId(i, this, RdmModelManager),
                                          WellKnownBlockProperties.BlockParameterTarget(i, this, RdmModelManager),
                                          WellKnownBlockProperties.BlockParameterTypeTarget(i, this, RdmModelManager),
                                          WellKnownBlockProperties.BlockTargetDeviceName(i, this),
                                          WellKnownBlockProperties.BlockPropertyTargetRange(i, this),
                                          WellKnownBlockProperties.BlockPropertyTypeIndex(i, this)
                                        });
            if (i < _variablePortGroups.Count)
            {
              for (var m = 0; m < _variablePortGroups[i].Count; m++)
              {
                _variablePortGroups[i][m].DisplayName =
                  WellKnownBlockProperties.GetPortDisplayName(WellKnownBlockProperties.ExtractIndex(_variablePortGroups[i][m].Identifier));
              }
            }
          }
          SetProperties(GetAllProperties());
          break;

        case RdmObserverBlockTarget.SingleDevice:
          for (var i = 0; i < numVariables; i++)
          {
            _variablePropertyGroups.Add(new List<IDesignTimeBlockProperty>
                                        {
                                          WellKnownBlockProperties.BlockRdmDeviceId(i, this, RdmModelManager),
                                          WellKnownBlockProperties.BlockParameterTarget(i, this, RdmModelManager),
                                          WellKnownBlockProperties.BlockParameterTypeTarget(i, this, RdmModelManager),
                                          WellKnownBlockProperties.BlockPropertyTargetRange(i, this),
                                          WellKnownBlockProperties.BlockPropertyTypeIndex(i, this)
                                        });
            if (i < _variablePortGroups.Count)
            {
              for (var m = 0; m < _variablePortGroups[i].Count; m++)
              {
                _variablePortGroups[i][m].DisplayName =
                  WellKnownBlockProperties.GetPortDisplayName(WellKnownBlockProperties.ExtractIndex(_variablePortGroups[i][m].Identifier));
              }
            }
          }
          SetProperties(GetAllProperties());
          break;
      }

      // Adds or removes port groups to match the count; the property groups already match, so that
      // part is skipped.
      OnNumberVariablesChanged(numVariables);
    }
    /// <summary>
    /// Rebuilds the group choices for a newly chosen layout and selects its first group of a
    /// supported function class.
    /// </summary>
    private void OnSelectedLayoutProperty(Guid id)
    {
      var selectedLayoutGroupProperty = GetProperty<GuidDescriptionPair, GuidDescriptionPair>(WellKnownBlockProperties.LayoutGroupProperty) as ObjectChoiceProperty<GuidDescriptionPair>;

      if (selectedLayoutGroupProperty != null)
      {
        // Stays EmptyLayoutGroup when the id is Guid.Empty, in which case the group choices are
        // not refreshed, or when the layout has no supported group.
        GuidDescriptionPair selectedValue = WellKnownBlockProperties.EmptyLayoutGroup;

        if (id != Guid.Empty)
        {
          var selectedLayout = _layoutModel.GetLayout(id);
          selectedLayoutGroupProperty.SetAvailableValues(WellKnownBlockProperties.GetLayoutGroups(selectedLayout));

          var selectedGroup = selectedLayout?.Groups.FirstOrDefault(g => WellKnownBlockProperties.SupportedLayoutGroupTypes.Cast<IDeviceFunctionClass>().Contains(g.FunctionClass));
          if (selectedGroup != null)
            selectedValue = new GuidDescriptionPair(selectedGroup.ID, selectedGroup.Name);
        }
        selectedLayoutGroupProperty.Value = selectedValue;
      }
    }
    /// <summary>
    /// Grows or shrinks port and property groups to match the count, always at the end so existing
    /// indexes keep their identifiers.
    /// </summary>
    private void OnNumberVariablesChanged(long num)
    {
      // Negative counts are treated as zero here, even though OnPropertyIsChanging rejects them
      // before storage.
      if (num < 0)
      {
        num = 0;
      }

      if (_variablePortGroups.Count > num)
      {
        // With five port groups and a count of 2, three are removed: indexes 4, 3 and 2 in that
        // order.
        var toEliminatePorts = _variablePortGroups.Count - num;
        var start = _variablePortGroups.Count - toEliminatePorts;
        for (var j = _variablePortGroups.Count - 1; j >= start; j--)
        {
          RemovePorts(_variablePortGroups[j]);
          _variablePortGroups.RemoveAt(j);
        }
      }
      else if (_variablePortGroups.Count < num)
      {
        // With two port groups and a count of 4, groups 2 and 3 are created, each with three
        // ports, and added to the block.
        var numToAdd = num - _variablePortGroups.Count;
        var start = _variablePortGroups.Count;
        for (var j = _variablePortGroups.Count; j < start + numToAdd; j++)
        {
          _variablePortGroups.Add(new List<IDesignTimePort>
                                  {
                                    WellKnownBlockProperties.BlockRdmDeviceIdPort(j, this),
                                    WellKnownBlockProperties.BlockParameterTargetPort(j, this),
                                    WellKnownBlockProperties.BlockArrayValuePort(j, this)
                                  });
          AddPorts(_variablePortGroups[j]);
        }
      }

      // Shrinking publishes the reduced property list and returns; the growth branch below cannot
      // apply afterwards.
      if (_variablePropertyGroups.Count > num)
      {
        var toEliminateCount = _variablePropertyGroups.Count - num;
        var start = _variablePropertyGroups.Count - toEliminateCount;

        for (var i = _variablePropertyGroups.Count - 1; i >= start; i--)
        {
          _variablePropertyGroups.RemoveAt(i);
        }

        SetProperties(GetAllProperties());
        return;
      }

      // When the counts already match, SetProperties is not called.
      if (_variablePropertyGroups.Count < num)
      {
        var numToAdd = num - _variablePropertyGroups.Count;
        var start = _variablePropertyGroups.Count;
        var targetType = this.GetPropertyValue<RdmObserverBlockTarget, RdmObserverBlockTarget>(WellKnownBlockProperties.PropertyTarget);

        for (var i = _variablePropertyGroups.Count; i < start + numToAdd; i++)
        {
          switch (targetType)
          {
            case RdmObserverBlockTarget.Any:
            case RdmObserverBlockTarget.LayoutGroup:
              // Any and LayoutGroup pass a snapshot of the discovered devices so the new
              // parameter-target property starts with their choices.
              _variablePropertyGroups.Add(new List<IDesignTimeBlockProperty>
                                          {
                                            WellKnownBlockProperties.BlockRdmDeviceId(i, this, RdmModelManager),
                                            WellKnownBlockProperties.BlockParameterTarget(i, this, RdmModelManager, DiscoveredRdmDevices.ToList()),
                                            WellKnownBlockProperties.BlockParameterTypeTarget(i, this, RdmModelManager),
                                            WellKnownBlockProperties.BlockTargetDeviceName(i, this),
                                            WellKnownBlockProperties.BlockPropertyTargetRange(i, this),
                                            WellKnownBlockProperties.BlockPropertyTypeIndex(i, this)
                                          });
              break;

            case RdmObserverBlockTarget.SingleDevice:
              // SingleDevice passes the parsed sub-device, or null when the selection does not
              // parse.
              var subDeviceSelection = this.GetProperty<string, string>(WellKnownBlockProperties.PropertyTargetRdmDevice) as StringChoiceProperty;
              List<RdmIdentifier> subDevice = null;
              if (subDeviceSelection != null &&
                  RdmDeviceIdWrapper.TryParse(subDeviceSelection.Value, out RdmDeviceIdWrapper subWrapper))
              {
                subDevice = new List<RdmIdentifier> { subWrapper.RdmIdentifier };
              }

              _variablePropertyGroups.Add(new List<IDesignTimeBlockProperty>
                                          {
                                            WellKnownBlockProperties.BlockRdmDeviceId(i, this, RdmModelManager),
                                            WellKnownBlockProperties.BlockParameterTarget(i, this, RdmModelManager, subDevice),
                                            WellKnownBlockProperties.BlockParameterTypeTarget(i, this, RdmModelManager),
                                            WellKnownBlockProperties.BlockPropertyTargetRange(i, this),
                                            WellKnownBlockProperties.BlockPropertyTypeIndex(i, this)
                                          });
              break;
          }
        }

        SetProperties(GetAllProperties());
      }
    }
    /// <summary>
    /// Only Changed topology events rebuild choice lists; other event types are ignored.
    /// </summary>
    private void RunTimeModel_TopologyElementChanged(object sender,
                                                     RdmModelTopologyElementChangedEventArgs e)
    {
      if (e.EventType == RdmModelEventType.Changed)
      {
        _synchronizationTarget.ExecuteSynchronized(OnPropertyValuesChanged);
      }
    }
    /// <summary>
    /// Only the Finished discovery event triggers a refresh, so choices are rebuilt once per
    /// discovery run.
    /// </summary>
    private void ModelManagerRdmDeviceDiscoveryEvent(object sender,
                                                     RdmDeviceDiscoveryEventArgs e)
    {
      if (e.EventType == RdmDeviceDiscoveryEventType.Finished)
      {
        _synchronizationTarget.ExecuteSynchronized(OnPropertyValuesChanged);
      }
    }
    /// <summary>
    /// Replaces the whole cache from the context's identifiers regardless of the notification
    /// action, then queues the device-id choice update.
    /// </summary>
    private void RdmDescovered(object sender,
                               NotifyCollectionChangedEventArgs e)
    {
      lock (_discoveredRdmDevicesCache)
      {
        _discoveredRdmDevicesCache.Clear();
        _discoveredRdmDevicesCache.UnionWith(_rdmElementsCollectionContext.Identifiers);
      }

      _synchronizationTarget.ExecuteSynchronized(UpdateDiscoveredProperty);
    }
    /// <summary>
    /// Builds the device-id choice list from every connected topology element of every discovered
    /// identifier and assigns it to each per-index device-id property.
    /// </summary>
    private void UpdateDiscoveredProperty()
    {
      var availableRdmDevices = new HashSet<string>();

      foreach (var rdmIdentifier in DiscoveredRdmDevices)
      {
        var topologyElements = RdmModelManager.RunTimeModel.FindTopologyElements(rdmIdentifier);

        foreach (var topologyElement in topologyElements)
        {
          // Disconnected elements contribute no entries.
          if (topologyElement.IsConnected)
          {
            var supportedParams = RdmModelHelper.GetSupportedParameterList(topologyElement,
                                                                           true,
                                                                           false);

            for (var j = 0; j < supportedParams.Count; j++)
            {
              // The PID appears in entries after ReverseBytes, while the element lookup below uses
              // it in decimal.
              var pid = (ushort)supportedParams[j];

              var paramIdentifier = RdmStaticDefs.GetIdentifierByPid(supportedParams[j]);

              if (RdmParameterIdExtenstions.IsWellKnownRdmParameterId(supportedParams[j]))
              {
                // Prefix parameters expand into one entry per element, with the element
                // identifier, the PID and the index extracted from the identifier, separated by
                // "||".
                if (RdmStaticDefs.IsPrefixIdentifier(paramIdentifier))
                {
                  var prefixElements = topologyElement.GetElementsByPrefix(paramIdentifier);

                  foreach (var element in prefixElements)
                  {
                    availableRdmDevices.Add($"{element.Identifier}||{pid.ReverseBytes()}||{WellKnownBlockProperties.ExtractIndex(element.Identifier)}");
                  }
                }
                else
                {
                  // Non-prefix well-known parameters give one entry; the HashSet drops duplicates
                  // reported by several elements.
                  availableRdmDevices.Add($"{paramIdentifier}||{pid.ReverseBytes()}");
                }
              }
              else
              {
                // Other PIDs are looked up as manufacturer-specific elements; PIDs without such an
                // element give no entry.
                var rdmElement = topologyElement.GetElement($"{RdmElement.MFR_SPECIFICS}[{pid}]");
                if (rdmElement != null)
                {
                  var pidName = rdmElement.GetAttribute(RdmAttribute.NAME) as RdmAttribute<string>;
                  // A missing name attribute formats as an empty first part.
                  availableRdmDevices.Add(string.Format(CultureInfo.CurrentCulture, "{0}||{1}",
                                                        pidName?.Value, pid.ReverseBytes()));
                }
              }
            }
          }
        }
      }

      // The count is read from the property itself, so entries are assigned only to indexes that
      // currently exist.
      var numVariables = (int)GetProperty<long, long>(WellKnownBlockProperties.NumberProperty).Value;

      for (var i = 0; i < numVariables; i++)
      {
        // This identifier is a plain concatenation, not the template used elsewhere; a missing
        // property is skipped.
        var property = FindPropertyByIdentifier(WellKnownBlockProperties.RDMDeviceIdProperty + i) as StringChoiceProperty;
        property?.SetAvailableValues(availableRdmDevices.ToList());
      }
    }
    /// <summary>
    /// Shows or hides the input or output PID port of one index; the flag is inverted before being
    /// stored, so true makes the port visible.
    /// </summary>
    private void UpdatePortAvailability(bool hidden,
                                        bool isInput,
                                        int order)
    {
      // An index of -1 means the identifier carried no index and raises
      // ArgumentOutOfRangeException.
      if (order == -1)
      {
        throw new ArgumentOutOfRangeException(Resources.PortHiddenException);
      }

      var portId = string.Format(CultureInfo.InvariantCulture, WellKnownBlockProperties.TargetPropertyIdentifierTemplate,
                                 isInput ? WellKnownBlockProperties.InputPropertyPIDPortId : WellKnownBlockProperties.OutputPropertyPIDPortId, order);

      var availablePort = FindPortByIdentifier(portId);

      // When no port has the built identifier, nothing changes.
      if (availablePort != null)
      {
        var portAttribute = (PortHiddenAttribute)availablePort.GetAttribute(PortHiddenAttribute.AttributeID);
        portAttribute.Hidden = !hidden;
      }
    }
    /// <summary>
    /// Renames every port and property of one index after the chosen parameter; ports and
    /// properties are bounds-checked separately.
    /// </summary>
    private void OnTargetParameterChanged(int order,
                                          string value)
    {
      if (_variablePortGroups.Count > order)
      {
        for (var i = 0; i < _variablePortGroups[order].Count; i++)
        {
          // Uses the identifier text before the first dot as the second template argument.
          var receivedId = _variablePortGroups[order][i].Identifier.Split('.')[0];
          // The third argument is order + 1, so index 0 is shown as 1.
          _variablePortGroups[order][i].DisplayName = string.Format(CultureInfo.InvariantCulture, Resources.PIDPortDescriptionTemplate,
                                                                    value, receivedId, order + 1);
        }
      }

      if (_variablePropertyGroups.Count > order)
      {
        for (var i = 0; i < _variablePropertyGroups[order].Count; i++)
        {
          var receivedId = _variablePropertyGroups[order][i].Identifier.Split('.')[0];
          _variablePropertyGroups[order][i].DisplayName = string.Format(CultureInfo.InvariantCulture, Resources.PIDPortDescriptionTemplate,
                                                                        value, receivedId, order + 1);
        }
      }
    }
    /// <summary>
    /// Runs from the synchronization target, possibly after destruction, hence the destroyed check
    /// before touching properties.
    /// </summary>
    private void OnPropertyValuesChanged()
    {
      if (_isDestroyed)
        return;

      var prop = GetProperty<RdmObserverBlockTarget, RdmObserverBlockTarget>(WellKnownBlockProperties.PropertyTarget);
      if (prop != null)
      {
        switch (prop.Value)
        {
          case RdmObserverBlockTarget.SingleDevice:
            var singleDeviceSource = this.GetProperty<string, string>(WellKnownBlockProperties.PropertyTargetRdmDevice) as StringChoiceProperty;
            if (singleDeviceSource == null)
              break;

            // The sub-device list is refreshed before per-index choices are derived from its
            // current value.
            singleDeviceSource.SetAvailableValues(RdmSubDeviceHelper.GetDisplaySubDevices(RdmModelManager));

            for (var i = 0; i < Properties.Count; i++)
            {
              if (Properties[i].CanEditText)
              {
                // Device-id properties get the parameter names of the parsed sub-device; an
                // unparsable selection leaves them untouched.
                if (Properties[i].Descriptor.Identifier.Contains(WellKnownBlockProperties.RDMDeviceIdProperty))
                {
                  if (RdmDeviceIdWrapper.TryParse(singleDeviceSource.Value, out RdmDeviceIdWrapper wrapper))
                  {
                    var paramChoice = Properties[i] as StringChoiceProperty;
                    paramChoice?.SetAvailableValues(WellKnownBlockProperties.GetParameterNames(RdmModelManager,
                                                                                              new List<RdmIdentifier> { wrapper.RdmIdentifier }));
                  }
                }
                else if (Properties[i].Descriptor.Identifier.Contains(WellKnownBlockProperties.LayoutGroupName))
                {
                  var paramProperty = Properties[i] as StringChoiceProperty;
                  // The index comes from the group-name identifier and selects its sibling
                  // device-id property; identifiers without an index are skipped.
                  var propIndex = WellKnownBlockProperties.ExtractIndex(paramProperty?.Descriptor?.Identifier);

                  if (propIndex >= 0)
                  {
                    var rdmProperty = FindPropertyByIdentifier(string.Format(CultureInfo.InvariantCulture, WellKnownBlockProperties.TargetPropertyIdentifierTemplate,
                                                                             WellKnownBlockProperties.RDMDeviceIdProperty,
                                                                             propIndex)) as StringChoiceProperty;

                    paramProperty?.SetAvailableValues(WellKnownBlockProperties.GetParameterNames(RdmModelManager,
                                                                                                rdmProperty?.Value,
                                                                                                singleDeviceSource.Value));
                  }
                }
              }
            }
            // Returns rather than breaks, ending the method for this mode; Any has no case and
            // changes nothing.
            return;

          case RdmObserverBlockTarget.LayoutGroup:
            var rdmLayouts = this.GetProperty<GuidDescriptionPair, GuidDescriptionPair>(WellKnownBlockProperties.LayoutProperty) as ObjectChoiceProperty<GuidDescriptionPair>;
            rdmLayouts?.SetAvailableValues(WellKnownBlockProperties.GetLayouts(_layoutModel));

            // The layout list is refreshed first so the group list is based on the current
            // selection.
            OnLayoutPropertiesValuesChanged();

            break;
        }
      }
    }
    /// <summary>
    /// Refreshes group choices from the currently selected layout; with no selection, null is
    /// passed to GetLayoutGroups.
    /// </summary>
    private void OnLayoutPropertiesValuesChanged()
    {
      if (_isDestroyed)
        return;

      var rdmLayouts = GetProperty<GuidDescriptionPair, GuidDescriptionPair>(WellKnownBlockProperties.LayoutProperty) as ObjectChoiceProperty<GuidDescriptionPair>;
      var selectedLayout = GetSelectedLayout(rdmLayouts);
      var layoutGroups = this.GetProperty<GuidDescriptionPair, GuidDescriptionPair>(WellKnownBlockProperties.LayoutGroupProperty) as ObjectChoiceProperty<GuidDescriptionPair>;

      layoutGroups?.SetAvailableValues(WellKnownBlockProperties.GetLayoutGroups(selectedLayout));
    }
    /// <summary>
    /// Builds the full property list: constant properties, then the selectors of the current mode,
    /// then every variable group in index order.
    /// </summary>
    private List<IDesignTimeBlockProperty> GetAllProperties()
    {
      var properties = new List<IDesignTimeBlockProperty>();
      properties.AddRange(_constantProperties);

      // After destruction only the constant properties are returned.
      if (_isDestroyed)
        return properties;

      var targetType = GetProperty<RdmObserverBlockTarget, RdmObserverBlockTarget>(WellKnownBlockProperties.PropertyTarget);

      // Without a target property, neither selectors nor variable groups are added.
      if (targetType != null)
      {
        switch (targetType.Value)
        {
          case RdmObserverBlockTarget.SingleDevice:
            // Reuses the existing selector when there is one, so its value survives rebuilds;
            // otherwise a new instance is created from the descriptor.
            var singleDeviceProperty = GetProperty<string, string>(WellKnownBlockProperties.PropertyTargetRdmDevice) as StringChoiceProperty ??
                                       WellKnownBlockProperties.PropertyTargetRdmDevice.CreateDesignTimeInstance(this) as StringChoiceProperty;
            if (singleDeviceProperty != null)
            {
              singleDeviceProperty.CanEditText = true;
              singleDeviceProperty.CanUnsetValue = false;
              singleDeviceProperty.SetAvailableValues(RdmSubDeviceHelper.GetDisplaySubDevices(RdmModelManager));

              properties.Add(singleDeviceProperty);
            }
            break;

          case RdmObserverBlockTarget.LayoutGroup:
            // LayoutGroup mode adds a layout selector and a group selector, and the group choices
            // follow the layout just selected.
            var layoutSelectionProperty = GetProperty<GuidDescriptionPair, GuidDescriptionPair>(WellKnownBlockProperties.LayoutProperty) as ObjectChoiceProperty<GuidDescriptionPair> ??
                                          WellKnownBlockProperties.LayoutProperty.CreateDesignTimeInstance(this) as ObjectChoiceProperty<GuidDescriptionPair>;
            if (layoutSelectionProperty != null)
            {
              layoutSelectionProperty.CanUnsetValue = false;
              layoutSelectionProperty.SetAvailableValues(WellKnownBlockProperties.GetLayouts(_layoutModel));

              properties.Add(layoutSelectionProperty);
            }

            var layoutGroupSelectionProperty = GetProperty<GuidDescriptionPair, GuidDescriptionPair>(WellKnownBlockProperties.LayoutGroupProperty) as ObjectChoiceProperty<GuidDescriptionPair> ??
                                               WellKnownBlockProperties.LayoutGroupProperty.CreateDesignTimeInstance(this) as ObjectChoiceProperty<GuidDescriptionPair>;
            if (layoutGroupSelectionProperty != null)
            {
              layoutGroupSelectionProperty.CanUnsetValue = false;
              layoutGroupSelectionProperty.SetAvailableValues(WellKnownBlockProperties.GetLayoutGroups(GetSelectedLayout(layoutSelectionProperty)));

              properties.Add(layoutGroupSelectionProperty);
            }
            break;
        }

        // Any mode adds no selector but still contributes its variable groups here.
        for (var i = 0; i < _variablePropertyGroups.Count; i++)
        {
          properties.AddRange(_variablePropertyGroups[i]);
        }
      }

      return properties;
    }
    /// <summary>
    /// Subscribes the rename handler for each layout and for its groups of a supported function
    /// class.
    /// </summary>
    private void OnLayoutModelChanged(IEnumerable<Layout> layouts)
    {
      foreach (var layout in layouts)
      {
        layout.NameChanged += Layout_NameChanged;
        OnGroupLayoutChanged(layout.Groups);
      }
    }
    /// <summary>
    /// Reverse of OnLayoutModelChanged, used on removal and destruction.
    /// </summary>
    private void LayoutGroupsListChanged(IEnumerable<Layout> layouts)
    {
      foreach (var layout in layouts)
      {
        layout.NameChanged -= Layout_NameChanged;
        LayoutGroupsListChanged(layout.Groups);
      }
    }
    /// <summary>
    /// Only groups of a supported class are unsubscribed, mirroring OnGroupLayoutChanged.
    /// </summary>
    private void LayoutGroupsListChanged(IEnumerable<LayoutGroup> layouts)
    {
      foreach (var layout in layouts)
      {
        if (_supportedLayoutGroupTypes.Cast<IDeviceFunctionClass>().Contains(layout.FunctionClass))
        {
          layout.NameChanged -= LayoutGroup_NameChanged;
        }
      }
    }
    /// <summary>
    /// Filters by the static class set, so groups of other function classes get no rename handler.
    /// </summary>
    private void OnGroupLayoutChanged(IEnumerable<LayoutGroup> layouts)
    {
      foreach (var layout in layouts)
      {
        if (_supportedLayoutGroupTypes.Cast<IDeviceFunctionClass>().Contains(layout.FunctionClass))
        {
          layout.NameChanged += LayoutGroup_NameChanged;
        }
      }
    }
    /// <summary>
    /// Returns null when the selector is null or its id matches no layout in the model.
    /// </summary>
    private Layout GetSelectedLayout(ObjectChoiceProperty<GuidDescriptionPair> layout)
    {
      Layout rdmLayout = null;

      if (layout != null)
      {
        rdmLayout = _layoutModel.GetLayout(layout.Value.Id);
      }

      return rdmLayout;
    }
  }
}
