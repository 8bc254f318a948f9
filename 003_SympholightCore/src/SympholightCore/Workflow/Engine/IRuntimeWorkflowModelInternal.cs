/*
 * Runtime workflow view that exposes its blocks and a paused flag, and looks up a single block by
 * Guid.
 */
using System;
using System.Collections.Generic;

namespace SympholightCore.Workflow.Engine
{
    public interface IRuntimeWorkflowModelInternal
    {
        IEnumerable<IRuntimeBlockInternal> Blocks { get; }
        bool WorkflowPaused { get; }

        IRuntimeBlockInternal FindBlock(Guid id);
    }
}
