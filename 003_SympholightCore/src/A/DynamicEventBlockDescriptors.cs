/*
 * Builds the block type for dynamic event blocks once. It has the shared bool output and input,
 * plus an event output and an event input that are both marked with
 * PortInputValuesUnqueuedAttribute, and it has no properties or interchangeable inputs.
 */
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace A
{
    static class DynamicEventBlockDescriptors
    {
        static DynamicEventBlockDescriptors()
        {
            EventOut = new EventOutPortDescriptor(OPS.K(65261), OPS.K(65286), null);
            EventIn = new EventInPortDescriptor(OPS.K(65305), OPS.K(65328), null);
            EventOut.AddAttributes(new PortInputValuesUnqueuedAttribute());
            EventIn.AddAttributes(new PortInputValuesUnqueuedAttribute());
            // Referencing BoolPortDescriptors here runs its static constructor first, so xo and xn
            // are non-null when they are placed in the array.
            IPortDescriptor[] port_descriptors = new IPortDescriptor[]
            {
                BoolPortDescriptors.xo,
                BoolPortDescriptors.xn,
                EventOut,
                EventIn
            };
            BlockPropertyDescriptor[] property_descriptors = new BlockPropertyDescriptor[0];
            Definition = new BlockType(OPS.K(65345), OPS.K(65368), true, port_descriptors, property_descriptors, null);
        }
        public static readonly IBlockType Definition;
        public static EventOutPortDescriptor EventOut;
        public static EventInPortDescriptor EventIn;
    }
}
