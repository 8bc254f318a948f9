using System;

namespace SympholightCore.Workflow.Model
{
    /// <summary>
    /// Where a block property is seen and who may write it; tested as bit flags.
    /// </summary>
    [Flags]
    public enum WorkflowPropertyAccess
    {
        DesignTimeOnly = 1,
        RuntimeOnly = 2,
        DesignTimeRuntimeReadable = DesignTimeOnly | RuntimeOnly,
        RuntimeReadWrite = RuntimeOnly | 4,
        FullAccess = DesignTimeRuntimeReadable | RuntimeReadWrite
    }
}
