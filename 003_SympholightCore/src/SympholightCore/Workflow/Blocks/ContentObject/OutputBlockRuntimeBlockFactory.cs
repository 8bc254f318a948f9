/*
 * Creates an OutputBlockRuntimeBlock for each requested id of OutputBlock.Type. Every block it
 * creates receives the same content model that was given to the factory.
 */
using Torverex.Content.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using System;

namespace SympholightCore.Workflow.Blocks.ContentObject
{
    internal sealed class OutputBlockRuntimeBlockFactory :
        RuntimeBlockFactory
    {
        /// <summary>
        /// Shared by every created block; it is not checked here, but each block subscribes to it
        /// in its constructor.
        /// </summary>
        private readonly RuntimeContent _daasContentModel;
        
        public OutputBlockRuntimeBlockFactory(RuntimeContent daasContentModel) :
            base(OutputBlock.Type)
        {
            _daasContentModel = daasContentModel;
        }

        internal override RuntimeBlock CreateRuntimeBlock(
            RuntimeWorkflowModel workflowModel,
            INotifyInitialized nofityInitialized,
            Guid id,
            object context,
            WorkflowScheduleModes scheduleMode,
            Guid workflowScheduleId)
        {
            // No design-time lookup happens here; every call returns a new block.
            return new OutputBlockRuntimeBlock(workflowModel,
                nofityInitialized,
                id,
                context,
                _daasContentModel,
                scheduleMode,
                workflowScheduleId);
        }
    }
}
