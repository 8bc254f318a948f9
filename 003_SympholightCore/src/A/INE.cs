/*
 * Static descriptors for the block type used by KNE's factory and XNE blocks: a passive boolean
 * True/False input, True and False event outputs, and a boolean State property, default false. The
 * static constructor creates the descriptors before assembling them into H.
 */
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;

namespace A
{
    internal static partial class INE
    {
        public static readonly IBlockType H;
        public static readonly EventOutPortDescriptor acy;
        public static readonly EventOutPortDescriptor E;
        public static readonly BoolBlockPropertyDescriptor acz;

        static INE()
        {
            acx = new BoolPortDescriptor(@"True/False", @"True/False", PortDirection.In,
                AllowedPortModes.Passive, null, 1, 1);

            acy =
                new EventOutPortDescriptor(@"True",
                    @"True", null);

            E =
                new EventOutPortDescriptor(@"False",
                    @"False", null);

            acz =
                new BoolBlockPropertyDescriptor(@"State", @"State", false,
                    WorkflowPropertyAccess.DesignTimeRuntimeReadable, null);

            IPortDescriptor[] Ports =
            {
                acx,
                acy, E
            };

            BlockPropertyDescriptor[] Properties =
            {
                acz
            };

            // Unlike HNE.H, this type is built with false as its third argument and has no event
            // input port.
            H = new BlockType(@"Astronomic Condition",  @"Astronomic Info", false, Ports,
                Properties, null);
        }
    }
}
