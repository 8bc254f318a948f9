using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Misc.Model;

/// <summary>
/// Descriptor of the keyboard pull block; PersistentWorkflowContentUpdater9To10 retypes its layout property.
/// Holds only what the workflow model updaters read. The block's own type identifier is not in
/// the repository, so the class name stands in for it.
/// </summary>
public static class KeyboardPullBlock
{
    public static readonly StringBlockPropertyDescriptor LayoutProperty = new StringBlockPropertyDescriptor("Layout", "Layout", string.Empty, WorkflowPropertyAccess.DesignTimeOnly, "Keyboard layout");
    public static readonly IBlockType Type = new BlockType("KeyboardPullBlock", "Keyboard pull", false, null, new BlockPropertyDescriptor[] { LayoutProperty });
}
