/*
 * Defines two bool port descriptors that several block types in this namespace share as the same
 * objects. xn is a passive input marked with PortInputValuesUnqueuedAttribute, and xo is an active
 * output.
 */
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace A
{
    static partial class BoolPortDescriptors
    {
        public static int FirstValue;
        public static int SecondValue;
        public static readonly BoolPortDescriptor xn;
        public static readonly BoolPortDescriptor xo;
        static BoolPortDescriptors()
        {
            xn = new BoolPortDescriptor(OPS.K(65148), OPS.K(65148), PortDirection.In, AllowedPortModes.Passive, null, 1, 1);
            xo = new BoolPortDescriptor(OPS.K(65161), OPS.K(65180), PortDirection.Out, AllowedPortModes.Active, null, 1, 1);
            xn.AddAttributes(new PortInputValuesUnqueuedAttribute());
        }
    }
}
