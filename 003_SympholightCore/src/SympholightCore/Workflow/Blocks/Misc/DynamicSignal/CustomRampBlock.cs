using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Misc.DynamicSignal;

/// <summary>
/// Descriptor of the custom ramp block; PersistentWorkflowModelUpdater7To8 removes its old ramp-function input.
/// Holds only what the workflow model updaters read. The block's own identifiers are not in the
/// repository, so the class and member names stand in for them.
/// </summary>
public static class CustomRampBlock
{
    public const string RAMPFUNCIDENTIFIER = "RAMPFUNCIDENTIFIER";
    public static readonly IBlockType Type = new BlockType("CustomRampBlock", "CustomRampBlock", false);
}
