/*
 * Builds RectBlock instances for the rect block type, and every block it makes uses the runtime
 * content passed to the factory's constructor. Each request looks up the design-time block by its
 * Guid. If the lookup fails, the result is null and no block is created.
 */
using Torverex.Content.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model.Descriptors;
using System;

namespace SympholightCore.Workflow.Blocks.Basic
{
    /// <summary>
    /// Factory; Rect block.
    /// </summary>
    internal sealed class RectBlockFactory : RuntimeBlockFactory
    {
        /// <summary>
        /// Content model.
        /// </summary>
        private readonly RuntimeContent content;

        /// <summary>
        /// Design time model.
        /// </summary>
        private readonly Model.IDesignTimeWorkflowModel designTimeModel;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="content">
        /// Content model.
        /// </param>
        /// <param name="designTime">
        /// Design time model.
        /// </param>
        public RectBlockFactory(RuntimeContent content, Model.IDesignTimeWorkflowModel designTime)
            : base(RectBlockType.BlockType)
        {
            // The content and the design-time model are stored without null checks. A null
            // design-time model fails only when CreateRuntimeBlock is called.
            this.content = content;
            this.designTimeModel = designTime;
        }

        /// <inheritdoc/>
        internal override RuntimeBlock CreateRuntimeBlock(
            RuntimeWorkflowModel model,
            INotifyInitialized notify,
            Guid targetId,
            object data,
            Workflow.Model.WorkflowScheduleModes scheduleMode,
            Guid runtimeId)
        {
            RectBlock result = null;
            Model.IDesignTimeBlock block = this.designTimeModel.FindBlockByBlockId(targetId);
            if (block != null)
            {
                // The Guid parameter named targetId becomes the block's identifier. The string
                // target passed on is the design-time block's TargetId.
                result = new RectBlock(
                    model,
                    notify,
                    this.content,
                    targetId,
                    data,
                    block.TargetId,
                    scheduleMode,
                    runtimeId);
            }

            return result;
        }
    }
}
