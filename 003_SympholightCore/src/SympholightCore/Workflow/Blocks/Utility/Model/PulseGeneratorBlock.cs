using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Utility.Model
{
    /// <summary>
    /// Describes the pulse generator block: while enabled it fires its pulse port once per cycle
    /// (the cycle duration in seconds, rounded to 0.1 s); with RestartAtTrigger it also fires at
    /// the start of an oscillation. Its runtime is Misc.Runtime.PulseGeneratorRuntimeBlock.
    /// </summary>
    internal static class PulseGeneratorBlock
    {
        public static readonly IBlockType Type;
        public static readonly EventOutPortDescriptor PulseOutput;
        public static readonly DoubleBlockPropertyDescriptor DutyCycleInputDescriptor;
        public static readonly BoolBlockPropertyDescriptor RestartAtTriggerInputDescriptor;

        static PulseGeneratorBlock()
        {
            PulseOutput = new EventOutPortDescriptor("PulseOut", "Pulse");
            DutyCycleInputDescriptor = new DoubleBlockPropertyDescriptor("DutyCycle", "Cycle duration (s)", 1d, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "Cycle duration (s)");
            RestartAtTriggerInputDescriptor = new BoolBlockPropertyDescriptor("RestartAtTrigger", "Restart at trigger", false, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "Restart at trigger");
            // A cycle below 0.1 s rounds to zero, which the runtime cannot divide by.
            DutyCycleInputDescriptor.AddAttributes(new BlockPropertyAttribute[] { new BlockPropertyValueRangeAttribute(0.1d, 86400d) });

            Type = new BlockType("PulseGenerator", "Pulse generator", true,
                new IPortDescriptor[] { CommonPortDescriptors.EnableInput, PulseOutput },
                new BlockPropertyDescriptor[] { DutyCycleInputDescriptor, RestartAtTriggerInputDescriptor },
                null);
        }
    }
}
