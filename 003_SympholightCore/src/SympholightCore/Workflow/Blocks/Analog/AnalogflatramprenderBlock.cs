using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Analog;

/// <summary>
/// Descriptor of the analog flat-ramp render block; PersistentWorkflowModelUpdater8To10 migrates its duration-power flag.
/// Holds only what the workflow model updaters read. The block's own identifiers are not in the
/// repository, so the class and member names stand in for them.
/// </summary>
public static class AnalogflatramprenderBlock
{
    public static readonly BoolBlockPropertyDescriptor Durationpow = new BoolBlockPropertyDescriptor("Durationpow", "Duration power", false, WorkflowPropertyAccess.DesignTimeOnly, "Duration power");
    public static readonly IBlockType Type = new BlockType("AnalogflatramprenderBlock", "AnalogflatramprenderBlock", false, null, new BlockPropertyDescriptor[] { Durationpow });
}
