/*
 * Creates RectVisibilityControlBlock instances for the slider block definition, giving each one
 * the RuntimeContent and design-time model supplied at construction. Each request first looks up
 * the design-time block by id. An unknown id yields null instead of a block; otherwise the
 * design-time block's TargetId becomes the runtime block's name.
 */
using Torverex.Content.Model;
using System;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks
{
    internal sealed class RectVisibilityControlBlockFactory : RuntimeBlockFactory
	{
		private readonly RuntimeContent _runtimeContent;
		private readonly IDesignTimeWorkflowModel _workflowModel;

		public RectVisibilityControlBlockFactory(RuntimeContent runtimeContent, IDesignTimeWorkflowModel workflowModel)
			: base(A.ActionPadSliderBlockDescriptors.Definition)
		{
			_runtimeContent = runtimeContent;
			_workflowModel = workflowModel;
		}

		internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel model, INotifyInitialized parentNotifyInitialized, Guid id, object parentId, WorkflowScheduleModes workflowScheduleMode, Guid blockKind)
		{
			RectVisibilityControlBlock result = null;
			IDesignTimeBlock baseBlock = _workflowModel.FindBlockByBlockId(id);
			if (baseBlock != null)
			{
				result = new RectVisibilityControlBlock(model, parentNotifyInitialized, _runtimeContent, id, parentId, workflowScheduleMode, blockKind, baseBlock.TargetId);
			}

			return result;
		}
	}
}
