using A;

using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Misc.Model;

/// <summary>
/// Describes the input block inside a template's inner workflow: the outer template block pushes
/// the value of its matching input into Data, or fires Event. Its runtime is
/// A.TemplateInputRuntimeBlock.
/// </summary>
public static class TemplateInput
{
    public static readonly IBlockType Type;
    public static readonly DynamicPortDescriptor Data;
    public static readonly EventOutPortDescriptor Event;

    static TemplateInput()
    {
        // Data carries any of the constant block's data types (Int64, double, bool, string, object).
        Data = new DynamicPortDescriptor("Data", "Data", PortDirection.Out, AllowedPortModes.Both, null, YAM.K);
        Event = new EventOutPortDescriptor("Event", "Event");
        Type = new BlockType("TemplateInput", "Template input", false, new IPortDescriptor[] { Data, Event });
    }
}
