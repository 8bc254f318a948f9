using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Device.DigitalMediaPlayer;

/// <summary>
/// Descriptor of the digital media player block; PersistentWorkflowModelUpdater6To7 and 8To10 update it.
/// Holds only what the workflow model updaters read. The block's own identifiers are not in the
/// repository, so the class and member names stand in for them.
/// </summary>
public static class DigitalMediaPlayerBlock
{
    public static readonly BoolBlockPropertyDescriptor Drivefunction = new BoolBlockPropertyDescriptor("Drivefunction", "Drive function", false, WorkflowPropertyAccess.DesignTimeOnly, "Drive function");
    public static readonly IBlockType Type = new BlockType("DigitalMediaPlayerBlock", "DigitalMediaPlayerBlock", false, null, new BlockPropertyDescriptor[] { Drivefunction });
}
