using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Misc.Model;

/// <summary>
/// Descriptor of the operating-mode block; PersistentWorkflowContentUpdater9To10 removes its obsolete dynamic input.
/// Holds only what the workflow model updaters read. The block's own type identifier is not in
/// the repository, so the class name stands in for it.
/// </summary>
public static class OperatingModeBlock
{
    public static readonly IBlockType Type = new BlockType("OperatingModeBlock", "Operating mode", false);
}
