using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Endpoints.Model;

/// <summary>
/// Descriptor of the sound player block; PersistentWorkflowModelUpdater2To3 gives existing sound players the ignore-errors setting.
/// Holds only what the workflow model updaters read. The block's own identifiers are not in the
/// repository, so the class and member names stand in for them.
/// </summary>
public static class SoundPlayerBlock
{
    public static readonly BoolBlockPropertyDescriptor IgnoreErrors = new BoolBlockPropertyDescriptor("IgnoreErrors", "Ignore errors", false, WorkflowPropertyAccess.DesignTimeOnly, "Ignore errors");
    public static readonly IBlockType Type = new BlockType("SoundPlayerBlock", "SoundPlayerBlock", false, null, new BlockPropertyDescriptor[] { IgnoreErrors });
}
