/*
 * Design-time block of type NLM.Type, whose constructor passes position, ids and schedule mode to
 * the base along with NLM.Type and a fixed 80.0.
 */
using System;

using SympholightCore.Workflow.Model;

namespace A
{
	internal sealed class VLM : DesignTimeBlock
	{
		public VLM(IDesignTimeWorkflowModel workflowModel, double x, double y, Guid id, Guid hyperlinkBlockId, WorkflowScheduleModes scheduleMode, Guid semanticBlockId) : base(workflowModel, NLM.Type, x, y, id, hyperlinkBlockId, scheduleMode, semanticBlockId, 80.0)
		{
		}
	}
}
