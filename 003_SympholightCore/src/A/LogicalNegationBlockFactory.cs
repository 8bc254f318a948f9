/*
 * Outputs the logical negation of a boolean input, recomputing it whenever the block runs. The
 * factory is a shared instance that builds one block per call.
 */
using SympholightCore.Workflow.Engine;

using System;
using System.Collections.Generic;


namespace A
{
  internal sealed class LogicalNegationBlock : RuntimeBlock
  {
    private readonly RuntimeDataPort<bool> outputPort;

    private readonly RuntimeDataPort<bool> inputPort;

    public LogicalNegationBlock(RuntimeWorkflowModel model, INotifyInitialized initializedNotifier, Guid id, object data, SympholightCore.Workflow.Model.WorkflowScheduleModes scheduleMode, Guid instanceId)
      : base(model, initializedNotifier, LXM.K, id, data, scheduleMode, instanceId, null)
    {
      this.inputPort = this.GetPort<bool, bool>(LXM.yl);
      this.outputPort = this.GetPort<bool, bool>(LXM.D);
    }

    protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
    {
      this.inputPort.GetValue(this.inputPort, out bool input, out waitingForBlocks);
      // When the input reports blocks it is waiting for, the output keeps its old value and the
      // list goes back to the caller.
      if (waitingForBlocks == null)
      {
        this.outputPort.SetValueFromOwner(this, !input);
      }

      // Returns true even while waiting on other blocks.
      return true;
    }

    protected override void OnPropertyChanged(RuntimeBlockProperty property)
    {
      // Any property change, whatever its descriptor, queues the block to run again rather than
      // updating the output directly.
      this.Owner.ScheduleBlock(this);
    }
  }


  internal sealed class LogicalNegationBlockFactory : RuntimeBlockFactory
  {
    private LogicalNegationBlockFactory()
      : base(LXM.K)
    {
    }

    public static LogicalNegationBlockFactory Instance = new LogicalNegationBlockFactory();

    internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel model, INotifyInitialized initializedNotifier, Guid id, object data, SympholightCore.Workflow.Model.WorkflowScheduleModes scheduleMode, Guid instanceId)
    {
      return new LogicalNegationBlock(model, initializedNotifier, id, data, scheduleMode, instanceId);
    }
  }
}
