/*
 * Builds the static type of a string exchange block, built once in the static constructor. It has
 * five passive string inputs, a passive double input, the event input PortTrigger, five active
 * string outputs and an active double output, after two ports taken from JNE. All fifteen
 * descriptors go into one array and then into Type, which has no block properties.
 */
using SympholightCore.Workflow.Blocks.SymplTrace.Model;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace A
{
    internal static partial class StringExchangeBlock
    {
        public static readonly IBlockType Type;
        public static readonly EventInPortDescriptor PortTrigger;

        static StringExchangeBlock()
        {
            tx = new StringPortDescriptor(EHC.H(28400), EHC.H(28419), PortDirection.In, AllowedPortModes.Passive);
            E = new StringPortDescriptor(EHC.H(28442), EHC.H(28461), PortDirection.In, AllowedPortModes.Passive);
            I = new StringPortDescriptor(EHC.H(28484), EHC.H(28505), PortDirection.In, AllowedPortModes.Passive);
            K = new StringPortDescriptor(EHC.H(28530), EHC.H(28547), PortDirection.In, AllowedPortModes.Passive);
            F = new StringPortDescriptor(EHC.H(28568), EHC.H(28589), PortDirection.In, AllowedPortModes.Passive);
            PortTrigger = new EventInPortDescriptor(EHC.H(28614), EHC.H(28629));
            U = new StringPortDescriptor(EHC.H(28646), EHC.H(28669), PortDirection.Out, AllowedPortModes.Active);
            T = new StringPortDescriptor(EHC.H(28694), EHC.H(28715), PortDirection.Out, AllowedPortModes.Active);
            Q = new StringPortDescriptor(EHC.H(28738), EHC.H(28761), PortDirection.Out, AllowedPortModes.Active);
            M = new StringPortDescriptor(EHC.H(28786), EHC.H(28809), PortDirection.Out, AllowedPortModes.Active);
            D = new StringPortDescriptor(EHC.H(28834), EHC.H(28861), PortDirection.Out, AllowedPortModes.Active);
            tz = new DoublePortDescriptor(EHC.H(28890), EHC.H(28917), PortDirection.In, AllowedPortModes.Passive);
            ua = new DoublePortDescriptor(EHC.H(28948), EHC.H(28977), PortDirection.Out, AllowedPortModes.Active, null);
            // Only the double output is marked to push its value again when a paused workflow
            // resumes; the string outputs are not.
            ua.AddAttributes(new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.PushPortValue));
            // The array size must match the fifteen listed entries: the two JNE ports come first,
            // then the inputs, the trigger and the outputs.
            IPortDescriptor[] propertyDescriptors = new IPortDescriptor[15]
            {
        JNE.aev,
        JNE.aew,
        tx,
        E,
        I,
        K,
        F,
        PortTrigger,
        U,
        T,
        Q,
        M,
        D,
        tz,
        ua
            };
            Type = new BlockType(EHC.H(29010), EHC.H(29053), false, propertyDescriptors, null);
        }
    }
}
