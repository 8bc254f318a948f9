using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Io.Model;

/// <summary>
/// Descriptor of the scripted block; PersistentWorkflowModelUpdater3To4 reads its script id property.
/// Holds only what the workflow model updaters read. The block's own identifiers are not in the
/// repository, so the class and member names stand in for them.
/// </summary>
public static class ScriptedBlock
{
    public static readonly StringBlockPropertyDescriptor ScriptIdProperty = new StringBlockPropertyDescriptor("ScriptIdProperty", "Script", string.Empty, WorkflowPropertyAccess.DesignTimeOnly, "Script");
    public static readonly IBlockType Type = new BlockType("ScriptedBlock", "ScriptedBlock", false, null, new BlockPropertyDescriptor[] { ScriptIdProperty });
}
