namespace SympholightCore.Workflow.Blocks.Misc;

/// <summary>
/// The value PersistentWorkflowModelUpdater8To10 writes into an existing boolean mode property it
/// migrates. It is the same hidden string the obfuscated form of that updater
/// (A.WorkflowModelUpdater8To10) writes.
/// </summary>
public static class BoolPropertyMigrateHelper
{
    public static string MigratedValue => A.EHC.H(152343);
}
