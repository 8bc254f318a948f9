using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Misc.Model;

/// <summary>
/// Descriptor of the old horizontal movement block that PersistentWorkflowModelUpdater4To5 replaces by a showrail block.
/// Holds only what the workflow model updaters read. The block's own identifiers are not in the
/// repository, so the class and member names stand in for them.
/// </summary>
public static class HorizontalMovementBlock
{
    public static readonly StringBlockPropertyDescriptor Movelength = new StringBlockPropertyDescriptor("Movelength", "Move length", string.Empty, WorkflowPropertyAccess.DesignTimeOnly, "Move length");
    public static readonly DoublePortDescriptor Position = new DoublePortDescriptor("Position", "Position", PortDirection.In);
    public static readonly IBlockType Type = new BlockType("HorizontalMovementBlock", "HorizontalMovementBlock", false, new IPortDescriptor[] { Position }, new BlockPropertyDescriptor[] { Movelength });
}
