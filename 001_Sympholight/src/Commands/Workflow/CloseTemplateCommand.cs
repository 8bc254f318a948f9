using System;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using SympholightCore.Workflow.Model;

namespace Sympholight.Commands.Workflow
{
    /// <summary>
    /// Creates new workflow template, put the given template instances there.
    /// </summary>
    public class CloseTemplateCommand : AbstractCommand
    {
        private readonly IDesignTimeWorkflowModel _model;
        /// <summary>
        /// Not readonly, because it is filled during execute; undo before any execute that found
        /// the template would dereference null.
        /// </summary>
        private PersistentWorkflowTemplate _persistentEditTemplateMemento;
        private readonly Guid _templateId;

        /// <summary>
        /// Initializes a new instance of the <see cref="CloseTemplateCommand"/> class.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="templateId">The template id.</param>
        /// <param name="focus">The focus.</param>
        public CloseTemplateCommand(IDesignTimeWorkflowModel model, Guid templateId, CommandManager.FocusDelegate focus) : base(focus)
        {
            this._model = model;
            this._templateId = templateId;
        }

        /// <summary>
        /// Executes this command.
        /// </summary>
        protected override void ExecuteCore()
        {
            // If the template is not registered, execute does nothing and the memento is not
            // updated.
            IDesignTimeWorkflowModel templateModel = this._model.FindRegisteredModel(this._templateId);

            if (templateModel != null)
            {
                // Only the first entry of the edit list is saved, and it must be saved before the
                // template is closed and the model reset.
                this._persistentEditTemplateMemento = PersistentModelWriter.SavePersistentTemplate(templateModel.TemplateEditList[0]);
                // The template is closed, then unregistered, then reset; the reset comes last so
                // the model is cleared only after it has been removed from the parent.
                templateModel.CloseTemplate(this._templateId);
                this._model.UnregisterModel(this._templateId);
                templateModel.Reset();
            }
        }

        /// <summary>
        /// Unexecutes this command. 
        /// </summary>
        protected override void UnExecuteCore()
        {
            // Undo registers a fresh model under the template id from the memento, not the id
            // passed to the constructor.
            IDesignTimeWorkflowModel templateModel = this._model.CreateAndRegisterModel(this._persistentEditTemplateMemento.TemplateId);
            PersistentModelReader.LoadPersistentTemplate(templateModel, this._persistentEditTemplateMemento);
            templateModel.AddTemplate(this._templateId, this._persistentEditTemplateMemento);
            // The template is opened for editing only after its content and entry have been
            // loaded.
            templateModel.OpenTemplateForEditing(this._persistentEditTemplateMemento.TemplateBlockId);
        }
    }
}
