using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Misc.Model;

/// <summary>
/// Descriptor of the counter block: its increment and reset events (reused by the human-centric lighting block) and the old reset trigger that PersistentWorkflowModelUpdater5To6 turns into the event input.
/// Holds only what the workflow model updaters read. The block's own identifiers are not in the
/// repository, so the class and member names stand in for them.
/// </summary>
public static class CounterBlock
{
    public static readonly EventInPortDescriptor IncrementEvent = new EventInPortDescriptor("IncrementEvent", "Increment");
    public static readonly EventInPortDescriptor ResetEvent = new EventInPortDescriptor("ResetEvent", "Reset");
    public static readonly BoolPortDescriptor Resettrigger = new BoolPortDescriptor("Resettrigger", "Reset trigger", PortDirection.In);
    public static readonly IBlockType Type = new BlockType("CounterBlock", "CounterBlock", false, new IPortDescriptor[] { IncrementEvent, ResetEvent, Resettrigger }, null);
}
