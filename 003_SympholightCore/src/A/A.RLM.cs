/*
 * Design-time block of type JLM.Type, whose constructor forwards its arguments unchanged to the
 * base together with JLM.Type and a fixed 80.0.
 */
using System;

using SympholightCore.Workflow.Model;

namespace A
{
	internal sealed class RLM : DesignTimeBlock
	{
		public RLM(IDesignTimeWorkflowModel workflowModel, double x, double y, Guid tabView, Guid blockId, WorkflowScheduleModes scheduleMode, Guid scheduleInstance) : base(workflowModel, JLM.Type, x, y, tabView, blockId, scheduleMode, scheduleInstance, 80.0)
		{
		}
	}
}
