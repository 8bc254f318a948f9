/*
 * Creates the design-time form of the comparison block: a sealed TargetBasedDesignTimeBlock whose
 * constructor passes every argument unchanged to the base and adds the constant 80.
 */
using System;

using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Model.DesignTime.Blocks.Misc
{
    internal sealed class CompareBlock : TargetBasedDesignTimeBlock
    {
        #region Constructor
        public CompareBlock(IDesignTimeWorkflowModel parentModel, IBlockType type, string id, double x, double y, Guid moduleId, Guid typeId, WorkflowScheduleModes scheduleMode, Guid instanceId)
            : base(parentModel, type, id, x, y, moduleId, typeId, scheduleMode, instanceId, 80)
        {
        }
        #endregion
    }
}
