using SympholightCore.Workflow.Model;
using System;

namespace A
{
    /// <summary>
    /// Target-based design-time block that adds no behaviour to its base class.
    /// </summary>
    internal class PlainTargetBasedDesignTimeBlock : TargetBasedDesignTimeBlock
    {
        public PlainTargetBasedDesignTimeBlock(IDesignTimeWorkflowModel workflowModel, IBlockType blockType, string target, double x, double y, Guid blockId, Guid parentId, WorkflowScheduleModes scheduleModes, Guid instanceId) :
            base(workflowModel, blockType, target, x, y, blockId, parentId, scheduleModes, instanceId)
        {
        }
    }
}
