/*
 * Design-time block bound to the INE.H block type. KNE creates it, and it passes position,
 * identifiers and schedule mode straight to the base.
 */
using SympholightCore.Workflow.Model;
using System;

namespace A
{
    internal sealed class XNE : DesignTimeBlock
    {
        public XNE(IDesignTimeWorkflowModel V,
            double Left,
            double Top,
            Guid TypeMajorVersion,
            Guid TypeId,
            WorkflowScheduleModes ScheduleMode,
            Guid BlockId)
            : base(V, INE.H, Left, Top, TypeMajorVersion, TypeId, ScheduleMode, BlockId)
        {
        }
    }
}
