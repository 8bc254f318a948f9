/*
 * Pairs each requested block id with its design-time block and passes the shared RuntimeContent
 * and the design-time TargetId to the new runtime block. Nothing is created when the design-time
 * block is missing.
 */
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
        /// Returns null when FindBlockByBlockId finds nothing. The configuration object becomes the
        /// block's design-time identifier, and parentId becomes its schedule instance.
        /// </summary>
        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel runtimeWorkflowModel, INotifyInitialized initializationTarget, Guid blockId, object configuration, WorkflowScheduleModes scheduleMode, Guid parentId) {
            ActionPadContentRuntimeBlock runtimeBlock = null;
            IDesignTimeBlock idesignTimeBlock = this.designTimeWorkflowModel.FindBlockByBlockId(blockId);
            if (idesignTimeBlock != null) {
                // TargetId fills ActionPadContentRuntimeBlock's targetId slot, which comes before scheduleMode
                // in its signature.
                runtimeBlock = new ActionPadContentRuntimeBlock(runtimeWorkflowModel, initializationTarget, this.runtimeContent, blockId, configuration, idesignTimeBlock.TargetId, scheduleMode, parentId);
            }
            return runtimeBlock;
        }
    }
}
