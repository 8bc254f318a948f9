/*
 * Static descriptors for the Time Delay block type: a boolean output port, an event trigger input,
 * and Started and Finished event outputs. The delay time can be either a passive double input port
 * or a double property. The static constructor builds them in order and assembles Definition last.
 * It passes no plain properties and makes the delay the block's only interchangeable input.
 */
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using SympholightCore.Workflow.Model.DataTypes;

namespace A
{
    internal static partial class TimeDelayBlockDescriptors
    {
        public static readonly IBlockType Definition;
        public static readonly BoolPortDescriptor IsOnOutput;
        public static readonly EventInPortDescriptor TriggerInput;
        public static readonly EventOutPortDescriptor StartedOutput;
        public static readonly EventOutPortDescriptor FinishedOutput;
        public static double DelayInSeconds; //[s]
        public static readonly InterchangeableInputDescriptor DelayTimeInput;

        static TimeDelayBlockDescriptors()
        {
            IsOnOutput =
                new BoolPortDescriptor(@"Output Port", @"Output Port", PortDirection.Out,
                    AllowedPortModes.Active, null, 1, 1);

            TriggerInput =
                new EventInPortDescriptor(@"Input Port",
                    @"Input Port", null);

            StartedOutput =
                new EventOutPortDescriptor(@"Started",
                    @"The Starting Event Port", null);

            FinishedOutput =
                new EventOutPortDescriptor(@"Finished",
                    @"The Finishing Event Port", null);

            //the properties
            DelayTimeInput = new InterchangeableInputDescriptor(
                new DoublePortDescriptor(@"Delay Time", @"Delay Time", PortDirection.In,
                    AllowedPortModes.Passive, null, 1, 1),
                new DoubleBlockPropertyDescriptor(@"Delay Time", @"Delay Time", 1,
                    WorkflowPropertyAccess.DesignTimeRuntimeReadable, @"[s]", null),
                InterchangeableInputType.Property);

            IPortDescriptor[] Ports = {IsOnOutput, TriggerInput, StartedOutput, FinishedOutput};
            // The allowed range, 0.1 to 86399.999 seconds, stops one millisecond short of a full
            // day (86400 s) and contains the 1 s default. It is attached to the property form
            // only.
            DelayTimeInput.PropertyDescriptor.AddAttributes(new BlockPropertyValueRangeAttribute(0.1, 86399.999));
            InterchangeableInputDescriptor[] Configs =
            {
                DelayTimeInput
            };

            Definition = new BlockType(@"Time Delay",
                @"Time Delay", true, Ports, null, Configs);
        }
    }
}
