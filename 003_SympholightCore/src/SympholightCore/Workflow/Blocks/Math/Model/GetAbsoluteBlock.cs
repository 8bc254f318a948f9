using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Math.Model
{
    /// <summary>
    /// The absolute value block: the input port without its sign gives the result. Its runtime
    /// is Runtime.GetAbsoluteBlock.
    /// </summary>
    internal static class GetAbsoluteBlock
    {
        public static readonly IBlockType Type;
        public static readonly DoublePortDescriptor InputPort;
        public static readonly DoublePortDescriptor ResultOutputPort;

        static GetAbsoluteBlock()
        {
            InputPort = new DoublePortDescriptor("Input", "Input", PortDirection.In, AllowedPortModes.Both);
            ResultOutputPort = new DoublePortDescriptor("Result", "Result", PortDirection.Out, AllowedPortModes.Both);

            Type = new BlockType("GetAbsolute", "Absolute value", true,
                new IPortDescriptor[] { InputPort, ResultOutputPort });
        }
    }
}
