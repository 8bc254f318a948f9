using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Misc.Model;

/// <summary>
/// The output block inside a template's inner workflow, under the name its callers use: a value
/// arriving at Data, or an event at Event, is handed to the outer template block's matching
/// output. Its design side is <see cref="GetEventBlock"/> (block <see cref="GetDataBlock"/>), its
/// runtime A.TemplateOutputRuntimeBlock.
/// </summary>
public static class TemplateOutput
{
    public static readonly IBlockType Type = GetEventBlock.Type;
    public static readonly DynamicPortDescriptor Data = GetEventBlock.DataPort;
    public static readonly EventInPortDescriptor Event = GetEventBlock.EventPort;
}
