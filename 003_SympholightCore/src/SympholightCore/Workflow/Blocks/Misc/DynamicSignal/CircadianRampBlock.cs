using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Misc.DynamicSignal;

/// <summary>
/// Descriptor of the circadian ramp block; PersistentWorkflowModelUpdater5To6 turns its trigger into the event input and 7To8 adds the transition property.
/// Holds only what the workflow model updaters read. The block's own identifiers are not in the
/// repository, so the class and member names stand in for them.
/// </summary>
public static class CircadianRampBlock
{
    public static readonly BoolPortDescriptor Trigger = new BoolPortDescriptor("Trigger", "Trigger", PortDirection.In);
    public const string Circadiantransition = "Circadiantransition";
    public const string STEPPED_CIRCADIANRAMP = "STEPPED_CIRCADIANRAMP";
    public static readonly string STRING_TYPE = typeof(string).Name;
    public static readonly IBlockType Type = new BlockType("CircadianRampBlock", "CircadianRampBlock", false, new IPortDescriptor[] { Trigger }, null);
}
