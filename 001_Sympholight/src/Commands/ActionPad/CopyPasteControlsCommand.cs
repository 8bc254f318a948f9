/*
 * Copies a set of controls from one device editor into a tab of another device editor as an
 * undoable command, placing each copy one grid step further along a diagonal. The first execution
 * reads each source control's view-model JSON, pastes it into the target through the target's
 * script handler, registers a property for it and records the new id. Redo creates those recorded
 * ids again instead of pasting, so the same ids come back after each undo. Undo clears the
 * selection and deletes every recorded id from the tab captured on the first run.
 */
using System.Collections.Generic;
using System;
using Sympholight.ActionPad;
using Sympholight.ActionPad.Controls;
using Sympholight.ActionPad.EditorLibrary.ViewModel;
using Torverex.Content.ActionPad.Controls;
using Torverex.Content.ActionPad.Controls.ViewModel;
using System.Windows.Input;

namespace Sympholight.Commands.ActionPad
{
	public class CopyPasteControlsCommand : AbstractCommand
	{
		/// <summary>
		/// Held by reference: the constructor stores the caller's list as is.
		/// </summary>
		private readonly List<string> sourceControlIds;
		/// <summary>
		/// Filled only by the first execution; redo and undo both work from exactly these ids.
		/// </summary>
		private readonly List<string> pastedControlIds;
		/// <summary>
		/// Not readonly because an empty value is replaced by the target's active tab on the first
		/// run, and that tab is then reused by redo and undo.
		/// </summary>
		private string tabpageID;
		private readonly int numOfCopies;
		private readonly int gridWidth;
		private readonly int gridHeight;
		/// <summary>
		/// Base position; copies are placed at whole grid steps beyond it.
		/// </summary>
		private readonly int lastOffsetX;
		private readonly int lastOffsetY;
		/// <summary>
		/// Chooses between the first run (paste new controls) and redo (create the stored ids
		/// again).
		/// </summary>
		private bool hasExecuted;

		private readonly IEditorDocument editorDocument;
		private readonly Guid sourceDeviceId;
		private readonly Guid targetDeviceId;
		public CopyPasteControlsCommand(IEditorDocument editorDocument, Guid sourceDeviceId, Guid targetDeviceId, string activeTabId, int numOfCopies, int gridWidth, int gridHeight, List<string> sourceIdsForCopy, int lastOffsetX, int lastOffsetY, CommandManager.FocusDelegate focus) 
			: base(focus)
		{
			sourceControlIds = sourceIdsForCopy; 
			tabpageID = activeTabId;
			this.numOfCopies = numOfCopies;
			this.gridWidth = gridWidth;
			this.gridHeight = gridHeight;
			pastedControlIds = new List<string>();
			hasExecuted = false;

			this.editorDocument = editorDocument;
			this.sourceDeviceId = sourceDeviceId;
			this.targetDeviceId = targetDeviceId;
			this.lastOffsetX = lastOffsetX;
			this.lastOffsetY = lastOffsetY;
		}

		protected override void ExecuteCore()
		{
			// The previous cursor is saved so it can be restored after the work.
			Cursor oldCursor = Mouse.OverrideCursor;
			Mouse.OverrideCursor = Cursors.Wait; 

			// Redo path, which needs only the target editor because the ids to create are already
			// known.
			if (hasExecuted)
			{
				GuiEditorTreeItemViewModel deviceSource = editorDocument.FindEditor(targetDeviceId);
				ControlManager deviceTarget = deviceSource?.Control.ControlManager;
				if (deviceTarget != null)
				{
					List<string> controlIds = pastedControlIds;
					// Every control is created before any is selected.
					foreach (var id in controlIds)
					{
						deviceTarget.EditorScriptHandler.Create(id, tabpageID);
					}
					foreach (var id in controlIds)
					{
						deviceTarget.EditorScriptHandler.SetSelectedControl(id, tabpageID);
					}
					deviceTarget.ShowProperty(controlIds);
				}
			}
			else
			{
				GuiEditorTreeItemViewModel deviceSourceEditor = editorDocument.FindEditor(sourceDeviceId);
				GuiEditorTreeItemViewModel deviceTargetEditor = editorDocument.FindEditor(targetDeviceId);
				ControlManager deviceSource = deviceSourceEditor?.Control.ControlManager;
				ControlManager deviceTarget = deviceTargetEditor?.Control.ControlManager;
				
				// If either editor or its control manager cannot be found, nothing is pasted and
				// hasExecuted stays false.
				if (deviceSource != null && deviceTarget != null)
				{
					if (string.IsNullOrEmpty(tabpageID))
					{
						tabpageID = deviceTarget.GetActiveTabId();
					}
					foreach (string sourceControlId in sourceControlIds)
					{
						// A source id with no view model is skipped and produces no copies.
						ApViewModel model = deviceSource.GetApViewModelControl(sourceControlId);
						if (model != null)
						{
							for (int i = 0; i < numOfCopies; i++)
							{
								// The i+1 keeps the first copy off the base point; for example,
								// lastOffsetX 100, gridWidth 20 and three copies give x = 120, 140
								// and 160.
								int locationX = lastOffsetX + gridWidth * (i+1);
								int locationY = lastOffsetY + gridHeight * (i+1);
								// Paste returns the id of the new control, and that id is what
								// undo and redo use later.
								string newId = deviceTarget.EditorScriptHandler.Paste(model.Json, tabpageID, locationX, locationY);
								deviceTarget.CreateProperty(newId, 0);
								pastedControlIds.Add(newId);
							}
						}
						// This runs after each source control and selects every copy pasted so
						// far.
						foreach (string id in pastedControlIds)
						{
							deviceTarget.EditorScriptHandler.SetSelectedControl(id, tabpageID);
						}
						deviceTarget.ShowProperty(pastedControlIds);
						hasExecuted = true;
					}
				}
			}
			// Puts back the cursor saved at the start.
			Mouse.OverrideCursor = oldCursor;
		}
		protected override void UnExecuteCore()
		{
			var deviceEditor = editorDocument.FindEditor(targetDeviceId);
			ControlManager deviceTarget = deviceEditor?.Control.ControlManager;
			if (deviceTarget != null) 
			{
				// The selection is cleared before the pasted controls are deleted.
				deviceTarget.EditorScriptHandler.UnselectAll();
				foreach (var pastedId in pastedControlIds)
				{
					deviceTarget.EditorScriptHandler.Delete(pastedId, tabpageID);
				}
			}
		}
	}
}
