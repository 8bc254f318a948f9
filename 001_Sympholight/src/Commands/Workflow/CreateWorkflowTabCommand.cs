namespace Sympholight.Commands.Workflow
{
    using Sympholight.Commands;
    using SympholightCore.ShowManagement.Persistence.WorkflowModel;
    using SympholightCore.Workflow.Model;

    /// <summary>
    /// Command used to generate a new workflow tab whether the command was done the first time or perform the operation we had previously reverted
    /// </summary>
    public sealed class CreateWorkflowTabCommand : AbstractCommand
    {
        /// <summary>
        /// Workflow design time model.
        /// </summary>
        private readonly IDesignTimeWorkflowModel workflowModel;

        /// <summary>
        /// Tab view name.
        /// </summary>
        private readonly string tabviewName;

        /// <summary>
        /// Workflow tab model.
        /// </summary>
        private IWorkflowTabModel tabModel;

        /// <summary>
        /// Persistent workflow tab.
        /// </summary>
        private PersistentWorkflowTab persistedTab;

        /// <summary>
        /// Initializes a new instance of the <see cref="CreateWorkflowTabCommand"/> class.
        /// </summary>
        /// <param name="model">Workflow model.</param>
        /// <param name="tabViewName">Name of the tab view.</param>
        /// <param name="focus">The focus delegate</param>
        public CreateWorkflowTabCommand(IDesignTimeWorkflowModel model, string tabViewName, CommandManager.FocusDelegate focus)
            : base(focus)
        {
            this.workflowModel = model;
            this.tabviewName = tabViewName;
        }

        /// <summary>
        /// Executes current command.
        /// </summary>
        protected override void ExecuteCore()
        {
            // The first run creates the tab. A redo reinserts the snapshot with its original name
            // and id, so references to the tab stay valid.
            if (this.persistedTab == null)
            {
                this.tabModel = this.workflowModel.CreateTab(this.tabviewName);
            }
            else
            {
                // Redo always inserts at index 0, whatever the tab's original position was.
                this.workflowModel.InsertTabAt(0, new WorkflowTabModel(this.persistedTab.Name, this.persistedTab.Id));
            }
        }

        /// <summary>
        /// Undo command.
        /// </summary>
        protected override void UnExecuteCore()
        {
            // The tab is snapshotted on undo, not on execute, so the redo copy reflects the tab's
            // state at the time of removal.
            this.persistedTab = PersistentModelWriter.SavePersistentTab(this.tabModel);
            this.workflowModel.RemoveTab(this.tabModel.TabIdentifier);
        }

        /// <summary>
        /// Determines if this command can be undone when being invoked from a <see cref="CommandManager"/>.
        /// </summary>
        /// <returns>True if command can be undone, false otherwise.</returns>
        protected override bool CoreCanUnExecute()
        {
            // Undo is refused until a first execute has produced a tab model.
            return base.CoreCanUnExecute() && this.tabModel != null;
        }
    }
}
