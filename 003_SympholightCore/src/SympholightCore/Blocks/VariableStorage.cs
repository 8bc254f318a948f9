namespace SympholightCore.Blocks;

/// <summary>
/// Type identifier of the variable storage block, onto which PersistentWorkflowModelUpdater10To11 moves the content-reading blocks.
/// The identifier follows the naming of the old block types in PersistentWorkflowModelUpdater10To11, the only place that names
/// this block; the block itself is not in the repository.
/// </summary>
public static class VariableStorage
{
    public const string Identifier = "Torverex.Scripting.Block.VariableStorage";
}
