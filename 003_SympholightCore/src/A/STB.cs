/*
 * Creates VTB runtime blocks for the definition passed to the base as NUB.H. Each one receives the
 * shared RuntimeContent, the design-time model lookup and a MediaManager, all captured at
 * construction.
 */
using Torverex.Contracts.DataContainers;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using System;
using Torverex.Content.ActionPad.Properties;
using Torverex.Content.Model;
using Torverex.Content.ActionPad.Controls;


namespace A {
    internal sealed class STB : RuntimeBlockFactory {
        private readonly RuntimeContent runtimeContent;
        private readonly IDesignTimeWorkflowModel designTimeWorkflowModel;
        private readonly Torverex.Content.MediaLibrary.MediaManager mediaManager;
        public STB(RuntimeContent runtimeContent, IDesignTimeWorkflowModel designTimeWorkflowModel, Torverex.Content.MediaLibrary.MediaManager mediaManager) : base(NUB.H) {
            this.runtimeContent = runtimeContent;
            this.designTimeWorkflowModel = designTimeWorkflowModel;
            this.mediaManager = mediaManager;
        }

        /// <summary>
        /// Returns null when the design-time model lacks the block. Otherwise the design-time
        /// TargetId is passed before scheduleMode, and the Guid targetId and mediaManager come
        /// after it.
        /// </summary>
        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel runtimeWorkflowModel, INotifyInitialized notifyDesignBlockInitialized, Guid blockId, object designBlock, WorkflowScheduleModes scheduleMode, Guid targetId) {
            VTB vTB = null;
            IDesignTimeBlock idesignTimeBlock = this.designTimeWorkflowModel.FindBlockByBlockId(blockId);
            if (idesignTimeBlock != null) {
                vTB = new VTB(runtimeWorkflowModel, notifyDesignBlockInitialized, this.runtimeContent, blockId, designBlock, idesignTimeBlock.TargetId, scheduleMode, targetId, this.mediaManager);
            }
            return vTB;
        }
    }
}
