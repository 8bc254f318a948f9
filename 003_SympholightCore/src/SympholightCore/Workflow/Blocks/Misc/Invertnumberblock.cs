using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Misc;

/// <summary>
/// Descriptor of the invert-number block; PersistentWorkflowModelUpdater8To10 migrates its invert-mode flag.
/// Holds only what the workflow model updaters read. The block's own identifiers are not in the
/// repository, so the class and member names stand in for them.
/// </summary>
public static class Invertnumberblock
{
    public static readonly BoolBlockPropertyDescriptor Invertmode = new BoolBlockPropertyDescriptor("Invertmode", "Invert mode", false, WorkflowPropertyAccess.DesignTimeOnly, "Invert mode");
    public static readonly IBlockType Type = new BlockType("Invertnumberblock", "Invertnumberblock", false, null, new BlockPropertyDescriptor[] { Invertmode });
}
