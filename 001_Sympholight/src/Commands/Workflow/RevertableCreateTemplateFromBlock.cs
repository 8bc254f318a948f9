namespace Sympholight.Commands.Workflow
{
    using SympholightCore.ShowManagement.Persistence.WorkflowModel;
    using SympholightCore.Workflow.Persistence;
    using System.Collections.Generic;

    /// <summary>
    /// The persistent blocks, template instances and connections that
    /// <see cref="CreateTemplateFromBlocksCommand" /> takes out of the workflow, kept so the step can
    /// be reverted.
    /// </summary>
    public sealed class RevertableCreateTemplateFromBlock
    {
        public RevertableCreateTemplateFromBlock()
        {
            this.Blocks = new List<PersistentWorkflowBlock>();
            this.Templates = new List<IPersistentWorkflowTemplate>();
            this.Connections = new List<PersistentWorkflowConnection>();
        }

        /// <summary>
        /// A copy of the lists of <paramref name="other" /> (the entries themselves are shared).
        /// </summary>
        public RevertableCreateTemplateFromBlock(RevertableCreateTemplateFromBlock other)
        {
            this.Blocks = new List<PersistentWorkflowBlock>(other.Blocks);
            this.Templates = new List<IPersistentWorkflowTemplate>(other.Templates);
            this.Connections = new List<PersistentWorkflowConnection>(other.Connections);
        }

        public List<PersistentWorkflowBlock> Blocks { get; }

        public List<IPersistentWorkflowTemplate> Templates { get; }

        public List<PersistentWorkflowConnection> Connections { get; }

        public void Clear()
        {
            this.Blocks.Clear();
            this.Templates.Clear();
            this.Connections.Clear();
        }
    }
}
