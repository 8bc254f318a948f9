/*
 * Adds a named workflow tab and removes it on undo. Guid.Empty in the persistent tab marks a
 * command that has never run: the first execute has the model create the tab and records its
 * identifier. Undo saves the tab's state into that same object before removing the tab. Redo
 * rebuilds a tab from that state and appends it after the last tab.
 */
using System;
using Sympholight.Undo;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using SympholightCore.Workflow.Model;
using FocusDelegate = Sympholight.Undo.CommandManager.FocusDelegate;

namespace Sympholight.Editor.Undo
{
	public sealed class CreateWorkflowTabCommand : AbstractCommand
	{
		private readonly DesignTimeWorkflowModel _model;
		private readonly PersistentWorkflowTab _newWorkflowTabView;

		public CreateWorkflowTabCommand(DesignTimeWorkflowModel model, String tabViewName, FocusDelegate focus) : base(focus)
		{
			_model = model;
			_newWorkflowTabView = new PersistentWorkflowTab { Name = tabViewName, Id = Guid.Empty };
		}

		protected override void ExecuteCore()
		{
			if (_newWorkflowTabView.Id == Guid.Empty)
			{
				WorkflowTabModel tab = _model.CreateTab(_newWorkflowTabView.Name);
				_newWorkflowTabView.Id = tab.TabIdentifier;
			}
			else
			{
				var tabModel = new WorkflowTabModel(_newWorkflowTabView.Name);
				tabModel.LoadPersistentTab(_newWorkflowTabView);
				_model.InsertTabAt(_model.TabList.Count, tabModel);
			}
		}

		protected override void UnExecuteCore()
		{
			var tab = _model.GetTab(_newWorkflowTabView.Name);
			tab.SavePersistentTab(_newWorkflowTabView);
			_model.RemoveTab(_newWorkflowTabView.Id);
		}
	}
}
