using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Io.Model;

/// <summary>
/// Descriptor of the scripted channel block that PersistentWorkflowModelUpdater3To4 updates.
/// Holds only what the workflow model updaters read. The block's own identifiers are not in the
/// repository, so the class and member names stand in for them.
/// </summary>
public static class ScriptedChannelBlock
{
    public static readonly IBlockType Type = new BlockType("ScriptedChannelBlock", "ScriptedChannelBlock", false);
}
