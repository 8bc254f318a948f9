/*
 * Creates image blocks for the runtime workflow. It holds the content, design-time model and media
 * manager that are shared by every block it builds. For each requested instance id it looks up the
 * matching design-time block and passes that block's TargetId on as the object name.
 */
using System;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using Torverex.Content.ActionPad.Controls;
using Torverex.Content.Model;
using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Contracts.Internal.Common;
using Torverex.Contracts.Internal.Content;
using Torverex.Content.ActionPad.Controls.Data;
using Torverex.Content.MediaLibrary;

namespace SympholightCore.Workflows.Blocks.ImageAP
{
    internal sealed class ImageAPBlockDescriptorBase : RuntimeBlockFactory
    {
        private readonly RuntimeContent mContent;
        private readonly IDesignTimeWorkflowModel mDesignTimeModel;
        private readonly MediaManager mMediaManager;

        public ImageAPBlockDescriptorBase(RuntimeContent content, IDesignTimeWorkflowModel designTimeModel, MediaManager mediaManager)
            : base(BlockDescriptors.ImageAP)
        {
            mContent = content;
            mDesignTimeModel = designTimeModel;
            mMediaManager = mediaManager;
        }

        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel model, INotifyInitialized initialized, Guid instanceId, object obj, WorkflowScheduleModes scheduleMode, Guid sessionKey)
        {
            ImageAPBlock block = null;

            // When the design-time model has no block with this id, no runtime block is built and
            // null is returned.
            IDesignTimeBlock dBlock = this.mDesignTimeModel.FindBlockByBlockId(instanceId);

            if (dBlock != null)
                block = new ImageAPBlock(model, initialized, mContent, instanceId, obj, dBlock.TargetId, scheduleMode, sessionKey, mMediaManager);

            return block;
        }
    }
}
