using System;
using Torverex.Content.ActionPad.Controls.ApSetTextLabelControl.ContentModel;
using Torverex.Content.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Configuration;


namespace SympholightCore.ContentEditing.Workflow.Engine.Blocks.ActionPad.Controls.ApSetTextLabelControl
{
    /// <summary>
    /// Represents a factory that is able to create instances of actionpad set text label control configuration blocks.
    /// </summary>
    internal sealed class WbApSetTextLabelControlConfigurationFactory : RuntimeBlockFactory
    {
        private readonly RuntimeContent _content;
        private readonly IDesignTimeWorkflowModel _designTimeWorkflowModel;

        /// <param name="content">Runtime content.</param>
        /// <param name="designTimeWorkflowModel">Design time work flow.</param>
        public WbApSetTextLabelControlConfigurationFactory(RuntimeContent content, IDesignTimeWorkflowModel designTimeWorkflowModel) : base(WApSetTextLabelControlConfiguration.Instance)
        {
            // Unlike the label factory, no show file manager or engine is needed, since these
            // blocks react only to ports and properties.
            _content = content;
            _designTimeWorkflowModel = designTimeWorkflowModel;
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
            // Returns null when the block id is not in the design time model; no instance is
            // created for unknown blocks.
            WbApSetTextLabelControlConfiguration block = null;
            IDesignTimeBlock designTimeBlock = _designTimeWorkflowModel.FindBlockByBlockId(blockId);

            if (designTimeBlock != null)
            {
                // The design time block's target id selects which text field this configuration
                // block drives.
                block = new WbApSetTextLabelControlConfiguration(workflowModel, owner, _content, blockId, blockConfigurationDescriptor, designTimeBlock.TargetId, scheduleMode, guid);
            }

            return (block);
        }
    }
}
