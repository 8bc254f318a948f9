using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Misc.Model;

/// <summary>
/// Descriptor of the old vertical movement block that PersistentWorkflowModelUpdater4To5 replaces by a showrail block.
/// Holds only what the workflow model updaters read. The block's own identifiers are not in the
/// repository, so the class and member names stand in for them.
/// </summary>
public static class VerticalMovementBlock
{
    public static readonly StringBlockPropertyDescriptor Moveheight = new StringBlockPropertyDescriptor("Moveheight", "Move height", string.Empty, WorkflowPropertyAccess.DesignTimeOnly, "Move height");
    public static readonly DoublePortDescriptor Position = new DoublePortDescriptor("Position", "Position", PortDirection.In);
    public static readonly IBlockType Type = new BlockType("VerticalMovementBlock", "VerticalMovementBlock", false, new IPortDescriptor[] { Position }, new BlockPropertyDescriptor[] { Moveheight });
}
