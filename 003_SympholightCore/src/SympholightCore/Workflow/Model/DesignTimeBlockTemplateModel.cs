using System;

namespace SympholightCore.Workflow.Model
{
    /// <summary>
    /// A block that stands for a workflow template: it carries the template's id and version,
    /// which are saved with the block and with the template.
    /// </summary>
    public abstract class DesignTimeBlockTemplateModel : DesignTimeBlock
    {
        protected DesignTimeBlockTemplateModel(IDesignTimeWorkflowModel owner, IBlockType type, double posX, double posY, Guid tabView, Guid blockId, WorkflowScheduleModes scheduleMode, Guid scheduleInstance)
            : base(owner, type, posX, posY, tabView, blockId, scheduleMode, scheduleInstance)
        {
        }

        public abstract Guid TemplateId { get; set; }

        public abstract int Version { get; set; }

        /// <summary>
        /// Settles the names of the template's inputs and outputs once its blocks are loaded and
        /// connected.
        /// </summary>
        public abstract void FinishChangeNames();
    }
}
