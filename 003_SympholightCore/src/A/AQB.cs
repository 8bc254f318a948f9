/*
 * Builds HQB runtime blocks for the definition passed to the base as ETB.H. The RuntimeContent and
 * design-time model are captured once at construction and shared by every block it creates.
 */
using Torverex.Contracts.DataContainers;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using System;
using Torverex.Content.ActionPad.Properties;
using Torverex.Content.Model;
using Torverex.Content.ActionPad.Controls;
using Torverex.Scripting.Compatibility;

namespace A {
    internal sealed class AQB : RuntimeBlockFactory {
        private readonly RuntimeContent runtimeContent;
        private readonly IDesignTimeWorkflowModel designTimeWorkflowModel;
        public AQB(RuntimeContent runtimeContent, IDesignTimeWorkflowModel designTimeWorkflowModel) : base(ETB.H) {
            this.runtimeContent = runtimeContent;
            this.designTimeWorkflowModel = designTimeWorkflowModel;
        }

        /// <summary>
        /// Returns null when the design-time model has no block with blockId, so callers must
        /// handle that case. Otherwise the design-time block's TargetId becomes HQB's
        /// friendlyIdentifier, and the Guid targetId is passed through unchanged.
        /// </summary>
        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel runtimeWorkflowModel, INotifyInitialized notifyDesignBlockInitialized, Guid blockId, object designBlock, WorkflowScheduleModes scheduleMode, Guid targetId) {
            HQB hQB = null;
            IDesignTimeBlock idesignTimeBlock = this.designTimeWorkflowModel.FindBlockByBlockId(blockId);
            if (idesignTimeBlock != null) {
                hQB = new HQB(runtimeWorkflowModel, notifyDesignBlockInitialized, this.runtimeContent, blockId, designBlock, scheduleMode, targetId, idesignTimeBlock.TargetId);
            }
            return hQB;
        }
    }
}
