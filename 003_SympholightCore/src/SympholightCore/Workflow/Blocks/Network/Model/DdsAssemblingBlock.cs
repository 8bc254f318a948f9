using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Network.Model;

/// <summary>
/// Descriptor of the DDS assembling block; PersistentWorkflowModelUpdater4To5 adds numbered type, maximum and minimum properties per DDS field (512 and 500 are the values that updater writes).
/// Holds only what the workflow model updaters read. The block's own identifiers are not in the
/// repository, so the class and member names stand in for them.
/// </summary>
public static class DdsAssemblingBlock
{
    public static readonly StringBlockPropertyDescriptor Ddstype = new StringBlockPropertyDescriptor("Ddstype", "DDS type", string.Empty, WorkflowPropertyAccess.DesignTimeOnly, "DDS type");
    public static readonly Int64BlockPropertyDescriptor Ddsmax = new Int64BlockPropertyDescriptor("Ddsmax", "DDS maximum", 512L, WorkflowPropertyAccess.DesignTimeOnly, "DDS maximum");
    public static readonly Int64BlockPropertyDescriptor Ddsmin = new Int64BlockPropertyDescriptor("Ddsmin", "DDS minimum", 500L, WorkflowPropertyAccess.DesignTimeOnly, "DDS minimum");
    public static readonly IBlockType Type = new BlockType("DdsAssemblingBlock", "DdsAssemblingBlock", false, null, new BlockPropertyDescriptor[] { Ddstype, Ddsmax, Ddsmin });
}
