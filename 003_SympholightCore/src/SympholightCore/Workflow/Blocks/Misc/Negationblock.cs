using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Misc;

/// <summary>
/// Descriptor of the negation block; PersistentWorkflowModelUpdater8To10 migrates its negation-mode flag.
/// Holds only what the workflow model updaters read. The block's own identifiers are not in the
/// repository, so the class and member names stand in for them.
/// </summary>
public static class Negationblock
{
    public static readonly BoolBlockPropertyDescriptor Negationmode = new BoolBlockPropertyDescriptor("Negationmode", "Negation mode", false, WorkflowPropertyAccess.DesignTimeOnly, "Negation mode");
    public static readonly IBlockType Type = new BlockType("Negationblock", "Negationblock", false, null, new BlockPropertyDescriptor[] { Negationmode });
}
