/*
 * Declares the position control block type in its static constructor. It has two event inputs, a
 * passive Int64 value input, two event outputs and an Int64 value output, all named from
 * StringTable entries.
 */
using A;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Playback
{
    internal static class PositionControlType
    {
        public static readonly IBlockType Type;

        public static readonly EventInPortDescriptor iosInEvent1;
        public static readonly EventInPortDescriptor iosInEvent2;
        public static readonly Int64PortDescriptor iosInValue;
        public static readonly EventOutPortDescriptor iosOutEvent1;
        public static readonly EventOutPortDescriptor iosOutEvent2;
        public static readonly Int64PortDescriptor iosOutValue;

        static PositionControlType()
        {
            // Every port here takes separate table entries for its identifier and its display
            // name.
            iosInEvent1 = new EventInPortDescriptor(StringTable.Get(20440), StringTable.Get(20463), null);
            iosInEvent2 = new EventInPortDescriptor(StringTable.Get(20480), StringTable.Get(20503), null);
            iosInValue = new Int64PortDescriptor(StringTable.Get(20528), StringTable.Get(20543), PortDirection.In, AllowedPortModes.Passive, null, 1, 1);
            iosOutEvent1 = new EventOutPortDescriptor(StringTable.Get(20562), StringTable.Get(20587), null);
            iosOutEvent2 = new EventOutPortDescriptor(StringTable.Get(20614), StringTable.Get(20635), null);
            // Unlike the value outputs of the other types here, this output allows both port
            // modes. It is also the one port given the push-on-resume attribute below.
            iosOutValue = new Int64PortDescriptor(StringTable.Get(20658), StringTable.Get(20679), PortDirection.Out, AllowedPortModes.Both, null, 1, 1);

            iosOutValue.AddAttributes(new IPortAttribute[] { new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.PushPortValue) });

            // Created only after all six descriptors are assigned, because the ports array reads
            // the fields as they are at this moment.
            Type = new BlockType(
                StringTable.Get(20702),
                StringTable.Get(20749),
                fetchAndPropagatePortValuesOnConnect: false,
                ports: new IPortDescriptor[]
                {
                    iosInEvent1,
                    iosInEvent2,
                    iosInValue,
                    iosOutEvent1,
                    iosOutEvent2,
                    iosOutValue
                }
            );
        }
    }
}
