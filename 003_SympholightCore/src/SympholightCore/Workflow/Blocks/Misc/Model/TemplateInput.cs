using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Misc.Model;

/// <summary>
/// The input block inside a template's inner workflow, under the name its callers use: the outer
/// template block pushes the value of its matching input into Data, or fires Event. Its design
/// side is <see cref="SetEventBlock"/> (block <see cref="SetDataBlock"/>), its runtime
/// A.TemplateInputRuntimeBlock.
/// </summary>
public static class TemplateInput
{
    public static readonly IBlockType Type = SetEventBlock.Type;
    public static readonly DynamicPortDescriptor Data = SetEventBlock.DataPort;
    public static readonly EventOutPortDescriptor Event = SetEventBlock.EventPort;
}
