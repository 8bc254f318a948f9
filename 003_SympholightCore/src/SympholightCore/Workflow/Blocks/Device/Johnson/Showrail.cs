using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Device.Johnson;

/// <summary>
/// Descriptor of the showrail block that replaces the movement blocks in PersistentWorkflowModelUpdater4To5.
/// Holds only what the workflow model updaters read. The block's own identifiers are not in the
/// repository, so the class and member names stand in for them.
/// </summary>
public static class Showrail
{
    public static readonly StringBlockPropertyDescriptor Deviceprops = new StringBlockPropertyDescriptor("Deviceprops", "Device properties", string.Empty, WorkflowPropertyAccess.DesignTimeOnly, "Device properties");
    public static readonly DoublePortDescriptor Showrailamount = new DoublePortDescriptor("Showrailamount", "Showrail amount", PortDirection.In);
    public static readonly IBlockType Type = new BlockType("Showrail", "Showrail", false, new IPortDescriptor[] { Showrailamount }, new BlockPropertyDescriptor[] { Deviceprops });
}
