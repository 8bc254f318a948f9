/*
 * Design-time block for DataTypeAnyBlockType that adds nothing to DesignTimeBlock; its ports and
 * properties come from the block type passed to the base.
 */
using SympholightCore.Workflow.Model;
using System;

namespace SympholightCore.SharedBlocks.Misc.Model
{
    internal sealed class DataTypeAnyDesignTimeBlock : DesignTimeBlock
    {
        public DataTypeAnyDesignTimeBlock(IDesignTimeWorkflowModel model, double x, double y, Guid blockId, Guid parentId, WorkflowScheduleModes scheduleModes, Guid ownerId)
            : base(model, DataTypeAnyBlockType.Type, x, y, blockId, parentId, scheduleModes, ownerId)
        {

        }
    }
}
