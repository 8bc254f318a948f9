using System;
using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Content.Model;
using Torverex.Contracts.Internal.Engine;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using A;


namespace SympholightCore.ContentEditing.Workflow.Engine.Blocks.ActionPad.Controls.ApLabel
{
    /// <summary>
    /// Represents a factory that is able to create instances of actionpad label control configuration blocks.
    /// </summary>
    internal sealed class WfbApLabelConfigurationFactory : RuntimeBlockFactory
    {
        private readonly RuntimeContent _content;
        private readonly IDesignTimeWorkflowModel _designTimeWorkflowModel;
        private readonly IShowFileManager _sfm;
        private readonly IEngineCoreInternal _engine;

        /// <param name="content">Runtime content.</param>
        /// <param name="designTimeWorkflowModel">Design time work flow.</param>
        public WfbApLabelConfigurationFactory(RuntimeContent content, IDesignTimeWorkflowModel designTimeWorkflowModel, IShowFileManager sfm, IEngineCoreInternal engine) : base(ActionPadLabelBlockDescriptors.Definition)
        {
            // Shared by every block this factory creates; each block subscribes to show file loads
            // and engine starts through these.
            _content = content;
            _designTimeWorkflowModel = designTimeWorkflowModel;
            _sfm = sfm;
            _engine = engine;
        }

        /// <summary>
        /// Creates a block instance using the specified arguments.
        /// </summary>
        /// <param name="workflowModel">The work flow model.</param>
        /// <param name="owner">The owner of the block.</param>
        /// <param name="blockId">The block id used to uniquely identify a block in a work flow.</param>
        /// <param name="blockConfigurationDescriptor">The shared configuration descriptor as defined by the design time work flow block.</param>
        /// <param name="scheduleMode">A <see cref="WorkflowScheduleModes"/> value that represents the scheduling mode of the block to be created.</param>
        /// <param name="guid">The guid of the runtime block (unique id of this block instance)</param>
        /// <returns>Returns a new block instance.</returns>
        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel workflowModel, INotifyInitialized owner, Guid blockId, object blockConfigurationDescriptor, WorkflowScheduleModes scheduleMode, Guid guid)
        {
            // Returns null when the design time model has no block with this id, so callers must
            // handle a missing instance.
            WfbApLabelConfiguration block = null;
            IDesignTimeBlock designTimeBlock = _designTimeWorkflowModel.FindBlockByBlockId(blockId);
            if (designTimeBlock != null)
            {
                // The target id comes from the design time block and ties the runtime block to its
                // label content object.
                block = new WfbApLabelConfiguration(workflowModel, owner, _content, blockId, blockConfigurationDescriptor, _sfm, _engine, designTimeBlock.TargetId, scheduleMode, guid);
            }

            return (block);
        }
    }
}
