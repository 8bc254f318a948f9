using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace A
{
    /// <summary>
    /// Describes the value-changed block: a bool, number, integer or text on its input that differs
    /// from the one of the previous run fires Changed. Its runtime block is ValueChangedBlock, its
    /// designer block DataDesignTimeBlock; the type and port identifiers are this tree's own.
    /// </summary>
    internal static class ValueChangedBlockDescriptors
    {
        public static readonly IBlockType Definition;
        public static readonly ObjectPortDescriptor ValuePort;
        public static readonly EventOutPortDescriptor ChangedPort;

        static ValueChangedBlockDescriptors()
        {
            ValuePort = new ObjectPortDescriptor("Value", "Value", PortDirection.In);
            ChangedPort = new EventOutPortDescriptor("Changed", "Changed");
            Definition = new BlockType("ValueChanged", "Value changed", false, new IPortDescriptor[] { ValuePort, ChangedPort });
        }
    }
}
