using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Io.Model;

/// <summary>
/// Descriptor of the channel block; PersistentWorkflowModelUpdater3To4 renames its value port to the typed value port.
/// Holds only what the workflow model updaters read. The block's own identifiers are not in the
/// repository, so the class and member names stand in for them.
/// </summary>
public static class NewChannelBlock
{
    public static readonly ObjectPortDescriptor ValuePort = new ObjectPortDescriptor("ValuePort", "Value", PortDirection.Out);
    public static readonly BoolPortDescriptor BoolValuePort = new BoolPortDescriptor("BoolValuePort", "Value", PortDirection.Out);
    public static readonly DoublePortDescriptor DoubleValuePort = new DoublePortDescriptor("DoubleValuePort", "Value", PortDirection.Out);
    public static readonly Int64PortDescriptor Int64ValuePort = new Int64PortDescriptor("Int64ValuePort", "Value", PortDirection.Out);
    public static readonly ObjectPortDescriptor ObjectValuePort = new ObjectPortDescriptor("ObjectValuePort", "Value", PortDirection.Out);
    public static readonly StringPortDescriptor StringValuePort = new StringPortDescriptor("StringValuePort", "Value", PortDirection.Out);
    public static readonly IBlockType Type = new BlockType("NewChannelBlock", "NewChannelBlock", false, new IPortDescriptor[] { ValuePort, BoolValuePort, DoubleValuePort, Int64ValuePort, ObjectValuePort, StringValuePort }, null);
}
