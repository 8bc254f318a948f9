using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Data.Source
{
    /// <summary>
    /// The duplicator block: each value that arrives at its input goes out at InputPort (the port
    /// that feeds the inputs of the blocks connected to it), so one value reaches many blocks; a
    /// duplicator without that data port fires its Execute event instead. Its type and port ids
    /// are this tree's own.
    /// </summary>
    internal static class DuplicatorDescriptor
    {
        public static readonly DataPortDescriptor Input = new ObjectPortDescriptor("In", "In", PortDirection.In, AllowedPortModes.Both);

        public static readonly DataPortDescriptor InputPort = new ObjectPortDescriptor("Out", "Out", PortDirection.Out, AllowedPortModes.Active);

        public static readonly EventOutPortDescriptor Execute = new EventOutPortDescriptor("Execute", "Execute", null);

        public static readonly IBlockType Descriptor = new BlockType("Duplicator", "Duplicator", false, new IPortDescriptor[] { Input, InputPort }, new BlockPropertyDescriptor[0]);
    }
}
