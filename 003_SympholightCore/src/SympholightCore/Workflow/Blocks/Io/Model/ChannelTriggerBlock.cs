using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Io.Model;

/// <summary>
/// Descriptor of the channel trigger block; PersistentWorkflowModelUpdater3To4 renames its value port by type.
/// Holds only what the workflow model updaters read. The block's own identifiers are not in the
/// repository, so the class and member names stand in for them.
/// </summary>
public static class ChannelTriggerBlock
{
    public static readonly ObjectPortDescriptor ValuePort = new ObjectPortDescriptor("ValuePort", "Value", PortDirection.In);
    public static readonly IBlockType Type = new BlockType("ChannelTriggerBlock", "ChannelTriggerBlock", false, new IPortDescriptor[] { ValuePort }, null);
}
