using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Model
{
    /// <summary>
    /// Port descriptors shared by several blocks.
    /// </summary>
    public static class WorkflowConstants
    {
        /// <summary>
        /// The optional event input of a block: when the block has it, the block does its work only
        /// when this input fires.
        /// </summary>
        public static readonly IPortDescriptor ExecutionInput = new EventInPortDescriptor("ExecutionInput", "Execute");
    }
}
