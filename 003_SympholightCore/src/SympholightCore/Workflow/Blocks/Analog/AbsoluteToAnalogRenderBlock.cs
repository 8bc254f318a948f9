using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Analog;

/// <summary>
/// Descriptor of the absolute-to-analog render block; PersistentWorkflowModelUpdater8To10 migrates its drive-function flag.
/// Holds only what the workflow model updaters read. The block's own identifiers are not in the
/// repository, so the class and member names stand in for them.
/// </summary>
public static class AbsoluteToAnalogRenderBlock
{
    public static readonly BoolBlockPropertyDescriptor Drivefunction = new BoolBlockPropertyDescriptor("Drivefunction", "Drive function", false, WorkflowPropertyAccess.DesignTimeOnly, "Drive function");
    public static readonly IBlockType Type = new BlockType("AbsoluteToAnalogRenderBlock", "AbsoluteToAnalogRenderBlock", false, null, new BlockPropertyDescriptor[] { Drivefunction });
}
