using System;
using SympholightCore.Workflow.Blocks.Data.Flow;
using SympholightCore.Workflow.Model;

namespace A
{
	/// <inheritdoc />
	internal sealed class SimpleDesignTimeBlock: DesignTimeBlock
	{
		/// <inheritdoc />
		public SimpleDesignTimeBlock(IDesignTimeWorkflowModel workflowModel, double x, double y, Guid moduleId, Guid uniqueId, WorkflowScheduleModes scheduleMode, Guid instanceID)
			: base(workflowModel, LoggerDescriptor.Descriptor, x, y, moduleId, uniqueId, scheduleMode, instanceID, 80d) { }
	}
}
