/*
 * Declares the shared part of the logic gate type: one boolean output port, an input count
 * property defaulting to 2 and an invert flag. The type lists no input ports. LogicGateBlock adds
 * them per block as interchangeable inputs according to the input count.
 */
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Misc
{
    internal static class LogicGateBlocks
    {
        public static readonly BoolPortDescriptor OutputPortDescriptor = new BoolPortDescriptor("IDOS_OUTPUT", "IDOS_OUTPUT", PortDirection.Out, AllowedPortModes.Both, null, 1, 1);

        /// <summary>
        /// Default 2 matches the minimum that LogicGateBlock enforces when this property is edited.
        /// </summary>
        public static readonly Int64BlockPropertyDescriptor InputCountDescriptor = new Int64BlockPropertyDescriptor("IDOS_INPUT_COUNT", "IDOS_INPUT_COUNT_LINE_DESC", 2L, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "IDOS_INPUT_COUNT_DESC", null);
        public static readonly BoolBlockPropertyDescriptor InvertOutputDescriptor = new BoolBlockPropertyDescriptor("IDOS_INVERT_OUTPUT", "IDOS_INVERT_OUTPUT_LINE_DESC", false, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "IDOS_INVERT_OUTPUT_DESC", null);

        public static readonly IBlockType Type = new BlockType("IDOS_LOGIC_GATE_TYPE", "IDOS_LOGIC_GATE", true, new IPortDescriptor[] {OutputPortDescriptor}, new BlockPropertyDescriptor[] {InputCountDescriptor, InvertOutputDescriptor});
    }
}
