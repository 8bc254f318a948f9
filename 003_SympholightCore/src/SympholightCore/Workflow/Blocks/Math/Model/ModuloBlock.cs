using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Math.Model
{
    /// <summary>
    /// The modulo block: the remainder of the dividend port divided by the divisor (the second
    /// operand, "Input2", a property or, when switched, a port). Its runtime is
    /// Runtime.ModuloBlock.
    /// </summary>
    internal static class ModuloBlock
    {
        public static readonly IBlockType Type;
        public static readonly DoublePortDescriptor DividendInputPort;
        public static readonly InterchangeableInputDescriptor Divisor;
        public static readonly DoublePortDescriptor RemainderOutputPort;

        static ModuloBlock()
        {
            DividendInputPort = new DoublePortDescriptor("Dividend", "Dividend", PortDirection.In, AllowedPortModes.Both);
            RemainderOutputPort = new DoublePortDescriptor("Remainder", "Remainder", PortDirection.Out, AllowedPortModes.Both);
            Divisor = new InterchangeableInputDescriptor(
                new DoublePortDescriptor("Input2", "Divisor", PortDirection.In, AllowedPortModes.Passive),
                new DoubleBlockPropertyDescriptor("Input2", "Divisor", 1d, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "Divisor"),
                InterchangeableInputType.Property);

            Type = new BlockType("Modulo", "Modulo", true,
                new IPortDescriptor[] { DividendInputPort, RemainderOutputPort },
                new BlockPropertyDescriptor[0],
                new[] { Divisor });
        }
    }
}
