using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Math.Model
{
    /// <summary>
    /// Descriptors shared by the math blocks beyond their operands: the free text label a block can
    /// carry. It is not an operand, so the runtime blocks skip it when they read their inputs.
    /// </summary>
    internal static class ArithmeticalExtensionsMathBlockDescriptors
    {
        public static readonly StringBlockPropertyDescriptor LabelProperty =
            new StringBlockPropertyDescriptor("Label", "Label", string.Empty, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "Label", null);
    }
}
