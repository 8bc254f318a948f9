/*
 * Builds runtime template blocks for the workflow engine. The base factory is bound to
 * TemplateBlock.Type, and each CreateRuntimeBlock call returns a new TemplateRuntimeBlock built
 * from the given model, notifier, id, state and schedule settings, with a null last argument.
 */
using System;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Blocks.Misc.Engine
{
    public class TemplateRuntimeBlockFactory : RuntimeBlockFactory
    {
        public static TemplateRuntimeBlockFactory Instance = new TemplateRuntimeBlockFactory();
        
        public TemplateRuntimeBlockFactory() : base(TemplateBlock.Type)
        {
        }

        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel workflowModel, INotifyInitialized runtimeWorkflow, Guid id, object manufacturingState,
            WorkflowScheduleModes scheduleMode, Guid scheduleBlockId)
        {
            return new TemplateRuntimeBlock(workflowModel, runtimeWorkflow, id, manufacturingState, scheduleMode, scheduleBlockId, null);
        }
    }
}
