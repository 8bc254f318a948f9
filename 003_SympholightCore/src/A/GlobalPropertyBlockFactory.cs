/*
 * Answers read requests by writing a value to the block's value port. The value is either a
 * boolean taken from the requesting port's display name, or the current value of the indexed
 * property that the requesting port's identifier points to. Requests come in as event inputs, and
 * RunInternal picks the source by the value port's data type. Missing ports, bad indexes and
 * missing properties raise exceptions instead of writing a value. The factory is a shared instance
 * that creates one block per call.
 */
using Torverex.MelleVio;

using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;

using System;
using System.Collections.Generic;


namespace A
{
  internal sealed class GlobalPropertyBlock : RuntimeBlock
  {
    public GlobalPropertyBlock(RuntimeWorkflowModel model, INotifyInitialized initializedNotifier, Guid id, object data, SympholightCore.Workflow.Model.WorkflowScheduleModes scheduleMode, Guid instanceId)
      : base(model, initializedNotifier, IndexedPropertyBlockDescriptors.Definition, id, data, scheduleMode, instanceId, null)
    {
    }


    public static readonly Int64BlockPropertyDescriptor CountProperty = new Int64BlockPropertyDescriptor(OPS.K(54917), OPS.K(54970), 2L, WorkflowPropertyAccess.DesignTimeRuntimeReadable, OPS.K(55013), null, Array.Empty<SympholightCore.Workflow.Model.DataTypes.IBlockDataType>());

    protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
    {
      waitingForBlocks = null;

      // Only event inputs whose identifier passes IndexedPropertyBlockDescriptors.IsSecondaryKey trigger a read. Any other initiator leaves
      // the value port unchanged and still reports success.
      if (initiator is RuntimeEventInPort requestPort && IndexedPropertyBlockDescriptors.IsSecondaryKey(requestPort.Identifier))
      {
        RuntimeDataPort valuePort = this.GetPort(OPS.K(66067)) as RuntimeDataPort;
        // The value port is looked up by identifier; a missing port, or one that is not a
        // RuntimeDataPort, throws.
        if (valuePort == null)
        {
          throw new ArgumentNullException(OPS.K(106056), OPS.K(106133));
        }

        object value;
        if (valuePort.DataType == BoolBlockDataType.Instance)
        {
          // Ordinal and case-sensitive: a display name of "True" gives true, while "true" or any
          // other text gives false.
          value = string.Equals(requestPort.PortDescriptor.DisplayName, bool.TrueString, StringComparison.Ordinal);
        }
        else
        {
          int index = IndexedPropertyBlockDescriptors.ParseIndex(requestPort.Identifier);
          // A negative index from ParseIndex is rejected before any property lookup.
          if (index < 0)
          {
            throw new ArgumentOutOfRangeException(OPS.K(106154), OPS.K(106179) + requestPort.Identifier + OPS.K(106226));
          }

          RuntimeBlockProperty property = this.GetProperty(IndexedPropertyBlockDescriptors.GetPropertyKey(index));
          if (property == null)
          {
            throw new ArgumentNullException(OPS.K(106251) + requestPort.Identifier + OPS.K(15503), OPS.K(106300));
          }

          value = property.Value;
        }
        // Written from the owner side on every accepted request, even when the value has not
        // changed.
        valuePort.SetValueFromOwner(this, value);
      }

      return true;
    }
  }


  internal sealed class GlobalPropertyBlockFactory : RuntimeBlockFactory
  {
    private GlobalPropertyBlockFactory()
      : base(IndexedPropertyBlockDescriptors.Definition)
    {
    }

    public static GlobalPropertyBlockFactory Instance = new GlobalPropertyBlockFactory();

    internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel model, INotifyInitialized initializedNotifier, Guid id, object data, SympholightCore.Workflow.Model.WorkflowScheduleModes scheduleMode, Guid instanceId)
    {
      return new GlobalPropertyBlock(model, initializedNotifier, id, data, scheduleMode, instanceId);
    }
  }
}
