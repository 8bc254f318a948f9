using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.WaitUntil
{
    /// <summary>
    /// Describes the wait-until block: Do sets IsOn and fires Started; after the delay (seconds, a
    /// port or, when switched, a property, kept within its value range) IsOn falls back and Done
    /// fires. Its runtime is WaitUntilRuntimeBlock.
    /// </summary>
    internal static class WaitUntil
    {
        public static readonly IBlockType Descriptor;
        public static readonly EventInPortDescriptor DoPort;
        public static readonly EventOutPortDescriptor StartedPort;
        public static readonly EventOutPortDescriptor DonePort;
        public static readonly BoolPortDescriptor IsOnPort;
        public static readonly InterchangeableInputDescriptor DelayProperty;

        static WaitUntil()
        {
            DoPort = new EventInPortDescriptor("Do", "Do");
            StartedPort = new EventOutPortDescriptor("Started", "Started");
            DonePort = new EventOutPortDescriptor("Done", "Done");
            IsOnPort = new BoolPortDescriptor("IsOn", "Is on", PortDirection.Out, AllowedPortModes.Active);
            var delay = new DoubleBlockPropertyDescriptor("Delay", "Delay (s)", 1d, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "Delay (s)");
            // The runtime reads the range from the property: below it 0.1 s is used, above it the maximum.
            delay.AddAttributes(new BlockPropertyAttribute[] { new BlockPropertyValueRangeAttribute(0.1d, 86400d) });
            DelayProperty = new InterchangeableInputDescriptor(
                new DoublePortDescriptor("Delay", "Delay (s)", PortDirection.In, AllowedPortModes.Active),
                delay,
                InterchangeableInputType.Property);

            Descriptor = new BlockType("WaitUntil", "Wait until", true,
                new IPortDescriptor[] { DoPort, StartedPort, DonePort, IsOnPort },
                new BlockPropertyDescriptor[0],
                new[] { DelayProperty });
        }
    }
}
