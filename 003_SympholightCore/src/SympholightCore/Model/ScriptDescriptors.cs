using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Model
{
    /// <summary>
    /// The script block's type: its execute port (A.TriggerPortDescriptors, which the designer A.ScriptDesignTimeBlock switches on), the
    /// script class and static method it calls, and how long a call may take. Its inputs follow the
    /// method's parameters (named as they are); the runtime writes out and ref results to ports
    /// "<name>_out" and the return value to "Return".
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

        public static readonly IBlockType Block = new A.TriggerPortBlockType("Script", "Script", false,
            new IPortDescriptor[] { CommonDescriptors.EnablePort },
            new BlockPropertyDescriptor[] { ClassName, MethodName, Timeout });
    }
}
