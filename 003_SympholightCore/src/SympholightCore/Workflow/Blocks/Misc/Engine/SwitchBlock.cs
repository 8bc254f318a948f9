/*
 * Routes a string input to named case outputs. When the input equals a case name, that case's
 * boolean ports become true and the default and all other case booleans become false, then the
 * case's event ports fire. Otherwise all case booleans go false, and unless the value is in the
 * ignored list, the default boolean turns true and the default event fires. OnPortCreated and
 * OnPortRemoved keep the case collections in step with the ports. Changes to the separator or
 * ignored-cases properties rebuild the ignored list and re-evaluate the current input.
 */
using System;
using System.Collections.Generic;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
namespace SympholightCore.Workflow.Blocks.Misc.Engine
{
  sealed partial class SwitchBlock:RuntimeBlock
  {
    /// <summary>
    /// Maps a case name to all of its ports. A case can hold boolean and event ports together, and
    /// its entry is dropped once the list is empty.
    /// </summary>
    private readonly Dictionary<string,List<RuntimePort>> casePorts=new Dictionary<string,List<RuntimePort>>();
    /// <summary>
    /// Holds every boolean case port across all cases, so a match can clear the ports of the other
    /// cases.
    /// </summary>
    private readonly List<RuntimeDataPort<bool>> caseBooleanPorts=new List<RuntimeDataPort<bool>>();
    /// <summary>
    /// Filled only by the parameterless EvalSwitch, which the property hooks call. The no-match
    /// path of EvalSwitch(string) reads it.
    /// </summary>
    private List<string> ignoredCases;
    private RuntimeDataPort<bool> defaultBooleanPort;
    private IRuntimeEventPort defaultEventPort;
    public SwitchBlock(RuntimeWorkflowModel owner,INotifyInitialized notifyInitializedOwner,Guid instanceId,object instanceData,WorkflowScheduleModes scheduleMode,Guid metadataObjectInstanceId,string identifier=null)
      :base(owner,notifyInitializedOwner,SwitchCaseBlock.Type,instanceId,instanceData,scheduleMode,metadataObjectInstanceId,identifier)
    {
      // The default ports are looked up now, and replaced or cleared when those ports are created
      // or removed later.
      defaultBooleanPort=GetPort<bool,bool>(SwitchCaseBlock.DefaultBooleanPort);
      defaultEventPort=GetPort(SwitchCaseBlock.DefaultEventPort) as IRuntimeEventPort;
    }

    protected override bool RunInternal(object initiator,object initiatorDescriptor,RuntimePort remoteInitiator,out List<RuntimeBlock> waitingForBlocks,ref bool blockRequestedReschedule)
    {
      waitingForBlocks=null;
      // Only a run started by the input port evaluates. If reading the value reports blocks to
      // wait for, evaluation is skipped and waitingForBlocks is passed back. The method returns
      // true in every case.
      if(initiatorDescriptor==SwitchCaseBlock.InputPort)
      {
        string switchValue=GetValue<string,string>(SwitchCaseBlock.InputPort,out waitingForBlocks);
        if(waitingForBlocks==null)
        {
          EvalSwitch(switchValue);
        }
      }

      return true;
    }

    protected override void OnPropertyChanged(RuntimeBlockProperty property)
    {
      base.OnPropertyChanged(property);
      if(property.Descriptor.Equals(SwitchCaseBlock.Seperator)||property.Descriptor.Equals(SwitchCaseBlock.IgnoredCases))
      {
        EvalSwitch();
      }
    }

    protected override void OnPropertyCreated(RuntimeBlockProperty property)
    {
      base.OnPropertyCreated(property);
      if(property.Descriptor.Equals(SwitchCaseBlock.Seperator)||property.Descriptor.Equals(SwitchCaseBlock.IgnoredCases))
      {
        EvalSwitch();
      }
    }

    protected override void OnPortCreated(RuntimePort port)
    {
      base.OnPortCreated(port);
      if(port.Identifier==SwitchCaseBlock.DefaultBooleanPort.Identifier)
      {
        defaultBooleanPort=(RuntimeDataPort<bool>)port;
      }
      else if(port.Identifier==SwitchCaseBlock.DefaultEventPort.Identifier)
      {
        defaultEventPort=(IRuntimeEventPort)port;
      }
      else if(SwitchCaseBlock.IsCasePort(port.Identifier,out string caseName))
      {
        // Ports whose identifier IsCasePort maps to a case name are grouped under that name; a
        // case can collect several ports.
        if(!casePorts.ContainsKey(caseName)) casePorts[caseName]=new List<RuntimePort>();
        casePorts[caseName].Add(port);
        if(port is RuntimeDataPort<bool> booleanPort)
        {
          caseBooleanPorts.Add(booleanPort);
        }
      }
    }

    protected override void OnPortRemoved(RuntimePort port)
    {
      base.OnPortRemoved(port);
      if(port.Identifier==SwitchCaseBlock.DefaultBooleanPort.Identifier)
      {
        defaultBooleanPort=null;
      }
      else if(port.Identifier==SwitchCaseBlock.DefaultEventPort.Identifier)
      {
        defaultEventPort=null;
      }
      else if(SwitchCaseBlock.IsCasePort(port.Identifier,out string caseName))
      {
        // Mirrors creation, so a case whose last port is removed no longer matches any input.
        if(casePorts.TryGetValue(caseName,out var list))
        {
          list.Remove(port);
          if(list.Count==0)
          {
            casePorts.Remove(caseName);
          }
        }

        if(port is RuntimeDataPort<bool> booleanPort)
        {
          caseBooleanPorts.Remove(booleanPort);
        }
      }
    }

    /// <summary>
    /// Reads the ignored cases again (the IgnoredCases text split at the separator, as the design
    /// block stores them) and evaluates the current input with them.
    /// </summary>
    private void EvalSwitch()
    {
      string ignored=GetProperty(SwitchCaseBlock.IgnoredCases)?.GetValue() as string;
      string seperator=GetProperty(SwitchCaseBlock.Seperator)?.GetValue() as string;
      // Without a separator, the whole text is one ignored case. With one, StringSplitOptions.None
      // keeps empty pieces, so a;;b split on ; gives a, an empty string and b.
      ignoredCases=string.IsNullOrEmpty(ignored)?new List<string>():new List<string>(string.IsNullOrEmpty(seperator)?new[]{ignored}:ignored.Split(new[]{seperator},StringSplitOptions.None));
      // Re-evaluates with the input port's current value without asking upstream blocks. A missing
      // port gives null, which EvalSwitch ignores.
      EvalSwitch((GetPort(SwitchCaseBlock.InputPort.Identifier) as RuntimeDataPort<string>)?.CurrentValue);
    }

    private void EvalSwitch(string switchValue)
    {
      // A null or empty input changes no port.
      if(!string.IsNullOrEmpty(switchValue))
      {
        if(casePorts.TryGetValue(switchValue,out var list))
        {
          // Every boolean port gets its new value before any case event fires.
          defaultBooleanPort?.SetValueFromOwner(this,false);
          // Starts from all case booleans and removes the matched ones, so whatever remains is set
          // to false.
          HashSet<RuntimeDataPort<bool>> unsetPorts=new HashSet<RuntimeDataPort<bool>>(caseBooleanPorts);
          foreach(RuntimePort item in list)
          {
            if(item is RuntimeDataPort<bool> booleanPort)
            {
              unsetPorts.Remove(booleanPort);
              booleanPort.SetValueFromOwner(this,true);
            }
          }

          foreach(RuntimeDataPort<bool> item2 in unsetPorts)
          {
            item2.SetValueFromOwner(this,false);
          }

          foreach(RuntimePort item in list)
          {
            (item as IRuntimeEventPort)?.TriggerEvent();
          }
        }
        else
        {
          defaultBooleanPort?.SetValueFromOwner(this,false);
          foreach(RuntimeDataPort<bool> booleanPort in caseBooleanPorts)
          {
            booleanPort.SetValueFromOwner(this,false);
          }

          // An ignored value leaves every output false and fires nothing. The ignored list matters
          // only here, because a matching case always wins.
          if(!ignoredCases.Contains(switchValue))
          {
            defaultBooleanPort?.SetValueFromOwner(this,true); 
            defaultEventPort?.TriggerEvent();
          }
        }
      }
    }
  }
}
