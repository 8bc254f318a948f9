using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Identifiers.Timestamps;

/// <summary>
/// Descriptor of the timestamp block; PersistentWorkflowContentUpdater9To10 adds a property to it.
/// Holds only what the workflow model updaters read. The block's own type identifier is not in
/// the repository, so the class name stands in for it.
/// </summary>
public static class TimestampBlock
{
    public static readonly IBlockType Type = new BlockType("TimestampBlock", "Timestamp", false);
}
