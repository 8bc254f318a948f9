using Renbevel.Undo;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using RenbevelCore.Workflow.Model;
using System;

namespace Renbevel.Editor.Undo
{
    /// <summary>
    /// Command that renames a workflow tab.
    /// </summary>
    public class RenameWorkflowTabCommand : AbstractCommand
    {
        private readonly DesignTimeWorkflowModel m_WorkflowModel;
        private readonly PersistentWorkflowTab m_OldWorkflowTab;
        private readonly string m_NewTabName;

        /// <summary>
        /// Constructor.
        /// </summary>
        public RenameWorkflowTabCommand(DesignTimeWorkflowModel model, Guid tabId, string newTabName, CommandManager.FocusDelegate focus) : base(focus) {
            m_WorkflowModel = model;             
            // The old name is captured when the command is built, so undo restores the name from
            // that moment.
            var tab = m_WorkflowModel.GetTab(tabId);

            // store our 'old' tab state
            m_OldWorkflowTab = new PersistentWorkflowTab {
                Name = tab.TabName,
                Id = tab.TabIdentifier
            };

            m_NewTabName = newTabName;
        }

        /// <summary>
        /// Executes the command
        /// </summary>
        protected override void ExecuteCore() {
            // The tab is looked up by ID on each run so the command acts on whichever tab instance
            // has that ID now.
            var tab = m_WorkflowModel.GetTab(m_OldWorkflowTab.Id);
            tab.TabName = m_NewTabName;
        }

        /// <summary>
        /// Restores the model before the command was executed.
        /// </summary>
        protected override void UnExecuteCore() {
            var tab = m_WorkflowModel.GetTab(m_OldWorkflowTab.Id);
            tab.TabName = m_OldWorkflowTab.Name;
        }
    }
}
