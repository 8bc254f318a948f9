/*
 * Design-time text channels block whose type is fixed to TextChannelsType.Type; unlike the
 * target-based blocks, it takes no target id.
 */
using System;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Blocks.Text
{
    internal sealed class TextChannelsBlock : DesignTimeBlock
    {
        public TextChannelsBlock(IDesignTimeWorkflowModel model, double x, double y, Guid id, Guid lineId, WorkflowScheduleModes scheduleMode, Guid collectionId)
            : base(model, TextChannelsType.Type, x, y, id, lineId, scheduleMode, collectionId, 80d)
        { }
    }
}
