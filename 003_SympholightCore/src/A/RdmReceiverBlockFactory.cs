/*
 * Supplies the workflow editor with RDM receiver blocks. The factory keeps the RDM manager, the
 * system model observer and the synchronization target it is given, and passes all three into each
 * RdmReceiverDesignTimeBlock it creates, so every block can follow device, discovery and topology
 * changes.
 */
using Torverex.Contracts.Internal.Threading;
using Torverex.Devices.Interfaces.Rdm;
using SympholightCore.Workflow.Model;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using System;

namespace A
{
  internal sealed class RdmReceiverBlockFactory : DesignTimeBlockFactory
  {
    /// <summary>
    /// Static, so every factory instance shares it; it files the block under the "RDM" group with
    /// the label "Receiver".
    /// </summary>
    private static readonly HierarchyElement Hierarchy = new HierarchyElement("RDM", "Receiver", 95, 12, string.Empty, "Receiver", true, true, false);
    private readonly SympholightRdmManager rdmManager;
    private readonly WorkflowModelReferenceObserver systemModelProvider;
    private readonly ISynchronizationTarget synchronizationTarget;

    public RdmReceiverBlockFactory(SympholightRdmManager rdmManager, WorkflowModelReferenceObserver systemModelProvider, ISynchronizationTarget synchronizationTarget)
      : base(RdmSenderBlockType.BlockType, RdmReceiverBlockFactory.Hierarchy)
    {
      this.rdmManager = rdmManager;
      this.systemModelProvider = systemModelProvider;
      this.synchronizationTarget = synchronizationTarget;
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
      // The name argument is not passed on. Position, tab view, id and schedule settings come from
      // the caller, and the three services come from the fields.
      return new RdmReceiverDesignTimeBlock(workflowModel, x, y, tabView, blockId, scheduleMode, scheduleInstance, this.rdmManager, this.systemModelProvider, this.synchronizationTarget);
    }
  }
}
