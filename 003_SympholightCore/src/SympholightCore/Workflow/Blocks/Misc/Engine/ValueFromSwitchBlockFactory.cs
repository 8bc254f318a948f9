/*
 * A single shared factory, reachable only through Instance, that builds a ValueFromSwitchBlock for
 * the ValueFromSwitchCaseBlock type and forwards every runtime argument unchanged.
 */
using System;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
namespace SympholightCore.Workflow.Blocks.Misc.Engine
{
  sealed class ValueFromSwitchBlockFactory:RuntimeBlockFactory
  {
    private ValueFromSwitchBlockFactory()
      :base(ValueFromSwitchCaseBlock.Type)
    {
    }

    public static ValueFromSwitchBlockFactory Instance=new ValueFromSwitchBlockFactory();
    /// <summary>
    /// ValueFromSwitchBlock takes no identifier and passes null to its base itself.
    /// </summary>
    internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel owner,INotifyInitialized notifyInitializedOwner,Guid instanceId,object instanceData,WorkflowScheduleModes scheduleMode,Guid metadataObjectInstanceId)
    {
      return new ValueFromSwitchBlock(owner,notifyInitializedOwner,instanceId,instanceData,scheduleMode,metadataObjectInstanceId);
    }
  }
}
