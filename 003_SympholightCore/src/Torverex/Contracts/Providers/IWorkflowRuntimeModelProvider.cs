using System;
using System.Collections.Generic;
using Torverex.Contracts.Workflow;

namespace Torverex.Contracts.Providers
{
    /// <summary>
    /// Gives access to the blocks of the running workflow.
    /// </summary>
    public interface IWorkflowRuntimeModelProvider
    {
        IEnumerable<IRuntimeBlock> Blocks { get; }
        IRuntimeBlock FindBlock(Guid blockId);
        IEnumerable<IRuntimeBlock> GetBlocksByType(WorkflowBlockType type);
    }
}
