/*
 * Declares the text channels block type in its static constructor. It has five passive string
 * inputs, an event input, five active string outputs, a passive double input and an active double
 * output, plus the shared enabled-in and enabled-out ports. All descriptor names come from
 * StringTable entries, and the double output pushes its value when resuming after a pause.
 */
using A;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Text
{
    internal static class TextChannelsType
    {
        public static readonly IBlockType Type;

        public static readonly StringPortDescriptor iosIn1;
        public static readonly StringPortDescriptor iosIn2;
        public static readonly StringPortDescriptor iosIn3;
        public static readonly StringPortDescriptor iosIn4;
        public static readonly StringPortDescriptor iosIn5;
        public static readonly EventInPortDescriptor iosInEvent;
        public static readonly StringPortDescriptor iosOut1;
        public static readonly StringPortDescriptor iosOut2;
        public static readonly StringPortDescriptor iosOut3;
        public static readonly StringPortDescriptor iosOut4;
        public static readonly StringPortDescriptor iosOut5;
        public static readonly DoublePortDescriptor iosInValue;
        public static readonly DoublePortDescriptor iosOutValue;

        static TextChannelsType()
        {
            // The five inputs and five outputs are built the same way and differ only in table
            // entries and direction. Adding a sixth channel would need a new field, a descriptor
            // here and an entry in the ports array.
            iosIn1 = new StringPortDescriptor(StringTable.Get(21067), StringTable.Get(21086), PortDirection.In, AllowedPortModes.Passive, null, 1, 1);
            iosIn2 = new StringPortDescriptor(StringTable.Get(21109), StringTable.Get(21128), PortDirection.In, AllowedPortModes.Passive, null, 1, 1);
            iosIn3 = new StringPortDescriptor(StringTable.Get(21151), StringTable.Get(21172), PortDirection.In, AllowedPortModes.Passive, null, 1, 1);
            iosIn4 = new StringPortDescriptor(StringTable.Get(21197), StringTable.Get(21214), PortDirection.In, AllowedPortModes.Passive, null, 1, 1);
            iosIn5 = new StringPortDescriptor(StringTable.Get(21235), StringTable.Get(21256), PortDirection.In, AllowedPortModes.Passive, null, 1, 1);
            iosInEvent = new EventInPortDescriptor(StringTable.Get(21281), StringTable.Get(21296), null);
            iosOut1 = new StringPortDescriptor(StringTable.Get(21313), StringTable.Get(21336), PortDirection.Out, AllowedPortModes.Active, null, 1, 1);
            iosOut2 = new StringPortDescriptor(StringTable.Get(21361), StringTable.Get(21382), PortDirection.Out, AllowedPortModes.Active, null, 1, 1);
            iosOut3 = new StringPortDescriptor(StringTable.Get(21405), StringTable.Get(21428), PortDirection.Out, AllowedPortModes.Active, null, 1, 1);
            iosOut4 = new StringPortDescriptor(StringTable.Get(21453), StringTable.Get(21476), PortDirection.Out, AllowedPortModes.Active, null, 1, 1);
            iosOut5 = new StringPortDescriptor(StringTable.Get(21501), StringTable.Get(21528), PortDirection.Out, AllowedPortModes.Active, null, 1, 1);
            iosInValue = new DoublePortDescriptor(StringTable.Get(21557), StringTable.Get(21584), PortDirection.In, AllowedPortModes.Passive, null, 1, 1);
            iosOutValue = new DoublePortDescriptor(StringTable.Get(21615), StringTable.Get(21644), PortDirection.Out, AllowedPortModes.Active, null, 1, 1);

            // iosOutValue is the only port here given the push-on-resume attribute; the string
            // outputs get none.
            iosOutValue.AddAttributes(new IPortAttribute[] { new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.PushPortValue) });

            // The named arguments show that the first two BlockType parameters are the identifier
            // and display name, as in the other types. The array is built after all descriptors
            // are assigned, so it holds no nulls. The shared EnabledIn and EnabledOut descriptors
            // are listed ahead of this type's own ports, for fifteen ports in all.
            Type = new BlockType(
                identifier: StringTable.Get(21677),
                displayName: StringTable.Get(21720),
                fetchAndPropagatePortValuesOnConnect: false,
                ports: new IPortDescriptor[]
                {
                    CommonPortDescriptors.EnabledIn,
                    CommonPortDescriptors.EnabledOut,
                    iosIn1,
                    iosIn2,
                    iosIn3,
                    iosIn4,
                    iosIn5,
                    iosInEvent,
                    iosOut1,
                    iosOut2,
                    iosOut3,
                    iosOut4,
                    iosOut5,
                    iosInValue,
                    iosOutValue
                }
            );
        }
    }
}
