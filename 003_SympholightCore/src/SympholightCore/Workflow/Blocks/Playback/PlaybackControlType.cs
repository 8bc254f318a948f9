/*
 * Declares the playback control block type, building its port descriptors and then the type itself
 * in the static constructor from StringTable entries. The type has five event inputs, five event
 * outputs, a passive double input, an active double output and an active Int64 position output.
 * Only the double output is marked to push its value when resuming after a pause.
 */
using A;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Playback
{
    internal static class PlaybackControlType
    {
        /// <summary>
        /// Assigned last in the static constructor, after every descriptor it lists.
        /// </summary>
        public static readonly IBlockType Type;

        public static readonly EventInPortDescriptor iosInEvent1;
        public static readonly EventInPortDescriptor iosInEvent2;
        public static readonly EventInPortDescriptor iosInEvent3;
        public static readonly EventInPortDescriptor iosInEvent4;
        public static readonly EventInPortDescriptor iosInEvent5;

        public static readonly EventOutPortDescriptor iosOutEvent1;
        public static readonly EventOutPortDescriptor iosOutEvent2;
        public static readonly EventOutPortDescriptor iosOutEvent3;
        public static readonly EventOutPortDescriptor iosOutEvent4;
        public static readonly EventOutPortDescriptor iosOutEvent5;

        public static readonly DoublePortDescriptor iosInValue;
        public static readonly DoublePortDescriptor iosOut;
        public static readonly Int64PortDescriptor iosOutPosition;

        static PlaybackControlType()
        {
            // Each event port uses one table entry for both its identifier and its display name,
            // so the two strings are always equal.
            iosInEvent1 = new EventInPortDescriptor(StringTable.Get(19810), StringTable.Get(19810), null);
            iosInEvent2 = new EventInPortDescriptor(StringTable.Get(19821), StringTable.Get(19821), null);
            iosInEvent3 = new EventInPortDescriptor(StringTable.Get(19832), StringTable.Get(19832), null);
            iosInEvent4 = new EventInPortDescriptor(StringTable.Get(19845), StringTable.Get(19845), null);
            iosInEvent5 = new EventInPortDescriptor(StringTable.Get(19854), StringTable.Get(19854), null);

            iosOutEvent1 = new EventOutPortDescriptor(StringTable.Get(19867), StringTable.Get(19867), null);
            iosOutEvent2 = new EventOutPortDescriptor(StringTable.Get(19882), StringTable.Get(19882), null);
            iosOutEvent3 = new EventOutPortDescriptor(StringTable.Get(19895), StringTable.Get(19895), null);
            iosOutEvent4 = new EventOutPortDescriptor(StringTable.Get(19910), StringTable.Get(19910), null);
            iosOutEvent5 = new EventOutPortDescriptor(StringTable.Get(19925), StringTable.Get(19925), null);

            // Unlike the event ports, the value ports take separate entries for identifier and
            // display name, plus a direction and an allowed mode. The input is passive and both
            // outputs are active.
            iosInValue = new DoublePortDescriptor(StringTable.Get(19944), StringTable.Get(19963), PortDirection.In, AllowedPortModes.Passive, null, 1, 1);
            iosOut = new DoublePortDescriptor(StringTable.Get(19984), StringTable.Get(20005), PortDirection.Out, AllowedPortModes.Active, null, 1, 1);
            iosOutPosition = new Int64PortDescriptor(StringTable.Get(20028), StringTable.Get(20055), PortDirection.Out, AllowedPortModes.Active, null, 1, 1);

            // Only iosOut gets the resume-after-pause attribute; iosOutPosition is left without
            // it.
            iosOut.AddAttributes(new IPortAttribute[] { new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.PushPortValue) });

            // Built after the descriptors because the ports array reads the field values at this
            // point; building it earlier would store nulls. Thirteen ports are listed.
            Type = new BlockType(
                StringTable.Get(20084),
                StringTable.Get(20121),
                fetchAndPropagatePortValuesOnConnect: false,
                ports: new IPortDescriptor[]
                {
                    iosInEvent1,
                    iosInEvent2,
                    iosInEvent3,
                    iosInEvent4,
                    iosInEvent5,
                    iosOutEvent1,
                    iosOutEvent2,
                    iosOutEvent3,
                    iosOutEvent4,
                    iosOutEvent5,
                    iosInValue,
                    iosOut,
                    iosOutPosition
                }
            );
        }
    }
}
