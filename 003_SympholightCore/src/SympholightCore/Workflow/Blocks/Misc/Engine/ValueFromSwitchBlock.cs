/*
 * Passes one of two inputs to its output according to a boolean switch port. The chosen input,
 * named by GetInputIdentifier with TrueInput or FalseInput, is a port or, when no such port
 * exists, a property. A run started by the switch re-reads the chosen input. A run started by an
 * input forwards its value only if that input is the chosen one, and a property change reschedules
 * the block.
 */
using System;
using System.Collections.Generic;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
namespace SympholightCore.Workflow.Blocks.Misc.Engine
{
  sealed class ValueFromSwitchBlock:RuntimeBlock
  {
    private readonly RuntimeDataPort<bool> switchPort;
    public ValueFromSwitchBlock(RuntimeWorkflowModel owner,INotifyInitialized notifyInitializedOwner,Guid instanceId,object instanceData,WorkflowScheduleModes scheduleMode,Guid metadataObjectInstanceId)
      :base(owner,notifyInitializedOwner,ValueFromSwitchCaseBlock.Type,instanceId,instanceData,scheduleMode,metadataObjectInstanceId,null)
    {
      switchPort=GetPort<bool,bool>(ValueFromSwitchCaseBlock.InputPort1);
    }

    protected override bool RunInternal(object initiator,object initiatorDescriptor,RuntimePort remoteInitiator,out List<RuntimeBlock> waitingForBlocks,ref bool blockRequestedReschedule)
    {
      waitingForBlocks=null;
      if(initiatorDescriptor==ValueFromSwitchCaseBlock.InputPort1)
      {
        RuntimeDataPort outputPort=GetPort<object,object>(ValueFromSwitchCaseBlock.OutputPort);
        // Looks for a port first and falls back to a property with the same identifier.
        RuntimeDataPort selectedPort=(RuntimeDataPort)GetPort(ValueFromSwitchCaseBlock.GetInputIdentifier(switchPort.CurrentValue?"TrueInput":"FalseInput"));
        if(selectedPort!=null)
        {
          // When GetValue fails, the output keeps its old value, and any waitingForBlocks make the
          // run return false.
          if(selectedPort.GetValue(selectedPort,out object value,out waitingForBlocks))
          {
            outputPort.SetValueFromOwner(this,value);
          }
        }
        else
        {
          RuntimeBlockProperty selectedProperty=GetProperty(ValueFromSwitchCaseBlock.GetInputIdentifier(switchPort.CurrentValue?"TrueInput":"FalseInput"));
          if(selectedProperty!=null)
          {
            outputPort.SetValueFromOwner(this,selectedProperty.GetValue());
          }
        }
      }
      else
      {
        string activeIdentifier=ValueFromSwitchCaseBlock.GetInputIdentifier(switchPort.CurrentValue?"TrueInput":"FalseInput");
        // For a port initiator, the initiator object itself is read as the source port, and input
        // from the inactive side is ignored.
        if(initiatorDescriptor is IPortDescriptor portDescriptor)
        {
          if(portDescriptor.Identifier==activeIdentifier)
          {
            RuntimeDataPort sourcePort=(RuntimeDataPort)initiator;
            RuntimeDataPort outputPort=GetPort<object,object>(ValueFromSwitchCaseBlock.OutputPort);
            if(sourcePort.GetValue(sourcePort,out object value,out waitingForBlocks))
            {
              outputPort.SetValueFromOwner(this,value);
            }
          }
        }
        else
        {
          // A non-port initiator is matched against the block's properties by identifier, and the
          // first match is forwarded.
          for(int i=0; i<Properties.Count; i++)
          {
            RuntimeBlockProperty property=Properties[i];
            if(property.Identifier==activeIdentifier)
            {
              RuntimeDataPort outputPort=GetPort<object,object>(ValueFromSwitchCaseBlock.OutputPort);
              outputPort.SetValueFromOwner(this,property.Value);
              break;
            }
          }
        }
      }

      // True unless some read reported blocks to wait for.
      return waitingForBlocks==null;
    }

    protected override void OnPropertyChanged(RuntimeBlockProperty property)
    {
      base.OnPropertyChanged(property);
      Owner.ScheduleBlock(this);
    }
  }
}
