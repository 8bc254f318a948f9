/*
 * Static descriptors for the Enabled block type: a boolean output port, one event input, True and
 * False event outputs, and a boolean State property readable at design time and runtime, default
 * false. The static constructor creates each descriptor first and assembles H from them last.
 * ENE's factory and ANE blocks both use H.
 */
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;

namespace A
{
    internal static partial class HNE
    {
        public static readonly IBlockType H;
        public static readonly EventInPortDescriptor acq;
        public static readonly EventOutPortDescriptor acr;
        public static readonly EventOutPortDescriptor E;
        public static readonly BoolBlockPropertyDescriptor acs;

        static HNE()
        {
            acp = new BoolPortDescriptor(@"Output Port", @"Output Port", PortDirection.Out,
                AllowedPortModes.Active, null, 1, 1);

            acq =
                new EventInPortDescriptor(@"Input Port",
                    @"The Input Event Port. Write here event description", null);

            acr =
                new EventOutPortDescriptor(@"True",
                    @"The True Event Port", null);

            E =
                new EventOutPortDescriptor(@"False",
                    @"The False Event Port", null);

            acs =
                new BoolBlockPropertyDescriptor(@"State", @"State", false,
                    WorkflowPropertyAccess.DesignTimeRuntimeReadable, null);

            IPortDescriptor[] Ports =
            {
                acp,
                acq, acr, E
            };

            BlockPropertyDescriptor[] Properties =
            {
                acs
            };

            // H is built after its ports and property, so both arrays hold finished descriptors
            // rather than unset fields.
            H = new BlockType(@"Enabled",  @"Enabled", true, Ports,
                Properties, null);
        }
    }
}
