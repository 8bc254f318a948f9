using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Model
{
    /// <summary>
    /// The script block's type: a trigger, the script class and static method it calls, and how
    /// long a call may take. Its data ports follow the method's parameters (named as they are,
    /// "<name>_out" for out and ref results, "Return" for the return value).
    /// </summary>
    static class ScriptDescriptors
    {
        public static readonly StringBlockPropertyDescriptor ClassName = new StringBlockPropertyDescriptor("ClassName", "Class",
            string.Empty, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "The script class whose method the block calls.");

        public static readonly StringBlockPropertyDescriptor MethodName = new StringBlockPropertyDescriptor("MethodName", "Method",
            string.Empty, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "The public static method of the script class that the block calls.");

        /// <summary>
        /// In milliseconds; 0 or less waits for the call without limit.
        /// </summary>
        public static readonly Int64BlockPropertyDescriptor Timeout = new Int64BlockPropertyDescriptor("Timeout", "Timeout",
            0, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "How long the block waits for the script call, in milliseconds (0: no limit).");

        public static readonly IBlockType Block = new BlockType("Script", "Script", false,
            new IPortDescriptor[] { CommonDescriptors.EnablePort, EventPortDescriptors.Trigger },
            new BlockPropertyDescriptor[] { ClassName, MethodName, Timeout });
    }
}
