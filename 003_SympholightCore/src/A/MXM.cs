using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace A
{
    /// <summary>
    /// Describes the value-changed block: a bool, number, integer or text on its input that differs
    /// from the one of the previous run fires Changed. Its runtime block is ValueChangedBlock, its
    /// designer block DataDesignTimeBlock; the type and port identifiers are this tree's own.
    /// </summary>
    internal static class MXM
    {
        public static readonly IBlockType K;
        public static readonly ObjectPortDescriptor xb;
        public static readonly EventOutPortDescriptor xc;

        static MXM()
        {
            xb = new ObjectPortDescriptor("Value", "Value", PortDirection.In);
            xc = new EventOutPortDescriptor("Changed", "Changed");
            K = new BlockType("ValueChanged", "Value changed", false, new IPortDescriptor[] { xb, xc });
        }
    }
}
