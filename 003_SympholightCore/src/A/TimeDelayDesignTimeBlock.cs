using SympholightCore.Workflow.Model;
using System;

namespace A
{
    internal sealed class TimeDelayDesignTimeBlock : DesignTimeBlock
    {
        /// <summary>
        /// A design-time instance of the Time Delay block type.
        /// </summary>
        public TimeDelayDesignTimeBlock(IDesignTimeWorkflowModel V,
            double Left, double Top, Guid TypeMajorVersion, Guid TypeId, WorkflowScheduleModes ScheduleMode, Guid BlockId)
            : base(V, TimeDelayBlockDescriptors.Definition, Left, Top, TypeMajorVersion, TypeId, ScheduleMode, BlockId)
        {
        }
    }
}
