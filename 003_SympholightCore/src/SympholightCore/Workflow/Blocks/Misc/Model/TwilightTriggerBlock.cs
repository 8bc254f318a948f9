using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Misc.Model
{
    /// <summary>
    /// The twilight trigger: its boolean input tells whether it is day (for example the result of
    /// an astronomic condition); each change fires DayTime or NightTime. With
    /// OptionSwitchOnDayTime off, a true input counts as night. The type id and port ids are this
    /// tree's own.
    /// </summary>
    public static class TwilightTriggerBlock
    {
        public static readonly IBlockType Type;

        public static readonly BoolPortDescriptor DayTimeState = new BoolPortDescriptor("DayTimeState", "Day Time", PortDirection.In);

        public static readonly EventOutPortDescriptor DayTime = new EventOutPortDescriptor("DayTime", "Day Time", null);

        public static readonly EventOutPortDescriptor NightTime = new EventOutPortDescriptor("NightTime", "Night Time", null);

        public static readonly BoolBlockPropertyDescriptor OptionSwitchOnDayTime = new BoolBlockPropertyDescriptor(
            "SwitchOnDayTime",
            "Switch on day time",
            true,
            WorkflowPropertyAccess.DesignTimeRuntimeReadable,
            "When set, a true input means day; else it means night.");

        static TwilightTriggerBlock()
        {
            Type = new BlockType(
                "TwilightTrigger",
                "Twilight Trigger",
                false,
                new IPortDescriptor[] { DayTimeState, DayTime, NightTime },
                new BlockPropertyDescriptor[] { OptionSwitchOnDayTime });
        }
    }
}
