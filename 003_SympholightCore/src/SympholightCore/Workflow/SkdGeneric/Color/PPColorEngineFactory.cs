/*
 * Creates PPColorEngine instances for ProPhoto color blocks, handing each one the shared runtime
 * content and the TargetId of its design-time block.
 */
using System;
using Torverex.Content.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.SkdGeneric.Color
{
  internal sealed class PPColorEngineFactory : RuntimeBlockFactory
  {
    private readonly RuntimeContent mRuntimeContent;
    private readonly IDesignTimeWorkflowModel mDesignTimeWorkflowModel;

    public PPColorEngineFactory(RuntimeContent runtimeContent, IDesignTimeWorkflowModel designTimeWorkflowModel)
      : base(ProPhotoColorBlockDescriptor.Instance)
    {
      this.mRuntimeContent = runtimeContent;
      this.mDesignTimeWorkflowModel = designTimeWorkflowModel;
    }

    /// <summary>
    /// Returns null when the design-time model does not contain the block id. PPColorEngine's
    /// constructor takes targetId before scheduleMode and processId, unlike RectStateEngine's.
    /// </summary>
    internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel workflowModel, INotifyInitialized notifyInitialized, Guid blockId,
      object createConfig, WorkflowScheduleModes scheduleMode, Guid processId)
    {
      PPColorEngine ppColorEngine = null;
      IDesignTimeBlock designTimeBlock = this.mDesignTimeWorkflowModel.FindBlockByBlockId(blockId);
      if (designTimeBlock != null)
      {
        ppColorEngine = new PPColorEngine(workflowModel, notifyInitialized, this.mRuntimeContent, blockId, createConfig, designTimeBlock.TargetId, scheduleMode, processId);
      }

      return ppColorEngine;
    }
  }
}
