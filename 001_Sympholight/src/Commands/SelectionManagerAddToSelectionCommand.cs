using System;
using System.Collections.Generic;
using System.Linq;
using Torverex.Devices.Arrangement;

namespace Sympholight.Commands
{
	/// <summary>
	/// Selects the layout elements with the given ids in the 3D view, added to the current
	/// selection or in its place; undo brings back the selection from before.
	/// </summary>
	public sealed class SelectionManagerAddToSelectionCommand : AbstractCommand
	{
		private readonly Guid[] _elementIds;
		private readonly Layout _layout;
		private readonly ISelectionManager _selectionManager;
		private readonly bool _addToSelection;
		private object[] _oldSelection;

		public SelectionManagerAddToSelectionCommand(Guid[] elementIds, Layout layout, ISelectionManager selectionManager, CommandManager.FocusDelegate focus, bool addToSelection)
			: base(focus)
		{
			_elementIds = elementIds;
			_layout = layout;
			_selectionManager = selectionManager;
			_addToSelection = addToSelection;
		}

		protected override void ExecuteCore()
		{
			_oldSelection = _selectionManager.Control3DSelection.Select(t => (object)t.Item2).ToArray();
			var selection = new List<object>(_addToSelection ? _oldSelection : new object[0]);
			selection.AddRange(_layout.FindElements(_elementIds).Where(e => e != null && !selection.Contains(e)));
			_selectionManager.UpdateSelectionThreadSafe(selection, true);
		}

		protected override void UnExecuteCore()
		{
			_selectionManager.UpdateSelectionThreadSafe(_oldSelection, true);
		}

		protected override bool CoreCanUnExecute()
		{
			return _oldSelection != null;
		}
	}
}
