using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Io.Model;

/// <summary>
/// Descriptor of the expression block; PersistentWorkflowModelUpdater3To4 makes its value port explicit.
/// Holds only what the workflow model updaters read. The block's own identifiers are not in the
/// repository, so the class and member names stand in for them.
/// </summary>
public static class ExpressionBlock
{
    public static readonly ObjectPortDescriptor ValuePort = new ObjectPortDescriptor("ValuePort", "Value", PortDirection.Out);
    public static readonly IBlockType Type = new BlockType("ExpressionBlock", "ExpressionBlock", false, new IPortDescriptor[] { ValuePort }, null);
}
