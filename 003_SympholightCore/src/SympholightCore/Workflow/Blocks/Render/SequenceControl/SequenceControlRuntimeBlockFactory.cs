/*
 * Builds the render sequence-control runtime block for a workflow block id, taking its target id
 * from the matching block in the design-time workflow and sharing the injected runtime content
 * with every block it creates.
 */
using System;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using Torverex.Content.Model;

namespace SympholightCore.Workflow.Blocks.Render.SequenceControl
{
    internal sealed class SequenceControlRuntimeBlockFactory : RuntimeBlockFactory
    {
        private readonly RuntimeContent _content;
        private readonly IDesignTimeWorkflowModel _designTimeWorkflow;

        public SequenceControlRuntimeBlockFactory(RuntimeContent content, IDesignTimeWorkflowModel designTimeWorkflow) : base(SequenceControl.Descriptor)
        {
            _content = content;
            _designTimeWorkflow = designTimeWorkflow;
        }

        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel parent, INotifyInitialized blockNotify, Guid workflowBlockId, object bridgeHandle, WorkflowScheduleModes scheduleMode, Guid workflowTemplateId)
        {
            SequenceControlRuntimeBlock runtimeBlock = null;

            var designTimeBlock = _designTimeWorkflow.FindBlockByBlockId(workflowBlockId);
            // With no matching design-time block there is no target id, so null is returned and no
            // runtime block is built.
            if (designTimeBlock != null)
            {
                runtimeBlock = new SequenceControlRuntimeBlock(parent, blockNotify, _content, workflowBlockId, bridgeHandle, scheduleMode, workflowTemplateId, designTimeBlock.TargetId);
            }

            return runtimeBlock;
        }
    }
}
