/*
 * Design-time controller block: a target-based block of the controller type that only passes its
 * target, display name, position and identifiers to TargetBasedDesignTimeBlock.
 */
using System;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Blocks.SymplTrace.Model
{
    /// <summary>
    /// Design-time block bound to a tracking controller device
    /// </summary>
    internal sealed class SymplTraceControllerDesignTimeBlock : TargetBasedDesignTimeBlock
    {
        public SymplTraceControllerDesignTimeBlock(
            IDesignTimeWorkflowModel model,
            string target,
            string targetDisplayName,
            double x,
            double y,
            Guid registrationIdentifier,
            Guid cloningToken,
            WorkflowScheduleModes scheduleMode,
            Guid id)
            : base(model, SymplTraceControllerBlock.Type, target, targetDisplayName, x, y,
                registrationIdentifier, cloningToken, scheduleMode, id)
        {
        }
    }
}
