using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using SympholightCore.Workflow.Model.DataTypes;

namespace A
{
    internal static partial class VSE
    {
        public static readonly IBlockType H;
        public static readonly BoolPortDescriptor aci;
        public static readonly EventInPortDescriptor acj;
        public static readonly EventOutPortDescriptor ack;
        public static readonly EventOutPortDescriptor E;
        /// <summary>
        /// The delay in seconds.
        /// </summary>
        public static double acl; //[s]
        public static readonly InterchangeableInputDescriptor acm;

        /// <summary>
        /// Declares the Time Delay block's ports and its delay setting.
        /// </summary>
        static VSE()
        {
            aci =
                new BoolPortDescriptor(@"Output Port", @"Output Port", PortDirection.Out,
                    AllowedPortModes.Active, null, 1, 1);

            acj =
                new EventInPortDescriptor(@"Input Port",
                    @"Input Port", null);

            ack =
                new EventOutPortDescriptor(@"Started",
                    @"The Starting Event Port", null);

            E =
                new EventOutPortDescriptor(@"Finished",
                    @"The Finishing Event Port", null);

            //the properties
            acm = new InterchangeableInputDescriptor(
                new DoublePortDescriptor(@"Delay Time", @"Delay Time", PortDirection.In,
                    AllowedPortModes.Passive, null, 1, 1),
                new DoubleBlockPropertyDescriptor(@"Delay Time", @"Delay Time", 1,
                    WorkflowPropertyAccess.DesignTimeRuntimeReadable, @"[s]", null),
                InterchangeableInputType.Property);

            IPortDescriptor[] Ports = {aci, acj, ack, E};
            // Limits the delay to 0.1 s through just under one day (86399.999 s).
            acm.PropertyDescriptor.AddAttributes(new BlockPropertyValueRangeAttribute(0.1, 86399.999));
            InterchangeableInputDescriptor[] Configs =
            {
                acm
            };

            H = new BlockType(@"Time Delay",
                @"Time Delay", true, Ports, null, Configs);
        }
    }
}
