/*
 * Design-time block for the DALI group target type. It fixes the block type to
 * DaliGroupTargetBlockDescriptors.BlockType and the last base argument to 80, and forwards
 * everything else to TargetBasedDesignTimeBlock.
 */
using SympholightCore.Workflow.Model;
using System;

namespace SympholightCore.Workflow.Blocks.Dali
{
    internal sealed class DaliGroupTargetDesignTimeBlock : TargetBasedDesignTimeBlock
    {
        public DaliGroupTargetDesignTimeBlock(IDesignTimeWorkflowModel designTimeWorkflowModel, string blockName, string targetId,
          double x, double y, Guid blockId, Guid mastertBlockId, WorkflowScheduleModes scheduleMode,
          Guid propertyScopeId) 
            : base(designTimeWorkflowModel, DaliGroupTargetBlockDescriptors.BlockType, blockName, targetId, x, y, blockId,
              mastertBlockId, scheduleMode, propertyScopeId, 80)
        {
        }
    }
}
