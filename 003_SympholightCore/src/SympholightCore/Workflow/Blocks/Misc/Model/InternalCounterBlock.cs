using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Misc.Model;

/// <summary>
/// Descriptor of the internal counter block; PersistentWorkflowModelUpdater5To6 turns its old reset trigger into the event input.
/// Holds only what the workflow model updaters read. The block's own identifiers are not in the
/// repository, so the class and member names stand in for them.
/// </summary>
public static class InternalCounterBlock
{
    public static readonly BoolPortDescriptor Resettrigger = new BoolPortDescriptor("Resettrigger", "Reset trigger", PortDirection.In);
    public static readonly IBlockType Type = new BlockType("InternalCounterBlock", "InternalCounterBlock", false, new IPortDescriptor[] { Resettrigger }, null);
}
