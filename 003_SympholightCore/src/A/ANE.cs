/*
 * Design-time block bound to the HNE.H block type. ENE creates it, and it passes position,
 * identifiers and schedule mode straight to the base.
 */
using SympholightCore.Workflow.Model;
using System;

namespace A
{
    internal sealed class ANE : DesignTimeBlock
    {
        public ANE(IDesignTimeWorkflowModel V,
            double Left,
            double Top,
            Guid TypeMajorVersion,
            Guid TypeId,
            WorkflowScheduleModes ScheduleMode,
            Guid BlockId)
            : base(V, HNE.H, Left, Top, TypeMajorVersion, TypeId, ScheduleMode, BlockId)
        {
        }
    }
}
