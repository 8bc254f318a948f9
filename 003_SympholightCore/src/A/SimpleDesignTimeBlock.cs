using System;
using SympholightCore.Workflow.Blocks.SignalOperators.Nodes.Model;
using SympholightCore.Workflow.Model;

namespace A
{
	/// <inheritdoc />
	internal sealed class SimpleDesignTimeBlock: DesignTimeBlock
	{
		/// <inheritdoc />
		public SimpleDesignTimeBlock(IDesignTimeWorkflowModel workflowModel, double x, double y, Guid moduleId, Guid uniqueId, WorkflowScheduleModes scheduleMode, Guid instanceID)
			: base(workflowModel, WXM.K, x, y, moduleId, uniqueId, scheduleMode, instanceID, 80d) { }
	}
}
