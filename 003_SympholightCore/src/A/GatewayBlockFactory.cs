/*
 * Forwards an incoming event to the event output under the conditions in the class summary, and
 * the factory builds such blocks from the same block definition.
 */
using SympholightCore.Workflow.Engine;

using System;


namespace A
{
  /// <summary>
  /// Passes a trigger through. It fires the output only when the block is initialized, enabled, and
  /// run from the DynamicEventBlockDescriptors.EventIn descriptor.
  /// </summary>
  internal sealed class GatewayBlock : RuntimeBlock
  {
    public GatewayBlock(RuntimeWorkflowModel model, INotifyInitialized initializedNotifier, SympholightCore.Workflow.Model.IBlockType blockType, Guid id, object data, SympholightCore.Workflow.Model.WorkflowScheduleModes scheduleMode, Guid instanceId, string name = null)
      : base(model, initializedNotifier, blockType, id, data, scheduleMode, instanceId, name)
    {
    }

    protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out System.Collections.Generic.List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
    {
      // Unlike blocks that report no dependencies with null, this always hands back an empty list.
      waitingForBlocks = new System.Collections.Generic.List<RuntimeBlock>();

      // An event from any other input, or one arriving while the block is uninitialized or
      // disabled, is dropped silently.
      if (this.Initialized && this.Enabled && initiatorDescriptor == (object)DynamicEventBlockDescriptors.EventIn)
      {
        IRuntimeEventOutPort outputPort = this.GetPort(DynamicEventBlockDescriptors.EventOut) as IRuntimeEventOutPort;
        // Does nothing if the port is missing or is not an IRuntimeEventOutPort.
        outputPort?.Trigger();
      }

      // Returns true whether or not the event was forwarded.
      return true;
    }
  }

  internal sealed class GatewayBlockFactory : RuntimeBlockFactory
  {
    public GatewayBlockFactory()
      : base(DynamicEventBlockDescriptors.Definition)
    {
    }

    /// <summary>
    /// Shared instance; the public constructor still allows more factories to be made.
    /// </summary>
    public static GatewayBlockFactory Instance = new GatewayBlockFactory();

    internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel model, INotifyInitialized initializedNotifier, Guid id, object data, SympholightCore.Workflow.Model.WorkflowScheduleModes scheduleMode, Guid instanceId)
    {
      return new GatewayBlock(model, initializedNotifier, DynamicEventBlockDescriptors.Definition, id, data, scheduleMode, instanceId, null);
    }
  }
}
