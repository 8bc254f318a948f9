using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Misc.Model;

/// <summary>
/// Descriptor of the ask-with-default-action block; PersistentWorkflowContentUpdater11To12 converts its interval property to a string pair.
/// Holds only what the workflow model updaters read. The block's own type identifier is not in
/// the repository, so the class name stands in for it.
/// </summary>
public static class AskWithDefaultActionBlock
{
    public static readonly IBlockType Type = new BlockType("AskWithDefaultActionBlock", "Ask with default action", false);
}
