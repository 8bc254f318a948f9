using System;

namespace SympholightCore.Workflow.Engine
{
    /// <summary>
    /// A runtime block that reports the end of each of its executions, so the designer can
    /// refresh what the block shows.
    /// </summary>
    internal interface TriggeredBlockExecution
    {
        event EventHandler ExecutionEnd;
    }
}
