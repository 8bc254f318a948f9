/*
 * Opens a workflow template for editing in its own registered model as an undoable command.
 * Execute either switches to the model already registered under the template id, or creates one,
 * loads the template into it and opens its template block. Undo removes only a model this command
 * created. It then returns the general model to the tab that was current when the command was
 * constructed.
 */
using System;
using System.Collections.Generic;
using A;
using Torverex.Scripting.Compatibility;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Persistence;

namespace Sympholight.Commands.Workflow
{
	public class EditTemplateCommand : AbstractCommand
	{

		public EditTemplateCommand(IDesignTimeWorkflowModel model, Guid templateId, CommandManager.FocusDelegate focus) : base(focus)
		{
			this.model = model;
			this.templateId = templateId;
			// Captured at construction, not at execute time, so undo returns to the tab that was
			// active when the command was created.
			this.previousTabId = this.model.CurrentTab.TabIdentifier;
		}

		protected override void ExecuteCore()
		{
			IPersistentWorkflowTemplate persistentWorkflowTemplate;
			if (this.model.TemplateList.TryGetValue(this.templateId, out persistentWorkflowTemplate))
			{
				// An existing registered model means the template is already open, so only that
				// model's current tab is switched. wasAlreadyOpen records which branch ran, and
				// undo uses it to decide whether to close and unregister the model.
				IDesignTimeWorkflowModel designTimeWorkflowModel = this.model.FindRegisteredModel(this.templateId);
				if (designTimeWorkflowModel != null)
				{
					this.wasAlreadyOpen = (OF.IQ(92655) != 0);
					designTimeWorkflowModel.CurrentTab = designTimeWorkflowModel.GetTab(this.templateId);
					return;
				}
				this.wasAlreadyOpen = (OF.IQ(92659) != 0);
				designTimeWorkflowModel = this.model.CreateAndRegisterModel(this.templateId);
				PersistentModelReader.LoadPersistentTemplate(designTimeWorkflowModel, persistentWorkflowTemplate);
				designTimeWorkflowModel.AddTemplate(this.templateId, persistentWorkflowTemplate);
				designTimeWorkflowModel.OpenTemplateForEditing(persistentWorkflowTemplate.TemplateBlockId);
				((IEditableModel)designTimeWorkflowModel).IsDirty = (OF.IQ(92663) != 0);
				return;
			}
			// A template id that is not in TemplateList throws before any model is created.
			throw new KeyNotFoundException(MF.IQ(279252) + this.templateId.ToString() + MF.IQ(279303));
		}

		protected override void UnExecuteCore()
		{
			if (!this.wasAlreadyOpen)
			{
				IDesignTimeWorkflowModel designTimeWorkflowModel = this.model.FindRegisteredModel(this.templateId);
				if (designTimeWorkflowModel != null)
				{
					// Closes the template, unregisters the model from the general model, then
					// resets it.
					designTimeWorkflowModel.CloseTemplate(this.templateId);
					this.model.UnregisterModel(this.templateId);
					((IEditableModel)designTimeWorkflowModel).Reset();
				}
			}
			this.model.CurrentTab = this.model.GetTab(this.previousTabId);
		}

		private readonly IDesignTimeWorkflowModel model;

		private readonly Guid templateId;

		private bool wasAlreadyOpen;

		private readonly Guid previousTabId;
	}
}
