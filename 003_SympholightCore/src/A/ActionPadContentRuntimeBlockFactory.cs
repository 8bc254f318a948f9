using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using System;
using Torverex.Content.Model;
using Torverex.Content.ActionPad.Controls;
using Torverex.Scripting.Compatibility;

namespace A {
    /// <summary>
    /// Creates ActionPadContentRuntimeBlock blocks for ActionPadContentBlockDescriptors.Definition definitions.
    /// </summary>
    internal sealed class ActionPadContentRuntimeBlockFactory : RuntimeBlockFactory {
        private readonly RuntimeContent runtimeContent;
        private readonly IDesignTimeWorkflowModel designTimeWorkflowModel;
        public ActionPadContentRuntimeBlockFactory(RuntimeContent runtimeContent, IDesignTimeWorkflowModel designTimeWorkflowModel) : base(ActionPadContentBlockDescriptors.Definition) {
            this.runtimeContent = runtimeContent;
            this.designTimeWorkflowModel = designTimeWorkflowModel;
        }

        /// <summary>
        /// Null when no design-time block matches blockId.
        /// </summary>
        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel runtimeWorkflowModel, INotifyInitialized notifyDesignBlockInitialized, Guid blockId, object designBlock, WorkflowScheduleModes scheduleMode, Guid targetId) {
            ActionPadContentRuntimeBlock runtimeBlock = null;
            IDesignTimeBlock idesignTimeBlock = this.designTimeWorkflowModel.FindBlockByBlockId(blockId);
            if (idesignTimeBlock != null) {
                // TargetId fills ActionPadContentRuntimeBlock's friendly identifier slot, which comes before scheduleMode
                // in its signature.
                runtimeBlock = new ActionPadContentRuntimeBlock(runtimeWorkflowModel, notifyDesignBlockInitialized, this.runtimeContent, blockId, designBlock, idesignTimeBlock.TargetId, scheduleMode, targetId);
            }
            return runtimeBlock;
        }
    }
}
