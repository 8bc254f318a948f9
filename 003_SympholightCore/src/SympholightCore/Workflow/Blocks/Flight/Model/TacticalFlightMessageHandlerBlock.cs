using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Flight.Model;

/// <summary>
/// Descriptor of the tactical flight message handler block; PersistentWorkflowModelUpdater3To4 makes its port types explicit.
/// Holds only what the workflow model updaters read. The block's own identifiers are not in the
/// repository, so the class and member names stand in for them.
/// </summary>
public static class TacticalFlightMessageHandlerBlock
{
    public static readonly IBlockType Type = new BlockType("TacticalFlightMessageHandlerBlock", "TacticalFlightMessageHandlerBlock", false);
}
