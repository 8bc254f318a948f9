using System;

using SympholightCore.Workflow.Model;

namespace A
{
	internal sealed class RLM : DesignTimeBlock
	{
		public RLM(IDesignTimeWorkflowModel workflowModel, double x, double y, Guid id, Guid hyperlinkBlockId, WorkflowScheduleModes scheduleMode, Guid semanticBlockId) : base(workflowModel, JLM.Type, x, y, id, hyperlinkBlockId, scheduleMode, semanticBlockId, 80.0)
		{
		}
	}
}
