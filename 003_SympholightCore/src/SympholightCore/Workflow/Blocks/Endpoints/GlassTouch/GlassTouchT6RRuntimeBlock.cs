namespace SympholightCore.Workflow.Blocks.Endpoints.GlassTouch;

using System;
using System.Collections.Generic;
#if ORIGINAL_SCRIPTING
using SympholightCore.Scripting;
#else
using SympholightCore.Common.Scripting;
#endif
using SympholightCore.Workflow.Blocks.Endpoints.Engine;
using SympholightCore.Workflow.Blocks.Endpoints.Model;
using SympholightCore.Workflow.Engine;

internal sealed class GlassTouchT6RRuntimeBlock(ScriptEngine scriptEngine,
                                     RuntimeWorkflowModel model) :
  GlassTouchInfraredRuntimeBlock(model,
                                   scriptEngine)
{
  private readonly Dictionary<string, InfraredRuntimePort> _infraredPorts = [];
  private readonly RuntimeBlockProperty<bool> _configurationMode;
  private Torverex.Devices.Contracts.Internal.Interfaces.EBus.IEBusEndpoint _endpoint;
  private readonly GlassTouchInfraredDesignTimeBlock _designTimeBlock;

  public event EventHandler<InfraredReceivedEventArgs> InfraredCommandReceived;

  protected override void OnDestroy()
  {
    base.OnDestroy();

    if (_designTimeBlock != null)
    {
      InfraredCommandReceived -= _designTimeBlock.InfraredCommandReceivedInConfigurationModeHandler;
    }

    UnsubscribeInfrared(_endpoint);
  }

  protected override bool RunInternal(object initiator,
                                      object initiatorDescriptor,
                                      RuntimePort remoteInitiator,
                                      out List<RuntimeBlock> waitingForBlocks,
                                      ref bool blockRequestedReschedule)
  {
    waitingForBlocks = null;

    return false;
  }

  protected override void OnLiveDeviceChanged(Torverex.Devices.Contracts.Internal.DeviceManagement.ILiveDevice previousDevice,
                                              Torverex.Devices.Contracts.Internal.DeviceManagement.ILiveDevice device)
  {
    base.OnLiveDeviceChanged(previousDevice,
                             device);

    UnsubscribeInfrared(_endpoint);

    _endpoint = device as Torverex.Devices.Contracts.Internal.Interfaces.EBus.IEBusEndpoint;

    SubscribeInfrared(_endpoint);
  }

  protected override void OnTargetIdChanged(string newTargetId,
                                            string oldTargetId)
  {
    UnsubscribeInfrared(_endpoint);

    base.OnTargetIdChanged(newTargetId,
                           oldTargetId);

    _endpoint = ManagedDevice?.LiveDevice as Torverex.Devices.Contracts.Internal.Interfaces.EBus.IEBusEndpoint;

    SubscribeInfrared(_endpoint);
  }

  protected override void OnIsTargetValidChanged(bool isTargetValid)
  {
    base.OnIsTargetValidChanged(isTargetValid);

    if (isTargetValid)
    {
      _endpoint = ManagedDevice?.LiveDevice as Torverex.Devices.Contracts.Internal.Interfaces.EBus.IEBusEndpoint;

      SubscribeInfrared(_endpoint);
    }
    else
    {
      UnsubscribeInfrared(_endpoint);

      _endpoint = null;
    }
  }

  protected override void OnPortCreated(RuntimePort port)
  {
    base.OnPortCreated(port);

    if (port is InfraredRuntimePort glassTouchPort)
    {
      _infraredPorts[glassTouchPort.Identifier] = glassTouchPort;
    }
  }

  protected override void OnPortRemoved(RuntimePort port)
  {
    base.OnPortRemoved(port);

    if (port is InfraredRuntimePort glassTouchPort)
    {
      _infraredPorts.Remove(glassTouchPort.Identifier);
    }
  }

  private void OnInfraredReceived(object sender, Torverex.Devices.Contracts.Internal.Interfaces.EBus.EBusEndpointEventArgs e)
  {
    if (Enabled == true)
    {
      var command = new InfraredCommand(e.Data);

      if (_configurationMode?.Value != true)
      {
        string irCodeReceivedIdentifier = GlassTouchInfraredBlock.GetIrCodeReceivedIdentifier(command.DeviceCode,
                                                                                              command.Command);

        if (_infraredPorts.TryGetValue(irCodeReceivedIdentifier, out var glassTouchPort))
        {
          glassTouchPort.InfraredCommandReceived();
        }
      }
      else
      {
        InfraredCommandReceived?.Invoke(this,
                                        new InfraredReceivedEventArgs(command));
      }
    }
  }

  private void SubscribeInfrared(Torverex.Devices.Contracts.Internal.Interfaces.EBus.IEBusEndpoint device)
  {
    UnsubscribeInfrared(device);

    if (_endpoint != null)
    {
      device.InfraredReceived += OnInfraredReceived;
    }
  }

  private void UnsubscribeInfrared(Torverex.Devices.Contracts.Internal.Interfaces.EBus.IEBusEndpoint device)
  {
    if (_endpoint != null)
    {
      device.InfraredReceived -= OnInfraredReceived;
    }
  }
}
