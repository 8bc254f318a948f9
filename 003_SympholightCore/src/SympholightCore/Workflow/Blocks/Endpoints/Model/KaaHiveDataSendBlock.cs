using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Endpoints.Model;

/// <summary>
/// Descriptor of the Kaa hive data send block; PersistentWorkflowModelUpdater2To3 re-encrypts the second part of its client ID.
/// Holds only what the workflow model updaters read. The block's own identifiers are not in the
/// repository, so the class and member names stand in for them.
/// </summary>
public static class KaaHiveDataSendBlock
{
    public static readonly StringBlockPropertyDescriptor ClientId2ndPart = new StringBlockPropertyDescriptor("ClientId2ndPart", "Client ID 2nd part", string.Empty, WorkflowPropertyAccess.DesignTimeOnly, "Client ID 2nd part");
    public static readonly IBlockType Type = new BlockType("KaaHiveDataSendBlock", "KaaHiveDataSendBlock", false, null, new BlockPropertyDescriptor[] { ClientId2ndPart });
}
