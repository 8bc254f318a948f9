/*
 * Creates ImageBlock instances for the image block type, and every block it makes shares the
 * runtime content given to the factory's constructor. For each request the factory looks up the
 * design-time block by the given Guid. If the lookup finds nothing, the result is null and no
 * block is created.
 */
using Torverex.Content.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model.Descriptors;
using System;

namespace SympholightCore.Workflow.Blocks.Basic
{
    /// <summary>
    /// Factory; Image block.
    /// </summary>
    internal sealed class ImageBlockFactory : RuntimeBlockFactory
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
        public ImageBlockFactory(RuntimeContent content, Model.IDesignTimeWorkflowModel designTime)
            : base(ImageBlockType.BlockType)
        {
            // Both references are stored as given and are not checked for null. A null design-time
            // model therefore fails only when CreateRuntimeBlock runs.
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
            ImageBlock result = null;
            Model.IDesignTimeBlock block = this.designTimeModel.FindBlockByBlockId(targetId);
            if (block != null)
            {
                // The Guid parameter named targetId becomes the block's identifier. The block's
                // string target comes from the design-time block's TargetId.
                result = new ImageBlock(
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
