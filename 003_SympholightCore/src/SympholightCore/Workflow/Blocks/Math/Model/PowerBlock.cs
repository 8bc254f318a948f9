using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Math.Model
{
    /// <summary>
    /// The power block: the base port raised to the exponent (the second operand, "Input2", a
    /// property or, when switched, a port) gives the result. Its runtime is Runtime.PowerBlock.
    /// </summary>
    internal static class PowerBlock
    {
        public static readonly IBlockType Type;
        public static readonly DoublePortDescriptor BaseInputPort;
        public static readonly InterchangeableInputDescriptor Exponent;
        public static readonly DoublePortDescriptor ResultOutputPort;

        static PowerBlock()
        {
            BaseInputPort = new DoublePortDescriptor("Base", "Base", PortDirection.In, AllowedPortModes.Both);
            ResultOutputPort = new DoublePortDescriptor("Result", "Result", PortDirection.Out, AllowedPortModes.Both);
            Exponent = new InterchangeableInputDescriptor(
                new DoublePortDescriptor("Input2", "Exponent", PortDirection.In, AllowedPortModes.Passive),
                new DoubleBlockPropertyDescriptor("Input2", "Exponent", 1d, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "Exponent"),
                InterchangeableInputType.Property);

            Type = new BlockType("Power", "Power", true,
                new IPortDescriptor[] { BaseInputPort, ResultOutputPort },
                new BlockPropertyDescriptor[0],
                new[] { Exponent });
        }
    }
}
