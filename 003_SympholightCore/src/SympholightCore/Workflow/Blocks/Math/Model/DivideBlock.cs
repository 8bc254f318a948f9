using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Math.Model
{
    /// <summary>
    /// The divide block: the dividend port divided by the divisor (the second operand, "Input2",
    /// a property or, when switched, a port) gives the quotient. Its runtime is
    /// Runtime.DivideBlock.
    /// </summary>
    internal static class DivideBlock
    {
        public static readonly IBlockType Type;
        public static readonly InterchangeableInputDescriptor Divisor;

        static DivideBlock()
        {
            Divisor = new InterchangeableInputDescriptor(
                new DoublePortDescriptor("Input2", "Divisor", PortDirection.In, AllowedPortModes.Passive),
                new DoubleBlockPropertyDescriptor("Input2", "Divisor", 1d, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "Divisor"),
                InterchangeableInputType.Property);

            Type = new BlockType("Divide", "Divide", true,
                new IPortDescriptor[] { DivideBlockDescriptor.DividendInputPort, DivideBlockDescriptor.QuotientOutputPort },
                new BlockPropertyDescriptor[0],
                new[] { Divisor });
        }
    }
}
