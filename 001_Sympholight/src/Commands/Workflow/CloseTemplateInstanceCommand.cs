using System;
using SympholightCore.Workflow.Model;
using Sympholight.Workflow.NetworkUI;

namespace Sympholight.Commands.Workflow
{
    /// <summary>
    /// Creates new workflow template, put the given template instances there.
    /// </summary>
    public class CloseTemplateInstanceCommand : AbstractCommand
    {
        private readonly IDesignTimeWorkflowModel _model;
        private readonly Guid _templateBlockId;

        /// <summary>
        /// Initializes a new instance of the <see cref="CloseTemplateInstanceCommand"/> class.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="templateBlockId">The template block id.</param>
        /// <param name="selectionManager">The selection manager.</param>
        /// <param name="focus">The focus.</param>
        public CloseTemplateInstanceCommand(IDesignTimeWorkflowModel model, Guid templateBlockId, WorkflowSelectionManager selectionManager, CommandManager.FocusDelegate focus) : base(focus)
        {
            this._model = model;
            this._templateBlockId = templateBlockId;
            // The selection is cleared once, when the command is built, not on execute or redo, so
            // a redo leaves the current selection as it is.
            selectionManager.Clear();
        }

        /// <summary>
        /// Executes this command.
        /// </summary>
        protected override void ExecuteCore()
        {
            // No state is saved; undo depends only on the template block id still being valid.
            this._model.CloseTemplateInstance(this._templateBlockId);
        }

        /// <summary>
        /// Unexecutes this command. 
        /// </summary>
        protected override void UnExecuteCore()
        {
            this._model.OpenTemplateInstanceForEditing(this._templateBlockId);
        }
    }
}
