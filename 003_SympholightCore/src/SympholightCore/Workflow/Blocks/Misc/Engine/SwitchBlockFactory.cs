/*
 * A single shared factory, reachable through Instance because the constructor is private, that
 * creates a SwitchBlock for the SwitchCaseBlock type.
 */
using System;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
namespace SympholightCore.Workflow.Blocks.Misc.Engine
{
  sealed class SwitchBlockFactory:RuntimeBlockFactory
  {
    private SwitchBlockFactory()
      :base(SwitchCaseBlock.Type)
    {
    }

    public static SwitchBlockFactory Instance=new SwitchBlockFactory();
    internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel owner,INotifyInitialized notifyInitializedOwner,Guid instanceId,object instanceData,WorkflowScheduleModes scheduleMode,Guid metadataObjectInstanceId)
    {
      // The identifier argument is left out, so the block gets the constructor's default of null.
      return new SwitchBlock(owner,notifyInitializedOwner,instanceId,instanceData,scheduleMode,metadataObjectInstanceId);
    }
  }
}
