using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Misc.Model;

/// <summary>
/// Descriptor of the selectable slot-number block that replaces the old slot-number block in PersistentWorkflowContentUpdater9To10.
/// Holds only what the workflow model updaters read. The block's own type identifier is not in
/// the repository, so the class name stands in for it.
/// </summary>
public static class ObtainSlotNumberSelectableBlock
{
    public static readonly BoolBlockPropertyDescriptor AllowEmptyProperty = new BoolBlockPropertyDescriptor("AllowEmpty", "Allow empty", false, WorkflowPropertyAccess.DesignTimeOnly, "Allows an empty slot selection");
    public static readonly IBlockType Type = new BlockType("ObtainSlotNumberSelectableBlock", "Obtain slot number", false, null, new BlockPropertyDescriptor[] { AllowEmptyProperty });
}
