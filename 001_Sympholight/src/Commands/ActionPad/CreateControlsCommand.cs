/*
 * Wraps a set of controls in a device editor as an undoable command; the dictionary values are the
 * ids it acts on, and its keys are what the availability checks look up. The first execution does
 * not call the script handler's Create: it only registers a property for each value and shows
 * them. Redo calls Create for each value, then selects them all. Undo clears the selection and
 * deletes each value from the tab. Execution is allowed when the tab exists and any key is a known
 * control; undo requires every key to be present.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using Sympholight.ActionPad;
using Sympholight.ActionPad.Controls;

namespace Sympholight.Commands.ActionPad
{
	public class CreateControlsCommand : AbstractCommand
	{
		/// <summary>
		/// Keys are tested with ContainsControl; values are passed to CreateProperty, Create and
		/// Delete.
		/// </summary>
		private readonly Dictionary<string, string> dictJson;
		private readonly string tabpageID;
		/// <summary>
		/// Set on the first execution to the same dictionary instance as dictJson; undo deletes its
		/// values.
		/// </summary>
		private Dictionary<string, string> dictId;
		private bool hasExecuted;
		private readonly IEditorDocument editorDocument;
		private readonly Guid deviceId;

		public CreateControlsCommand(IEditorDocument editorDocument, Guid deviceId, Dictionary<string, string> dictJson, string tabpageID, CommandManager.FocusDelegate focus)
			: base(focus)
		{
			this.tabpageID = tabpageID;
			this.dictJson = dictJson;
			hasExecuted = false;
			this.deviceId = deviceId;
			this.editorDocument = editorDocument;
			this.deviceId = deviceId;
		}
		protected override void ExecuteCore()
		{
			// Redo path: the controls are created again in the script handler under their stored
			// ids.
			if (hasExecuted) 
			{
				var editor = editorDocument.FindEditor(deviceId);
				ControlManager deviceTarget = editor?.Control.ControlManager;
				if (deviceTarget != null)
				{
					IGuiEditorWebScriptHandler webScriptControl = deviceTarget.EditorScriptHandler;
					// The values are copied into a list so the same order is used for creating,
					// selecting and showing.
					List<string> listId = dictJson.Values.ToList();
					foreach (var id in listId)
					{
						webScriptControl.Create(id, tabpageID);
					}
					foreach (var id in listId)
					{
						// Selection happens only after every control has been created.
						webScriptControl.SetSelectedControl(id, tabpageID);
					}
					deviceTarget.ShowProperty(listId);
				}
			}
			else
			{
				var editor = editorDocument.FindEditor(deviceId);
				ControlManager deviceTarget = editor?.Control.ControlManager;
				if (deviceTarget != null)
				{
					dictId = dictJson;
					List<string> listId = dictJson.Values.ToList();
					foreach (var id in listId)
					{
						deviceTarget.CreateProperty(id, 0);
					}
					deviceTarget.ShowProperty(listId);
					// Only set when the target editor was found, so a failed first run is tried
					// again in full.
					hasExecuted = true;
				}
			}
		}
		protected override void UnExecuteCore()
		{
			var editor = editorDocument.FindEditor(deviceId);
			ControlManager deviceTarget = editor?.Control.ControlManager;
			if (deviceTarget != null)
			{
				deviceTarget.EditorScriptHandler.UnselectAll();
				foreach (string id in dictId.Values)
				{
					deviceTarget.EditorScriptHandler.Delete(id, tabpageID);
				}
			}
		}
		/// <summary>
		/// With an empty dictionary this returns false, because no key can match.
		/// </summary>
		protected override bool CoreCanExecute() 
		{
			var devicesEditor = editorDocument.FindEditor(deviceId);
			ControlManager deviceTarget = devicesEditor?.Control.ControlManager;
			if (deviceTarget != null && deviceTarget.EditorScriptHandler.TabpageExist(tabpageID)) 
			{
				foreach (string idKey in dictJson.Keys) 
				{
					if (deviceTarget.ContainsControl(idKey))
					{
						return true;
					}
				}
				return false;
			}
			return false;
		}
		/// <summary>
		/// Stricter than CoreCanExecute: one missing key blocks undo, and an empty dictionary
		/// passes once the tab exists.
		/// </summary>
		protected override bool CoreCanUnExecute()
		{
			var devicesEditor = editorDocument.FindEditor(deviceId);
			ControlManager deviceTarget = devicesEditor?.Control.ControlManager;
			if (deviceTarget != null && deviceTarget.EditorScriptHandler.TabpageExist(tabpageID)) 
			{
				foreach (string idKey in dictJson.Keys) 
				{
					if (!deviceTarget.ContainsControl(idKey))
					{
						return false;
					}
				}
				return true;
			}
			return false;
		}
	}
}
