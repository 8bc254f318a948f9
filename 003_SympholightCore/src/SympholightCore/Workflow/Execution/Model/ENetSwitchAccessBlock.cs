namespace SympholightCore.Workflow.Execution.Model
{
  using System;
  using System.Globalization;
  using Torverex.Common;
  using Torverex.Contracts.Internal.Common;
  using Torverex.Contracts.Internal.Devices;
  using Torverex.Devices.Contracts.Internal.DeviceManagement;
  using Torverex.Devices.Contracts.Internal.Interfaces;
  using Torverex.Devices.Contracts.Internal.Interfaces.Protocols.ENet.Management;
  using Torverex.Devices.ENet.Protocol;
  using Torverex.Devices.ENet.Protocol.ConfigurationProperties;
  using SympholightCore.Cache.DeviceAccessBlock;
  using SympholightCore.Workflow.Engine;
  using SympholightCore.Workflow.Execution.Engine;
  using SympholightCore.Workflow.Model;

  /// <summary>
  /// Defines the <see cref="ENetSwitchAccessBlock" />.
  /// </summary>
  internal sealed class ENetSwitchAccessBlock : ManagedDeviceAccessBlock
  {
    /// <summary>
    /// Persists the last published configuration values per block, so outputs can be restored on
    /// restart before the device reports.
    /// </summary>
    private readonly DeviceAccessBlockEditableCache m_DeviceCache;

    private IDeviceConfiguration m_DeviceConfiguration;

    /// <summary>
    /// Initializes a new instance of the <see cref="ENetSwitchAccessBlock" /> class.
    /// </summary>
    /// <param name="model">Owning runtime data model.</param>
    /// <param name="initializer">Object that initializes this runtime block.</param>
    /// <param name="manager">System's device manager.</param>
    /// <param name="uniqueId">The unique ID that identifies this block.</param>
    /// <param name="descriptor">Custom descriptor for this block.</param>
    /// <param name="scheduleMode">The schedule mode for this block.</param>
    /// <param name="serializationId">The ID of the block used for identification when de-/serializing.</param>
    /// <param name="targetDeviceId">The device ID of the target device for the device access block.</param>
    /// <param name="deviceCache">Cache for the device access block.</param>
    public ENetSwitchAccessBlock(
      RuntimeWorkflowModel model,
      INotifyInitialized initializer,
      IDevicesManager manager,
      Guid uniqueId,
      object descriptor,
      WorkflowScheduleModes scheduleMode,
      Guid serializationId,
      Guid targetDeviceId,
      DeviceAccessBlockEditableCache deviceCache)
      : base(model, initializer, ENetSwitchBlockDescriptor.Logger, manager, uniqueId, descriptor, scheduleMode, serializationId, targetDeviceId)
    {
      this.m_DeviceCache = deviceCache;

      this.UpdateSource();
    }

    /// <summary>
    /// 	Attempts to run this block, optionally using additional initiator data.
    /// </summary>
    /// <param name="initiator">Object that requested that this block is run.</param>
    /// <param name="initiatorDescriptor">Additional data used to aid in determining when to run this block.</param>
    /// <param name="remoteInitiator">Runtime port from a different data layer that requested this block be run.</param>
    /// <param name="waitingForBlocks">Used to receive information on what blocks this block tried to run.</param> 
    /// <param name="blockRequestedReschedule">Used to allow this block to schedule itself during an early run attempt.</param>
    /// <returns>true if successful.</returns>
    protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out System.Collections.Generic.List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
    {
      bool executionResult = false;

      waitingForBlocks = null;
      // Any trigger event counts as a successful run. Only the reset trigger acts, and it does
      // nothing when the live device is not a managed interface.
      if (initiator is PortEvent triggerEvent)
      {
        if (triggerEvent.PortDescriptor == ENetSwitchBlockDescriptor.ResetTriggerEvent)
        {
          IManagedENetInterface managedDevice = this.TargetDevice?.LiveDevice as IManagedENetInterface;

          managedDevice?.ResetDevice();
        }

        executionResult = true;
      }
      else if (initiatorDescriptor == LiveDeviceChangedEvent || initiatorDescriptor == LiveDeviceStateChangedEvent)
      {
        executionResult = true;
      }

      return executionResult;
    }

    /// <summary>
    /// 	Called when a live device change event has been fired on this block.
    /// </summary>
    /// <param name="oldDevice">Live device that was used.</param>
    /// <param name="newDevice">Live device that is now being used.</param>
    protected override void OnLiveDeviceChanged(ILiveDevice oldDevice, ILiveDevice newDevice)
    {
      base.OnLiveDeviceChanged(oldDevice, newDevice);

      // The cache is discarded only when swapping between two different devices, so a device
      // dropping out or appearing keeps cached values.
      if (oldDevice != null && newDevice != null && oldDevice != newDevice)
      {
        this.m_DeviceCache.RemoveDataCacheElement(this.Id);
      }

      this.UpdateSource();
    }

    /// <summary>
    /// Is called when the block has been initialized.
    /// </summary>
    protected override void OnInitialized()
    {
      base.OnInitialized();

      // Transfer data cache information to output ports
      this.LoadCachedOutputPortData();

      // on first start prepare and send device configuration to config ports
      if (this.m_DeviceConfiguration != null)
      {
        this.WriteAllConfigurationPropertiesState(this.m_DeviceConfiguration);
      }
    }

    /// <summary>
    /// Invoked when Enabled property is changed.
    /// </summary>
    /// <param name="newEnabledState">New Enabled property value.</param>
    protected override void OnEnabledChanged(bool newEnabledState)
    {
      base.OnEnabledChanged(newEnabledState);

      if (newEnabledState)
      {
        IDeviceConfiguration deviceConfiguration = this.m_DeviceConfiguration;
        if (deviceConfiguration == null)
        {
          return;
        }

        this.WriteAllConfigurationPropertiesState(deviceConfiguration);
      }
    }

    /// <summary>
    /// Unsubscribes from the old configuration before replacing it, so a device change never leaves
    /// two Changed handlers attached.
    /// </summary>
    private void UpdateSource()
    {
      if (this.m_DeviceConfiguration != null)
      {
        this.m_DeviceConfiguration.Changed -= this.DeviceConfiguration_Changed;
      }

      this.m_DeviceConfiguration = this.TargetDevice?.LiveDevice?.DeviceConfiguration;

      if (this.m_DeviceConfiguration != null)
      {
        this.WriteAllConfigurationPropertiesState(this.m_DeviceConfiguration);

        // attach event
        this.m_DeviceConfiguration.Changed += this.DeviceConfiguration_Changed;
      }
    }

    private void WriteAllConfigurationPropertiesState(IDeviceConfiguration deviceConfiguration)
    {
      foreach (PropertyDescriptorBase propertyDescriptor in deviceConfiguration.GetProperties())
      {
        this.WriteConfigurationPropertyState(deviceConfiguration, propertyDescriptor);
      }

      // The cache is written to disk once after a full pass. Single-property changes only update
      // the in-memory cache.
      this.m_DeviceCache.WriteToDisk();
    }

    private void DeviceConfiguration_Changed(object sender, ValueEventArgs<PropertyDescriptorBase> e)
    {
      this.WriteConfigurationPropertyState((IDeviceConfiguration)sender, e.Value);
    }

    private void WriteConfigurationPropertyState(IDeviceConfiguration configuration, PropertyDescriptorBase changedProperty)
    {
      // While disabled, neither ports nor cache are updated. Enabling republishes the full
      // configuration.
      if (!this.Enabled)
      {
        return;
      }

      // The port name is the configuration-port prefix plus the property identifier without the
      // resource URI authority. The cache key keeps the full identifier, and loading strips it the
      // same way.
      string identifierToBeTested = OutputPortSymbolCollection.ConfigurationPort + changedProperty.Identifier.Replace(Symbols.ResourceUriAuthority, string.Empty);
      RuntimePort port = this.GetPort(identifierToBeTested);
      PropertyAccessorBase accessor = configuration.GetProperty(changedProperty);

      // Properties with no matching port, or with a port of another type, are skipped and not
      // cached.
      switch (port)
      {
        case RuntimeDataPort<long> outputPortLong:
          outputPortLong.SetValueFromOwner(this, accessor.ToInt64());

          // Store value finally as string in data cache
          this.m_DeviceCache.UpdateDataCacheElement(this.Id, changedProperty.Identifier, accessor.ToInt64().ToString(CultureInfo.InvariantCulture));
          break;
        case RuntimeDataPort<double> outputPortDouble:
          object value = accessor.GetValue();

          double convertedValue;
          switch (value)
          {
            case ENetTemperature temperature:
              convertedValue = temperature.ToDouble();
              break;
            case ENetECubeSensorValue sensorValue:
              convertedValue = sensorValue.ToDouble();
              break;
            default:
              convertedValue = accessor.ToDouble();
              break;
          }

          outputPortDouble.SetValueFromOwner(this, convertedValue);

          // Store value finally as string in data cache
          this.m_DeviceCache.UpdateDataCacheElement(this.Id, changedProperty.Identifier, convertedValue.ToString(CultureInfo.InvariantCulture));
          break;
        case RuntimeDataPort<bool> outputPortBoolean:
          outputPortBoolean.SetValueFromOwner(this, accessor.ToBool());

          // Store value finally as string in data cache
          this.m_DeviceCache.UpdateDataCacheElement(this.Id, changedProperty.Identifier, accessor.ToBool().ToString(CultureInfo.InvariantCulture));
          break;
        case RuntimeDataPort<string> outputPortString:
          outputPortString.SetValueFromOwner(this, accessor.ToString());

          // Store value finally as string in data cache
          this.m_DeviceCache.UpdateDataCacheElement(this.Id, changedProperty.Identifier, accessor.ToString());
          break;
      }
    }

    private void LoadCachedOutputPortData()
    {
      if (!this.Enabled)
      {
        return;
      }

      // Cached strings were written with invariant culture. Entries that no longer parse for the
      // port's type are skipped silently.
      var storedValues = this.m_DeviceCache.GetDataCacheContent(this.Id);

      // if no data is stored for this block return
      if (storedValues == null)
      {
        return;
      }

      foreach (var storedValue in storedValues)
      {
        string identifierToBeTested = OutputPortSymbolCollection.ConfigurationPort + storedValue.Key.Replace(Symbols.ResourceUriAuthority, string.Empty);

        RuntimePort port = this.GetPort(identifierToBeTested);

        switch (port)
        {
          case RuntimeDataPort<long> outputPortLong:
            {
              if (!long.TryParse(storedValue.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var result))
              {
                break;
              }

              // Initially set value as static rest
              outputPortLong.SetValueFromOwner(this, result);
              break;
            }

          case RuntimeDataPort<double> outputPortDouble:
            {
              if (!double.TryParse(storedValue.Value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var result))
              {
                break;
              }

              // Initially set value as static rest
              outputPortDouble.SetValueFromOwner(this, result);
              break;
            }

          case RuntimeDataPort<bool> outputPortBoolean:
            {
              if (!bool.TryParse(storedValue.Value, out var result))
              {
                break;
              }

              // Initially set value as static rest
              outputPortBoolean.SetValueFromOwner(this, result);
              break;
            }

          case RuntimeDataPort<string> outputPortString:
            {
              // Initially set value as static rest
              outputPortString.SetValueFromOwner(this, storedValue.Value);
              break;
            }
        }
      }
    }
  }
}
