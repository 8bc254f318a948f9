/*
 * Creates RectStateEngine instances for rect-state blocks, handing each one the shared runtime
 * content and the TargetId that the design-time model holds for that block id.
 */
using System;
using Torverex.Content.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.SkdGeneric.ActionPad
{
  internal sealed class RectStateEngineFactory : RuntimeBlockFactory
  {
    private readonly RuntimeContent mRuntimeContent;
    private readonly IDesignTimeWorkflowModel mDesignTimeWorkflowModel;

    public RectStateEngineFactory(RuntimeContent runtimeContent, IDesignTimeWorkflowModel designTimeWorkflowModel)
      : base(RectStateBlockDescriptor.Instance)
    {
      this.mRuntimeContent = runtimeContent;
      this.mDesignTimeWorkflowModel = designTimeWorkflowModel;
    }

    /// <summary>
    /// Returns null rather than throwing when the design-time model has no block with the given id;
    /// callers get no engine in that case.
    /// </summary>
    internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel workflowModel, INotifyInitialized notifyInitialized, Guid blockId,
      object createConfig, WorkflowScheduleModes scheduleMode, Guid processId)
    {
      RectStateEngine rectStateEngine = null;
      IDesignTimeBlock designTimeBlock = this.mDesignTimeWorkflowModel.FindBlockByBlockId(blockId);
      if (designTimeBlock != null)
      {
        rectStateEngine = new RectStateEngine(workflowModel, notifyInitialized, this.mRuntimeContent, blockId, createConfig, scheduleMode, processId, designTimeBlock.TargetId);
      }

      return rectStateEngine;
    }
  }
}
