namespace Sympholight.Commands.Workflow
{
    using Sympholight.Commands;
    using SympholightCore.Workflow.Blocks.Misc.Model;
    using SympholightCore.Workflow.Model;
    using SympholightCore.Workflow.Persistence;
    using System;

    /// <summary>
    /// This class implements a command that creates a template instance
    /// </summary>
    public class CreateTemplateInstanceCommand : AbstractCommand
    {
        /// <summary>
        /// Persistent model that we will use to create a template instance.
        /// </summary>
        private readonly SympholightCore.Workflow.Persistence.IPersistentWorkflowTemplate persistentTemplate;

        /// <summary>
        /// Model where our newly created template instance will be created
        /// </summary>
        private readonly IDesignTimeWorkflowModel workflowModel;

        /// <summary>
        /// Block schedule mode
        /// </summary>
        private readonly WorkflowScheduleModes scheduleMode;

        /// <summary>
        /// initial template X position
        /// </summary>
        private readonly double posX;

        /// <summary>
        /// initial template Y position
        /// </summary>
        private readonly double posY;

        /// <summary>
        /// new template block id.
        /// </summary>
        private Guid templateBlockId;

        /// <summary>
        /// Initializes a new instance of the <see cref="CreateTemplateInstanceCommand"/> class.
        /// </summary>
        /// <param name="blockId">The block id.</param>
        /// <param name="model">The model.</param>
        /// <param name="posX">The pos X.</param>
        /// <param name="posY">The pos Y.</param>
        /// <param name="tabView">The tab view.</param>
        /// <param name="templateId">The template id.</param>
        /// <param name="scheduleMode">The schedule mode.</param>
        /// <param name="focus">The focus.</param>
        public CreateTemplateInstanceCommand(Guid blockId, IDesignTimeWorkflowModel model, double posX, double posY, Guid tabView, Guid templateId, WorkflowScheduleModes scheduleMode, CommandManager.FocusDelegate focus)
            : base(focus)
        {
            this.workflowModel = model;
            this.posY = posY;
            this.posX = posX;
            this.scheduleMode = scheduleMode;
            SympholightCore.Workflow.Persistence.IPersistentWorkflowTemplate observableTemplate;
            // If the template id is unknown, persistentTemplate stays null and execute will be
            // given no template to load.
            if (model.TemplateList.TryGetValue(templateId, out observableTemplate))
            {
                // Create a new template instance with a new block id and another instance id (TemplateInstanceId).
                this.persistentTemplate = observableTemplate.GetNewInstance(blockId, templateId, tabView);
            }
        }

        /// <summary>
        /// Execute the core actions of the command.
        /// </summary>
        protected override void ExecuteCore()
        {
            // Scheduling is paused while the block is loaded and positioned, so the scheduler
            // never sees a half-initialised block. Scheduling is resumed even if an exception
            // is thrown.
            this.workflowModel.PauseScheduling();
            try
            {
                IDesignTimeBlock templateBlock = PersistentModelReader.LoadPersistentTemplate(this.workflowModel, this.persistentTemplate);

                templateBlock.X = this.posX;
                templateBlock.Y = this.posY;
                templateBlock.ScheduleMode = this.scheduleMode;
                // The block id is kept so undo can find the block again, since the loaded block object
                // itself is not kept.
                this.templateBlockId = templateBlock.Id;
            }
            finally
            {
                this.workflowModel.ResumeScheduling();
            }
        }

        /// <summary>
        /// Undo the Do action.
        /// </summary>
        protected override void UnExecuteCore()
        {
            // This uses the same pause and resume bracket as execute, so the removal is applied as
            // one step.
            this.workflowModel.PauseScheduling();
            IDesignTimeBlock templateBlock = this.workflowModel.FindBlockByBlockId(this.templateBlockId);
            this.workflowModel.RemoveDesignTimeBlock(templateBlock);
            this.workflowModel.ResumeScheduling();
        }
    }
}
