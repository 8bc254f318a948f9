using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using System;
using Torverex.Content.Model;
using Torverex.Content.ActionPad.Controls;
using Torverex.Scripting.Compatibility;

namespace A {
    /// <summary>
    /// Creates EQB blocks for ActionPadContentBlockDescriptors.Definition definitions.
    /// </summary>
    internal sealed class BQB : RuntimeBlockFactory {
        private readonly RuntimeContent runtimeContent;
        private readonly IDesignTimeWorkflowModel designTimeWorkflowModel;
        public BQB(RuntimeContent runtimeContent, IDesignTimeWorkflowModel designTimeWorkflowModel) : base(ActionPadContentBlockDescriptors.Definition) {
            this.runtimeContent = runtimeContent;
            this.designTimeWorkflowModel = designTimeWorkflowModel;
        }

        /// <summary>
        /// Null when no design-time block matches blockId.
        /// </summary>
        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel runtimeWorkflowModel, INotifyInitialized notifyDesignBlockInitialized, Guid blockId, object designBlock, WorkflowScheduleModes scheduleMode, Guid targetId) {
            EQB eQB = null;
            IDesignTimeBlock idesignTimeBlock = this.designTimeWorkflowModel.FindBlockByBlockId(blockId);
            if (idesignTimeBlock != null) {
                // TargetId fills EQB's friendly identifier slot, which comes before scheduleMode
                // in its signature.
                eQB = new EQB(runtimeWorkflowModel, notifyDesignBlockInitialized, this.runtimeContent, blockId, designBlock, idesignTimeBlock.TargetId, scheduleMode, targetId);
            }
            return eQB;
        }
    }
}
