/*
 * Fires an event output whenever the value on a data port differs from the value seen on the
 * previous run, for bool, double, long and string values. RunInternal picks the comparison type
 * from the port's current value, and CheckForChange reads the value, stores it in lastValue and
 * compares it with the stored one. OnPortDisconnected clears the stored value, so the next run
 * after a disconnect counts as a change. The factory is a shared instance that builds one block
 * per call.
 */
using System;

using SympholightCore.Workflow.Engine;


namespace A
{
  internal sealed class ValueChangedBlock : RuntimeBlock
  {
    private readonly IRuntimeEventOutPort changedPort;

    private readonly RuntimeDataPort valuePort;

    /// <summary>
    /// Value read on the previous run; null before the first run and after the value port is
    /// disconnected.
    /// </summary>
    private object lastValue;

    public ValueChangedBlock(RuntimeWorkflowModel model, INotifyInitialized initializedNotifier, Guid id, object data, SympholightCore.Workflow.Model.WorkflowScheduleModes scheduleMode, Guid instanceId)
      : base(model, initializedNotifier, ValueChangedBlockDescriptors.Definition, id, data, scheduleMode, instanceId, null)
    {
      this.valuePort = this.GetPort<object, object>(ValueChangedBlockDescriptors.ValuePort);
      this.changedPort = (IRuntimeEventOutPort)this.GetPort(ValueChangedBlockDescriptors.ChangedPort);
    }

    protected override void OnPortDisconnected(RuntimePort ownPort, RuntimePort targetPort)
    {
      if (ownPort.PortDescriptor == ValueChangedBlockDescriptors.ValuePort)
      {
        this.lastValue = null;
      }
    }

    protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out System.Collections.Generic.List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
    {
      waitingForBlocks = null;
      // A current value of any other type, including null, skips the check, so lastValue is not
      // updated and nothing fires.
      if (this.valuePort.CurrentValue is bool)
      {
        this.CheckForChange<bool>(out waitingForBlocks);
      }
      else if (this.valuePort.CurrentValue is double)
      {
        this.CheckForChange<double>(out waitingForBlocks);
      }
      else if (this.valuePort.CurrentValue is long)
      {
        this.CheckForChange<long>(out waitingForBlocks);
      }
      else if (this.valuePort.CurrentValue is string)
      {
        this.CheckForChange<string>(out waitingForBlocks);
      }

      return true;
    }

    private void CheckForChange<T>(out System.Collections.Generic.List<RuntimeBlock> waitingForBlocks)
      where T : IComparable<T>
    {
      object previousValue = this.lastValue;

      this.valuePort.GetValue(this.valuePort, out object currentValue, out waitingForBlocks);
      // Stored before comparing, so the next run compares against this run's value whether or not
      // it changed.
      this.lastValue = currentValue;

      bool unchanged = false;
      // True only when both values are null or both are non-null; if exactly one is null, as on
      // the first run after a disconnect, unchanged stays false and the event fires.
      if ((previousValue != null || currentValue == null) && (previousValue == null || currentValue != null))
      {
        T typedValue = (T)currentValue;
        // Example: previous 3.0 and current 3.0 give CompareTo 0, so nothing fires; previous 3.0
        // and current 4.5 fire the event.
        unchanged = typedValue != null && typedValue.CompareTo((T)previousValue) == 0;
      }

      if (!unchanged)
      {
        this.changedPort.Trigger();
      }
    }
  }


  internal sealed class ValueChangedBlockFactory : RuntimeBlockFactory
  {
    private ValueChangedBlockFactory()
      : base(ValueChangedBlockDescriptors.Definition)
    {
    }

    public static ValueChangedBlockFactory Instance = new ValueChangedBlockFactory();

    internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel model, INotifyInitialized initializedNotifier, Guid id, object data, SympholightCore.Workflow.Model.WorkflowScheduleModes scheduleMode, Guid instanceId)
    {
      return new ValueChangedBlock(model, initializedNotifier, id, data, scheduleMode, instanceId);
    }
  }
}
