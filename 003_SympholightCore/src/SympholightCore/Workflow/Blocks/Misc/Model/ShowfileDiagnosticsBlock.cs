using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Misc.Model;

/// <summary>
/// Descriptor of the show file diagnostics block that replaces the old diagnostics block type in PersistentWorkflowModelUpdater7To8.
/// Holds only what the workflow model updaters read. The block's own identifiers are not in the
/// repository, so the class and member names stand in for them.
/// </summary>
public static class ShowfileDiagnosticsBlock
{
    public const string oldShowfileDiagnosticBlock = "oldShowfileDiagnosticBlock";
    public const string EpPropIdentifier = "EpPropIdentifier";
    public static readonly Int64BlockPropertyDescriptor Sleeptime = new Int64BlockPropertyDescriptor("Sleeptime", "Sleep time", 0L, WorkflowPropertyAccess.DesignTimeOnly, "Sleep time");
    public static readonly IBlockType Type = new BlockType("ShowfileDiagnosticsBlock", "ShowfileDiagnosticsBlock", false, null, new BlockPropertyDescriptor[] { Sleeptime });
}
