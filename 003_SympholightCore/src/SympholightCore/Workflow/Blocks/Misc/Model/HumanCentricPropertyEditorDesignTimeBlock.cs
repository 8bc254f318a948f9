/*
 * Design-time block for the property editor; it adds no members and forwards every constructor
 * argument to DesignTimeBlock, fixing the block type to HumanCentricPropertyEditorBlock.Type and
 * adding the constant 80.
 */
using System;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Misc.Model
{
	internal sealed class HumanCentricPropertyEditorDesignTimeBlock : DesignTimeBlock
	{

		public HumanCentricPropertyEditorDesignTimeBlock(
			IDesignTimeWorkflowModel containingModel,
			double x,
			double y,
			Guid id,
			Guid instanceId,
			WorkflowScheduleModes workflowScheduleMode,
			Guid scheduleId)
			: base(
				containingModel,
				HumanCentricPropertyEditorBlock.Type,
				x,
				y,
				id,
				instanceId,
				workflowScheduleMode,
				scheduleId,
				80d)
		{
			
		}
	}
}
