/*
 * A design-time RDM block that lets the user pick a target (all controllers, one controller's
 * ports, or a single port) and then fills drop-downs for controller, port and device id. All
 * blocks share a static registry of live instances and a static cache of RDM-capable controllers.
 * The block that the registry yields first fills the cache and keeps it current from system device
 * events, then pushes the controller list into every block. Each block rebuilds its own property
 * list from a snapshot of its base properties whenever target, controller or port changes. It
 * refreshes its device id list when an RDM device is discovered or a topology element is removed
 * inside its target.
 */
using Torverex.Base.Data;
using Torverex.Contracts.Internal.Threading;
using Torverex.Base.Utils;
using Torverex.Devices.Configuration;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.Devices.Contracts.Internal.Configuration;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using Torverex.Devices.Interfaces.Dmx;
using Torverex.Devices.Interfaces.Dmx.Topology;
using Torverex.Devices.Interfaces.Rdm;
using Torverex.Devices.Rdm.Logic.Args;
using Torverex.Devices.Rdm.Model;
using Torverex.Devices.Rdm.Model.RunTimeModel;
using SympholightCore.Workflow.Blocks.Rdm.Model;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using System;
using System.Collections.Generic;
using System.Linq;

namespace A
{
  internal sealed class RdmReceiverDesignTimeBlock : TriggerPortDesignTimeBlock
  {
    /// <summary>
    /// Every live block, added in the constructor and removed in OnDestroy. The block enumerated
    /// first acts as the owner of the shared controller cache.
    /// </summary>
    private static readonly HashSet<RdmReceiverDesignTimeBlock> Instances = new HashSet<RdmReceiverDesignTimeBlock>();
    private readonly SympholightRdmManager rdmManager;
    private readonly WorkflowModelReferenceObserver systemModelProvider;
    private readonly ISynchronizationTarget synchronizationTarget;
    /// <summary>
    /// Snapshot of the properties that the base constructor created. BuildProperties starts from
    /// it, so controller and port drop-downs from an earlier build do not pile up.
    /// </summary>
    private readonly List<IDesignTimeBlockProperty> baseProperties;
    private readonly SystemModel systemModel;
    /// <summary>
    /// Set while BuildProperties refreshes the port drop-down. If the port's value is set during
    /// that refresh and this raises OnPropertyChanged, OnPortChanged sees the flag and skips a
    /// second, nested rebuild.
    /// </summary>
    private bool isUpdatingPortProperty;
    /// <summary>
    /// Cache of RDM-capable controllers, keyed by device id, shared by all blocks. Cleared when the
    /// last block is destroyed.
    /// </summary>
    private static readonly Dictionary<Guid, GuidDescriptionPair> RdmControllers = new Dictionary<Guid, GuidDescriptionPair>();

    public RdmReceiverDesignTimeBlock(
      IDesignTimeWorkflowModel owner,
      double posX,
      double posY,
      Guid tabView,
      Guid blockId,
      WorkflowScheduleModes scheduleMode,
      Guid scheduleInstance,
      SympholightRdmManager rdmManager,
      WorkflowModelReferenceObserver systemModelProvider,
      ISynchronizationTarget synchronizationTarget)
      : base(owner, RdmSenderBlockType.BlockType, posX, posY, tabView, blockId, scheduleMode, scheduleInstance, "RdmSenderBlock")
    {
      Instances.Add(this);
      this.rdmManager = rdmManager;
      this.systemModelProvider = systemModelProvider;
      this.synchronizationTarget = synchronizationTarget;
      // A direct cast, so a model of any other type throws InvalidCastException here.
      this.systemModel = (SystemModel) systemModelProvider.Model;
      // Must be taken before SetProperties below replaces the property list.
      this.baseProperties = new List<IDesignTimeBlockProperty>(this.Properties.ToList<IDesignTimeBlockProperty>());
      this.rdmManager.ModelManager.RunTimeModel.TopologyElementChanged += new EventHandler<RdmModelTopologyElementChangedEventArgs>(this.OnTopologyElementChanged);
      this.rdmManager.RdmDeviceDiscoveryEvent += new EventHandler<RdmDeviceDiscoveryEventArgs>(this.OnRdmDeviceDiscovery);
      systemModelProvider.DevicesChanged += new EventHandler<ListChangedEventArgs<ISystemDevice>>(this.OnDevicesChanged);
      systemModelProvider.DeviceDetailsChanged += new EventHandler<AssetNameChangedEventArgs>(this.OnDeviceRenamed);
      this.SetPropertyValue<bool, bool>(TriggerPortDescriptors.UseOuterPort, true);
      // The cache is filled only once, by the block the registry yields first. When the cache
      // already exists, a later block only reads it.
      if (Instances.First<RdmReceiverDesignTimeBlock>() == this)
      {
        foreach (ISystemDevice device in this.systemModel.Devices)
        {
          if (IsRdmController(device))
            RdmControllers[device.ID] = new GuidDescriptionPair(device.ID, device.Name);
        }
        this.UpdateDeviceList();
      }
      // Builds the initial drop-downs for the current target.
      this.SetProperties(this.BuildProperties());
    }

    protected override void OnPropertyChanged(IDesignTimeBlockProperty property)
    {
      base.OnPropertyChanged(property);
      // Dispatches on the descriptor itself for the target and on the identifier for controller
      // and port. Any other property only gets the base handling.
      if (property.Descriptor == RdmSenderBlockType.TargetProperty)
      {
        this.OnTargetChanged(((IDesignTimeBlockProperty<RdmSenderBlockTarget>) property).Value);
      }
      else
      {
        if (property.Descriptor.Identifier == RdmSenderBlockType.ControllerProperty.Identifier)
        {
          this.OnControllerChanged((DesignTimeBlockProperty<GuidDescriptionPair>) property);
        }
        else
        {
          if (property.Descriptor.Identifier != RdmSenderBlockType.PortProperty.Identifier)
            return;
          this.OnPortChanged((DesignTimeBlockProperty<IndexDescriptionPair>) property);
        }
      }
    }

    protected override void OnDestroy()
    {
      base.OnDestroy();
      Instances.Remove(this);
      // The cache is static, so it outlives single blocks. It is emptied only when no block is
      // left to keep it current.
      if (Instances.Count == 0)
        RdmControllers.Clear();
      // A new delegate over the same instance and method compares equal to the one subscribed in
      // the constructor, so each of these lines detaches that handler.
      this.rdmManager.ModelManager.RunTimeModel.TopologyElementChanged -= new EventHandler<RdmModelTopologyElementChangedEventArgs>(this.OnTopologyElementChanged);
      this.rdmManager.RdmDeviceDiscoveryEvent -= new EventHandler<RdmDeviceDiscoveryEventArgs>(this.OnRdmDeviceDiscovery);
      this.systemModelProvider.DevicesChanged -= new EventHandler<ListChangedEventArgs<ISystemDevice>>(this.OnDevicesChanged);
      this.systemModelProvider.DeviceDetailsChanged -= new EventHandler<AssetNameChangedEventArgs>(this.OnDeviceRenamed);
    }

    private void OnTargetChanged(RdmSenderBlockTarget target) => this.SetProperties(this.BuildProperties());

    private void OnControllerChanged(DesignTimeBlockProperty<GuidDescriptionPair> controllerProperty)
    {
      // A null value is replaced by the first entry, which is NoControllerPair once
      // UpdateControllerValues has run. Only a non-null value rebuilds the properties.
      if (controllerProperty.Value == null)
        controllerProperty.Value = controllerProperty.AvailableValues.First<GuidDescriptionPair>();
      else
        this.SetProperties(this.BuildProperties());
    }

    private void OnPortChanged(DesignTimeBlockProperty<IndexDescriptionPair> portProperty)
    {
      // Same pattern as the controller. The rebuild is suppressed while BuildProperties itself is
      // assigning the port.
      if (portProperty.Value == null)
        portProperty.Value = portProperty.AvailableValues.First<IndexDescriptionPair>();
      else
      {
        if (this.isUpdatingPortProperty)
          return;
        this.SetProperties(this.BuildProperties());
      }
    }

    /// <summary>
    /// For AllControllers the result is just the base properties. ControllerPorts adds a controller
    /// drop-down. SinglePort adds the controller and, if a real controller is chosen, a port
    /// drop-down, and then refreshes the device ids.
    /// </summary>
    private List<IDesignTimeBlockProperty> BuildProperties()
    {
      List<IDesignTimeBlockProperty> designTimeBlockPropertyList = new List<IDesignTimeBlockProperty>();
      designTimeBlockPropertyList.AddRange(this.baseProperties);
      IDesignTimeBlockProperty<string> deviceProperty = this.GetProperty<string, string>(RdmSenderBlockType.DeviceIdProperty);
      // The device id cannot be cleared but accepts typed text, so an id that is not in the list
      // can still be entered.
      deviceProperty.CanUnsetValue = false;
      deviceProperty.CanEditText = true;
      IDesignTimeBlockProperty<RdmSenderBlockTarget> targetProperty = this.GetProperty<RdmSenderBlockTarget, RdmSenderBlockTarget>(RdmSenderBlockType.TargetProperty);
      if (targetProperty != null)
      {
        switch (targetProperty.Value)
        {
          case RdmSenderBlockTarget.ControllerPorts:
            // Reuses the existing controller property if there is one. Otherwise a fresh instance
            // is created from its descriptor.
            IDesignTimeBlockProperty controllerProperty = this.GetProperty<GuidDescriptionPair, GuidDescriptionPair>(RdmSenderBlockType.ControllerProperty) ?? RdmSenderBlockType.ControllerProperty.CreateDesignTimeInstance(this);
            if (controllerProperty is DesignTimeBlockProperty<GuidDescriptionPair> controllerDropDown)
            {
              controllerDropDown.CanUnsetValue = false;
              UpdateControllerValues(controllerDropDown);
              designTimeBlockPropertyList.Add(controllerDropDown);
            }
            break;
          case RdmSenderBlockTarget.SinglePort:
            IDesignTimeBlockProperty singlePortControllerProperty = this.GetProperty<GuidDescriptionPair, GuidDescriptionPair>(RdmSenderBlockType.ControllerProperty) ?? RdmSenderBlockType.ControllerProperty.CreateDesignTimeInstance(this);
            if (singlePortControllerProperty is DesignTimeBlockProperty<GuidDescriptionPair> singlePortControllerDropDown)
            {
              singlePortControllerDropDown.CanUnsetValue = false;
              UpdateControllerValues(singlePortControllerDropDown);
              designTimeBlockPropertyList.Add(singlePortControllerDropDown);
              // With NoControllerPair selected there are no ports to list, so the port drop-down
              // is left out entirely.
              if (singlePortControllerDropDown.Value != RdmSenderBlockType.NoControllerPair)
              {
                try
                {
                  this.isUpdatingPortProperty = true;
                  IDesignTimeBlockProperty portProperty = this.GetProperty<IndexDescriptionPair, IndexDescriptionPair>(RdmSenderBlockType.PortProperty) ?? RdmSenderBlockType.PortProperty.CreateDesignTimeInstance(this);
                  if (portProperty is DesignTimeBlockProperty<IndexDescriptionPair> portDropDown)
                  {
                    portDropDown.CanUnsetValue = false;
                    this.UpdatePortValues(portDropDown);
                    // Without a selected port the drop-down is left out, as there is nothing to offer.
                    if (portDropDown.Value != null)
                      designTimeBlockPropertyList.Add(portDropDown);
                  }
                }
                finally
                {
                  this.isUpdatingPortProperty = false;
                }
              }
              this.UpdateDeviceList();
            }
            break;
        }
      }
      return designTimeBlockPropertyList;
    }

    /// <summary>
    /// Fills the port list from the DMX outputs of the selected controller's system device. It does
    /// nothing without a controller drop-down or a port property, and it yields an empty list if
    /// the device is unknown.
    /// </summary>
    private void UpdatePortValues(DesignTimeBlockProperty<IndexDescriptionPair> portProperty)
    {
      if (!(this.GetProperty<GuidDescriptionPair, GuidDescriptionPair>(RdmSenderBlockType.ControllerProperty) is DesignTimeBlockProperty<GuidDescriptionPair> controllerProperty) || portProperty == null)
        return;
      List<IndexDescriptionPair> values = new List<IndexDescriptionPair>();
      ISystemDevice device = this.systemModel.GetDevice(controllerProperty.Value.Id);
      if (device != null)
      {
        foreach (BusInterface dmxOutput in device.FindDmxOutputs())
        {
          int dmxOutputIndex = dmxOutput.GetDmxOutputIndex();
          // Keeps indices 0 to 255 and drops the -1 result. Labels are one-based: index 0 becomes
          // "Port 1" and index 255 becomes "Port 256".
          if (dmxOutputIndex != -1 && dmxOutputIndex <= (int) byte.MaxValue)
            values.Add(new IndexDescriptionPair(dmxOutputIndex, string.Format("Port {0}", dmxOutputIndex + 1)));
        }
      }
      portProperty.UpdateAvailableValues(values);
      // An existing selection is left as it is, even if it no longer appears in the new list.
      if (portProperty.Value != null || values.Count == 0)
        return;
      // If the controller has no usable outputs, the list is empty and no port is selected.
      portProperty.Value = values.First<IndexDescriptionPair>();
    }

    /// <summary>
    /// Offers NoControllerPair followed by every cached controller.
    /// </summary>
    private static void UpdateControllerValues(DesignTimeBlockProperty<GuidDescriptionPair> controllerProperty)
    {
      if (controllerProperty == null)
        return;
      List<GuidDescriptionPair> list = RdmControllers.Values.ToList<GuidDescriptionPair>();
      list.Insert(0, RdmSenderBlockType.NoControllerPair);
      controllerProperty.UpdateAvailableValues(list);
      // A selection survives only while its id is still in the cache. For example, once the chosen
      // controller is removed from the system, the selection falls back to NoControllerPair.
      if (controllerProperty.Value != null && RdmControllers.ContainsKey(controllerProperty.Value.Id))
        return;
      controllerProperty.Value = list.First<GuidDescriptionPair>();
    }

    /// <summary>
    /// Rebuilds the device id choices. The broadcast id always comes first, followed by the ids
    /// that the target covers. An unrecognised target gets only the broadcast id.
    /// </summary>
    private void UpdateDeviceList()
    {
      IDesignTimeBlockProperty<RdmSenderBlockTarget> targetProperty = this.GetProperty<RdmSenderBlockTarget, RdmSenderBlockTarget>(RdmSenderBlockType.TargetProperty);
      if (!(this.GetProperty<string, string>(RdmSenderBlockType.DeviceIdProperty) is DesignTimeBlockProperty<string> deviceProperty) || targetProperty == null)
        return;
      List<string> stringList = new List<string>()
      {
        RdmSenderBlockType.BroadcastDeviceId.ToString()
      };
      switch (targetProperty.Value)
      {
        case RdmSenderBlockTarget.AllControllers:
          // Every known device id is used, with no controller filter.
          stringList.AddRange(RdmDeviceIdHelper.GetDeviceIds(this.rdmManager.ModelManager));
          break;
        case RdmSenderBlockTarget.ControllerPorts:
          IDesignTimeBlockProperty<GuidDescriptionPair> controllerProperty = this.GetProperty<GuidDescriptionPair, GuidDescriptionPair>(RdmSenderBlockType.ControllerProperty);
          if (controllerProperty != null)
            stringList.AddRange(RdmDeviceIdHelper.GetPortDeviceIds(this.rdmManager.ModelManager, controllerProperty.Value.Id));
          break;
        case RdmSenderBlockTarget.SinglePort:
          IDesignTimeBlockProperty<IndexDescriptionPair> portProperty = this.GetProperty<IndexDescriptionPair, IndexDescriptionPair>(RdmSenderBlockType.PortProperty);
          IDesignTimeBlockProperty<GuidDescriptionPair> portControllerProperty = this.GetProperty<GuidDescriptionPair, GuidDescriptionPair>(RdmSenderBlockType.ControllerProperty);
          // Narrows the ids to one controller's port, chosen by its index.
          if (portProperty != null && portControllerProperty != null)
            stringList.AddRange(RdmDeviceIdHelper.GetPortDeviceIds(this.rdmManager.ModelManager, portControllerProperty.Value.Id, portProperty.Value.Index));
          break;
      }
      deviceProperty.UpdateAvailableValues(stringList);
    }

    private void OnTopologyElementChanged(object sender, RdmModelTopologyElementChangedEventArgs args)
    {
      // Only removals inside this block's target trigger a refresh. The update is marshalled
      // through the synchronization target.
      if (args.EventType != RdmModelEventType.Removed || !this.IsInTarget(args.ModelElementId))
        return;
      this.synchronizationTarget.ExecuteSynchronized(new Action(this.UpdateDeviceList));
    }

    /// <summary>
    /// Decides whether an RDM element falls under the current target. AllControllers matches
    /// everything, ControllerPorts matches on controller guid, and SinglePort also needs a port id
    /// equal to the selected index. Any other target gives false.
    /// </summary>
    private bool IsInTarget(RdmModelElementId elementId)
    {
      bool flag = false;
      switch (this.GetProperty<RdmSenderBlockTarget, RdmSenderBlockTarget>(RdmSenderBlockType.TargetProperty).Value)
      {
        case RdmSenderBlockTarget.AllControllers:
          flag = true;
          break;
        case RdmSenderBlockTarget.ControllerPorts:
          IDesignTimeBlockProperty<GuidDescriptionPair> controllerProperty = this.GetProperty<GuidDescriptionPair, GuidDescriptionPair>(RdmSenderBlockType.ControllerProperty);
          if (controllerProperty != null)
            flag = elementId.ControllerGuid == controllerProperty.Value.Id;
          break;
        case RdmSenderBlockTarget.SinglePort:
          IDesignTimeBlockProperty<IndexDescriptionPair> portProperty = this.GetProperty<IndexDescriptionPair, IndexDescriptionPair>(RdmSenderBlockType.PortProperty);
          IDesignTimeBlockProperty<GuidDescriptionPair> portControllerProperty = this.GetProperty<GuidDescriptionPair, GuidDescriptionPair>(RdmSenderBlockType.ControllerProperty);
          if (portProperty != null && portControllerProperty != null)
          {
            // An element without a port id never matches a single port.
            flag = elementId.ControllerGuid == portControllerProperty.Value.Id
              && elementId.PortId.HasValue
              && (long) elementId.PortId.Value == portProperty.Value.Index;
          }
          break;
      }
      return flag;
    }

    private void OnRdmDeviceDiscovery(object sender, RdmDeviceDiscoveryEventArgs args)
    {
      // The mirror of the topology handler: only newly discovered devices inside the target
      // refresh the list.
      if (args.EventType != RdmDeviceDiscoveryEventType.Discovered || !this.IsInTarget(args.Element.RdmModelElementId))
        return;
      this.synchronizationTarget.ExecuteSynchronized(new Action(this.UpdateDeviceList));
    }

    private void OnDevicesChanged(object sender, ListChangedEventArgs<ISystemDevice> args)
    {
      // The flag is captured by the lambdas below and read once the calls return. Controller
      // drop-downs are refreshed only when it ends up true.
      bool isModified = false;
      // Only the cache owner handles list changes, so the shared cache is updated once per event
      // rather than once per block.
      if (Instances.First<RdmReceiverDesignTimeBlock>() != this)
        return;
      switch (args.Action)
      {
        case ListAction.Add:
          this.synchronizationTarget.ExecuteSynchronized((Action) (() => isModified |= AddControllers(args.NewItems)));
          break;
        case ListAction.Remove:
          this.synchronizationTarget.ExecuteSynchronized((Action) (() => isModified |= RemoveControllers(args.OldItems)));
          break;
        case ListAction.Clear:
          this.synchronizationTarget.ExecuteSynchronized((Action) (() =>
          {
            // A Clear without OldItems leaves the cache untouched.
            if (args.OldItems != null)
              isModified |= RemoveControllers(args.OldItems);
          }));
          break;
        case ListAction.Reset:
          // Reset keeps only controllers that are still in the new item list, and adds the RDM
          // controllers of that list to the cache.
          if (args.NewItems != null)
          {
            // Cached ids minus the ids in the new list. For example, cache {A, B} with new items
            // {B, C} removes A, then re-adds B and adds C if they are RDM controllers.
            HashSet<Guid> guidsToRemove = new HashSet<Guid>(RdmControllers.Keys);
            guidsToRemove.ExceptWith(args.NewItems.Select<ISystemDevice, Guid>(device => device.ID));
            this.synchronizationTarget.ExecuteSynchronized((Action) (() =>
            {
              isModified |= RemoveControllerIds(guidsToRemove);
              isModified |= AddControllers(args.NewItems);
            }));
          }
          break;
      }
      if (!isModified)
        return;
      this.UpdateAllControllerValues();
    }

    private void OnDeviceRenamed(object sender, AssetNameChangedEventArgs args)
    {
      // Only the cache owner reacts, and only for devices that are cached controllers.
      if (Instances.First<RdmReceiverDesignTimeBlock>() != this || !RdmControllers.TryGetValue(args.Id, out GuidDescriptionPair descriptionPair))
        return;
      // Updates the name on the pair taken from the cache, then refreshes every block so the
      // drop-downs show it.
      descriptionPair.Name = args.Name;
      this.UpdateAllControllerValues();
    }

    private void UpdateAllControllerValues()
    {
      // The foreach variable is fresh for each iteration, so each queued action refreshes its own
      // block's controller drop-down.
      foreach (RdmReceiverDesignTimeBlock block in Instances)
        this.synchronizationTarget.ExecuteSynchronized((Action) (() => UpdateControllerValues(block.GetProperty<GuidDescriptionPair, GuidDescriptionPair>(RdmSenderBlockType.ControllerProperty) as DesignTimeBlockProperty<GuidDescriptionPair>)));
    }

    /// <summary>
    /// An existing entry is overwritten with a fresh pair, which also refreshes its name. Returns
    /// true if any device qualifies, even one that was already cached.
    /// </summary>
    private static bool AddControllers(IList<ISystemDevice> devices)
    {
      bool flag = false;
      foreach (ISystemDevice device in devices)
      {
        if (IsRdmController(device))
        {
          RdmControllers[device.ID] = new GuidDescriptionPair(device.ID, device.Name);
          flag = true;
        }
      }
      return flag;
    }

    /// <summary>
    /// Returns true only if at least one of the ids was actually in the cache.
    /// </summary>
    private static bool RemoveControllers(IList<ISystemDevice> devices)
    {
      bool flag = false;
      foreach (ISystemDevice systemDevice in devices)
        flag |= RdmControllers.Remove(systemDevice.ID);
      return flag;
    }

    private static bool RemoveControllerIds(IEnumerable<Guid> ids)
    {
      bool flag = false;
      foreach (Guid key in ids)
        flag |= RdmControllers.Remove(key);
      return flag;
    }

    /// <summary>
    /// A device counts as an RDM controller when any of its bus interfaces is a DMX master whose
    /// RDM-enabled attribute lookup returns non-null.
    /// </summary>
    private static bool IsRdmController(ISystemDevice device)
    {
      foreach (BusInterface busInterface in device.BusInterfaces)
      {
        if (busInterface.Descriptor.Type == DmxMasterBusInterface.Type && busInterface.GetAttribute<bool>(DmxMasterBusInterface.AttributeIsRdmEnabled) != null)
          return true;
      }
      return false;
    }
  }
}
