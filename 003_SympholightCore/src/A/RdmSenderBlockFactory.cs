/*
 * Supplies the workflow editor with RDM sender blocks. Each block is created as a
 * PersistentRdmCommandBlock with the command template library manager that was given to the
 * factory.
 */
using Torverex.Contracts.Internal.RdmCommand;
using SympholightCore.Workflow.Model;
using System;

namespace A
{
  internal sealed class RdmSenderBlockFactory : DesignTimeBlockFactory
  {
    /// <summary>
    /// Files the block under the "RDM" group in "General", with the label "SenderBlock".
    /// </summary>
    private static readonly HierarchyElement Hierarchy = new HierarchyElement("RDM", "General", 95, 0, string.Empty, "SenderBlock", true, true, false);
    private readonly IRdmCommandTemplateLibraryManager templateLibraryManager;

    public RdmSenderBlockFactory(IRdmCommandTemplateLibraryManager templateLibraryManager)
      : base(SympholightCore.Workflow.Blocks.Rdm.PersistentCommand.RdmPersistentCommandBlockDescriptors.ManufacturedBlockType, RdmSenderBlockFactory.Hierarchy)
    {
      this.templateLibraryManager = templateLibraryManager;
    }

    public override bool CreatesInstanceBasedBlocks => false;

    internal override IDesignTimeBlock CreateBlockCore(
      IDesignTimeWorkflowModel workflowModel,
      string name,
      double x,
      double y,
      Guid tabView,
      Guid blockId,
      WorkflowScheduleModes scheduleMode,
      Guid scheduleInstance)
    {
      // The name argument is not used. Every block created shares the same template library
      // manager.
      return new PersistentRdmCommandBlock(workflowModel, x, y, tabView, blockId, scheduleMode, scheduleInstance, this.templateLibraryManager);
    }
  }
}
