using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Parse.Strings;

/// <summary>
/// Descriptor of the parse-string block; PersistentWorkflowContentUpdater12To13 keeps template entries that refer to it.
/// Holds only what the workflow model updaters read. The block's own type identifier is not in
/// the repository, so the class name stands in for it.
/// </summary>
public static class ParseStringBlock
{
    public static readonly IBlockType Type = new BlockType("ParseStringBlock", "Parse string", false);
}
