/*
 * Defines the shared descriptors of an interval trigger block type: one event output, a numeric
 * interval property and a boolean start flag. It also defines the block type that combines them
 * with the common enable input, and the static constructor then limits the interval's range.
 */
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Device.Triggers
{
    internal static class ShowStateTriggerBlocks
    {
        public static readonly EventOutPortDescriptor OutputEventDescriptor = new EventOutPortDescriptor("IDOS_TRIGGER_PORT", "IDOS_TRIGGER_PORT", null);

        public static readonly DoubleBlockPropertyDescriptor IntervalDescriptor = new DoubleBlockPropertyDescriptor("IDOS_TRIGGER_INTERVAL", "IDOS_TRIGGER_INTERVAL", 1d, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "IDOS_TRIGGER_INTERVAL_DESC", null);
        public static readonly BoolBlockPropertyDescriptor TriggerOnStartDescriptor = new BoolBlockPropertyDescriptor("IDOS_TRIGGER_ON_START", "IDOS_TRIGGER_ON_START_LINE_DESC", false, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "IDOS_TRIGGER_ON_START_DESC", null);

        /// <summary>
        /// Ports are listed with the shared enable input first and this type's event output second.
        /// </summary>
        public static readonly IBlockType ShowState = new BlockType("IDOS_TRIGGER_INTERVAL_TYPE", "IDOS_TRIGGER_INTERVAL_UI", false, new IPortDescriptor[] {CommonPortDescriptors.EnableInput, OutputEventDescriptor}, new BlockPropertyDescriptor[] {IntervalDescriptor, TriggerOnStartDescriptor});

        static ShowStateTriggerBlocks()
        {
            // Field initializers run before this constructor, so ShowState already holds
            // IntervalDescriptor. The range 0.1 to 86400 is attached to that same object before
            // any other code can read the class.
            IntervalDescriptor.AddAttributes(new BlockPropertyValueRangeAttribute(0.1, 86400d));
        }
    }
}
