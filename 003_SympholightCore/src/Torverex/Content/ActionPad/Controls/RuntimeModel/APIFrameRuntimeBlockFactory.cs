/*
 * Builds APIFrameRuntimeBlock instances for the iframe block descriptor, giving each one the
 * shared runtime content and a display name taken from the design-time model. CreateRuntimeBlock
 * looks up the design-time block by id and returns null when none is found, so callers must handle
 * a null result.
 */
using SympholightCore.Workflow.Engine;
using System;
using Torverex.Content.Model;
using SympholightCore.Workflow.Model;
using DA = Torverex.Content.ActionPad.Controls.ContentModel.ApIFrame.DescriptorAdaptor;

namespace Torverex.Content.ActionPad.Controls.RuntimeModel
{
    internal sealed class APIFrameRuntimeBlockFactory : RuntimeBlockFactory
    {
        #region Private Fields

        /// <summary>
        /// Handed unchanged to every block this factory creates.
        /// </summary>
        private readonly RuntimeContent _runtimeContent;
        private readonly IDesignTimeWorkflowModel _designTimeWorkflowModel;

        #endregion Private Fields

        #region Public Constructors

        public APIFrameRuntimeBlockFactory(RuntimeContent runtimeContent,
                                           IDesignTimeWorkflowModel designTimeWorkflowModel)
        : base(DA.Descriptor)
        {
            _runtimeContent = runtimeContent;
            _designTimeWorkflowModel = designTimeWorkflowModel;
        }

        #endregion Public Constructors

        #region Internal Methods

        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel runtimeWorkflowModel,
                                                      INotifyInitialized parent,
                                                      Guid blockId,
                                                      object owner,
                                                      WorkflowScheduleModes scheduling,
                                                      Guid scriptId)
        {
            APIFrameRuntimeBlock retval = null;
            // A missing design-time block yields null rather than an exception. When the block is
            // found, its TargetId becomes the runtime block's display name.
            IDesignTimeBlock designTimeBlock = _designTimeWorkflowModel.FindBlockByBlockId(blockId);

            if (designTimeBlock != null)
            {
                retval = new APIFrameRuntimeBlock(runtimeWorkflowModel, parent, _runtimeContent, blockId,
                                                  owner, designTimeBlock.TargetId, scheduling, scriptId);
            }

            return retval;
        }

        #endregion Internal Methods
    }
}
