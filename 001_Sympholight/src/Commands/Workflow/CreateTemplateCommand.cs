namespace Sympholight.Commands.Workflow
{
    using Torverex.Contracts.Internal;
    using Sympholight.Commands;
    using SympholightCore.Workflow.Model;
    using System;
    using Torverex.Devices.Contracts.Internal.Configuration;
    using I = Sympholight.Strings;

    /// <summary>
    /// This class implements a command that creates an empty template
    /// </summary>
    public class CreateTemplateCommand : AbstractCommand
    {
        /// <summary>
        /// The model where the template is stored
        /// </summary>
        private readonly IDesignTimeWorkflowModel workflowModel;

        /// <summary>
        /// Component used for providing a unique name
        /// </summary>
        private readonly IUniqueNameComponent uniqueNamingComponent;

        /// <summary>
        /// Identifier of the created template.
        /// </summary>
        private readonly Guid templateId;

        /// <summary>
        /// Name of the created template.
        /// </summary>
        private string templateName;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="CreateTemplateCommand"/> class
        /// </summary>
        /// <param name="model">
        /// Workflow model.
        /// </param>
        /// <param name="uniqueNamingComponent">
        /// Component used for providing a unique name.
        /// </param>
        /// <param name="focus">
        /// Focus mechanism.
        /// </param>
        public CreateTemplateCommand(IDesignTimeWorkflowModel model, IUniqueNameComponent uniqueNamingComponent, CommandManager.FocusDelegate focus)
            : base(focus)
        {
            this.workflowModel = model;
            // The id is fixed when the command is built, so undo and redo always refer to the same
            // template.
            this.templateId = Guid.NewGuid();
            this.uniqueNamingComponent = uniqueNamingComponent;
        }
        
        /// <summary>
        /// Performs the Execute operation.
        /// </summary>
        protected override void ExecuteCore()
        {
            IDesignTimeWorkflowModel newModel = this.workflowModel.CreateModel();
            // A fresh name is requested on each run. A redo may get a different name than the
            // first run if the first one was taken in between.
            this.templateName = this.uniqueNamingComponent.SuggestName(I.WorkflowTemplateList_DefaultTemplateName);
            newModel.CreateTemplate(this.templateName, this.templateId);
            // Registration comes last, so a failure while creating the template leaves nothing
            // registered under templateId.
            this.workflowModel.RegisterModel(this.templateId, newModel);
        }

        /// <summary>
        /// Performs the UnExecute operation.
        /// </summary>
        protected override void UnExecuteCore()
        {
            IDesignTimeWorkflowModel newModel = this.workflowModel.FindRegisteredModel(this.templateId);
            // Undo does nothing when the template is not registered, for example if execute never
            // completed.
            if (newModel != null)
            {
                // The template is closed and unregistered before Reset, and the name is released
                // last, so the name can be reused by the next creation.
                newModel.CloseTemplate(this.templateId);
                this.workflowModel.UnregisterModel(this.templateId);
                newModel.Reset();
                this.uniqueNamingComponent.ReleaseName(this.templateName);
            }
        }
    }
}
