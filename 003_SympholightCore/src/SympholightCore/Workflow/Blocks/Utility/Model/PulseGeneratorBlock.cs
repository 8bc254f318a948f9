using SympholightCore.Workflow.Blocks.Device.Triggers;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Utility.Model
{
    /// <summary>
    /// Describes the pulse generator block: while enabled it fires its pulse port once per cycle
    /// (the cycle duration in seconds, rounded to 0.1 s); with RestartAtTrigger it also fires at
    /// the start of an oscillation. Its runtime is Misc.Runtime.PulseGeneratorRuntimeBlock. It is
    /// the periodic trigger the designer places (Device.Triggers.ShowStateTriggerBlocks): interval,
    /// trigger on start, enable input and trigger output.
    /// </summary>
    internal static class PulseGeneratorBlock
    {
        public static readonly IBlockType Type = ShowStateTriggerBlocks.ShowState;
        public static readonly EventOutPortDescriptor PulseOutput = ShowStateTriggerBlocks.OutputEventDescriptor;
        public static readonly DoubleBlockPropertyDescriptor DutyCycleInputDescriptor = ShowStateTriggerBlocks.IntervalDescriptor;
        public static readonly BoolBlockPropertyDescriptor RestartAtTriggerInputDescriptor = ShowStateTriggerBlocks.TriggerOnStartDescriptor;
    }
}
