using System;
using Torverex.Contracts.Internal.EventArgs;

namespace SympholightCore.Workflow.Model
{
    /// <summary>
    /// The edit tab of a workflow template: the template's own block, whose id is the tab's id, and
    /// the blocks placed on that tab.
    /// </summary>
    public class WorkflowTemplateModel : IWorkflowTabModel
    {
        private readonly DesignTimeBlockTemplateModel templateBlock;

        /// <summary>
        /// Creates a new template with its template block, made by the model's template block
        /// factory; the block's id is the template's id and the block sits on its own tab.
        /// </summary>
        internal WorkflowTemplateModel(IDesignTimeWorkflowModel owner, string templateName, Guid id)
        {
            templateBlock = (DesignTimeBlockTemplateModel)owner.BlockDictionary[Blocks.Misc.Model.TemplateBlock.Type].CreateBlockCore(owner, null, 0.0, 0.0, id, id, WorkflowScheduleModes.Unspecified, Guid.Empty);
            templateBlock.DisplayName = templateName;
        }

        /// <summary>
        /// Opens an existing template block for editing.
        /// </summary>
        internal WorkflowTemplateModel(DesignTimeBlockTemplateModel templateBlock)
        {
            this.templateBlock = templateBlock;
        }

        internal DesignTimeBlockTemplateModel TemplateBlock
        {
            get { return templateBlock; }
        }

        public Guid TemplateBlockId
        {
            get { return templateBlock.Id; }
        }

        /// <summary>
        /// The template's key in the designer's template list.
        /// </summary>
        public Guid TemplateId
        {
            get { return templateBlock.TemplateId; }
        }

        /// <summary>
        /// The template's name, kept as the display name of its block.
        /// </summary>
        public string TabName
        {
            get { return templateBlock.DisplayName; }
            set
            {
                var oldName = templateBlock.DisplayName;
                templateBlock.DisplayName = value;
                TabNameChanged?.Invoke(this, new ValueChangedEventArgs<string>(oldName, value));
            }
        }

        /// <summary>
        /// The template's version, kept by its block.
        /// </summary>
        public int Version
        {
            get { return templateBlock.Version; }
            set { templateBlock.Version = value; }
        }

        public Guid TabIdentifier
        {
            get { return templateBlock.Id; }
        }

        public event EventHandler<ValueChangedEventArgs<string>> TabNameChanged;
    }
}
