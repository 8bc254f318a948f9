using A;

using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Misc.Model;

/// <summary>
/// Describes the output block inside a template's inner workflow: a value arriving at Data, or an
/// event at Event, is handed to the outer template block's matching output. Its runtime is
/// A.TemplateOutputRuntimeBlock.
/// </summary>
public static class TemplateOutput
{
    public static readonly IBlockType Type;
    public static readonly DynamicPortDescriptor Data;
    public static readonly EventInPortDescriptor Event;

    static TemplateOutput()
    {
        // Data takes any of the constant block's data types (Int64, double, bool, string, object); it
        // is passive by default, so that each value arriving runs the block.
        Data = new DynamicPortDescriptor("Data", "Data", PortDirection.In, AllowedPortModes.Both, null, YAM.K);
        Event = new EventInPortDescriptor("Event", "Event");
        Type = new BlockType("TemplateOutput", "Template output", false, new IPortDescriptor[] { Data, Event });
    }
}
