/*
 * Creates progress-bar runtime blocks, looking up the design-time block by model id to supply the
 * target id of the control each block binds to.
 */
using SympholightCore.Workflow.Engine;
using Torverex.Content.Model;
using SympholightCore.Workflow.Model;
using System;

namespace SympholightCore.ActionPad.Blocks.Runtime {
    internal sealed class ApProgressbarRuntimeBlockFactory : RuntimeBlockFactory {
        /// <summary>
        /// The same runtime content and design-time model are passed to every block this factory
        /// creates.
        /// </summary>
        private readonly RuntimeContent _runtimeContent;
        private readonly IDesignTimeWorkflowModel _designTimeWorkflowModel;

        public ApProgressbarRuntimeBlockFactory(RuntimeContent runtimeContent, IDesignTimeWorkflowModel designTimeWorkflowModel) : base(ApProgressbarBlockDescriptor.Instance) {
            _runtimeContent = runtimeContent;
            _designTimeWorkflowModel = designTimeWorkflowModel;
        }

        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel runtimeWorkflowModel, INotifyInitialized notifyInitialized, Guid blockModelId, object blockArguments, WorkflowScheduleModes workflowScheduleMode, Guid referenceId) {
            ApProgressbarRuntimeBlock runtimeBlock = null;
            // When the design-time model has no block with this id, the method returns null, so
            // callers must handle a missing block.
            IDesignTimeBlock designTimeBlock = _designTimeWorkflowModel.FindBlockByBlockId(blockModelId);
            if (designTimeBlock != null) {
                runtimeBlock = new ApProgressbarRuntimeBlock(runtimeWorkflowModel, notifyInitialized, _runtimeContent, blockModelId, blockArguments, workflowScheduleMode, referenceId, designTimeBlock.TargetId);
            }
            return runtimeBlock;
        }
    }
}
