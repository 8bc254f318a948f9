using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Misc.Model;

/// <summary>
/// Descriptor of the sound effects player block; PersistentWorkflowModelUpdater7To8 retypes its loop-on-play property.
/// Holds only what the workflow model updaters read. The block's own identifiers are not in the
/// repository, so the class and member names stand in for them.
/// </summary>
public static class SfxPlayerBlock
{
    public static readonly BoolBlockPropertyDescriptor LOOP_ON_PLAY = new BoolBlockPropertyDescriptor("LOOP_ON_PLAY", "Loop on play", false, WorkflowPropertyAccess.DesignTimeOnly, "Loop on play");
    public static readonly IBlockType Type = new BlockType("SfxPlayerBlock", "SfxPlayerBlock", false, null, new BlockPropertyDescriptor[] { LOOP_ON_PLAY });
}
