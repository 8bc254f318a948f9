using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;

namespace Sympholight.Common.UserControls.MultiSelect
{
	/// <summary>
	/// The multi-selection rules of an <see cref="ExtendedListBox"/>: a plain click or key selects
	/// one item and makes it the anchor, Shift extends the selection from the anchor to the item,
	/// Ctrl leaves the selection alone (Ctrl-click and Ctrl+Space toggle one item).
	/// </summary>
	internal sealed class MultiSelectionLogic
	{
		private readonly ExtendedListBox _listBox;

		/// <summary>
		/// The data item Shift ranges start from; null until the first selection.
		/// </summary>
		private object _anchor;

		public MultiSelectionLogic(ExtendedListBox listBox)
		{
			_listBox = listBox;
		}

		public void Select(ListBoxItem item)
		{
			if (IsCtrlDown)
			{
				// The toggle itself was done by the click handler; only the anchor follows.
				_anchor = ItemOf(item);
				return;
			}

			SelectFromAnchor(ItemOf(item));
		}

		public void InternalSelect(ListBoxItem item)
		{
			item.IsSelected = true;
			_anchor = ItemOf(item);
		}

		public void InternalDeselect(ListBoxItem item)
		{
			item.IsSelected = false;
		}

		public void SelectNextFromKey()
		{
			MoveFromKey(CurrentIndex() + 1);
		}

		public void SelectPreviousFromKey()
		{
			MoveFromKey(CurrentIndex() - 1);
		}

		public void SelectFirstFromKey()
		{
			MoveFromKey(0);
		}

		public void SelectLastFromKey()
		{
			MoveFromKey(_listBox.Items.Count - 1);
		}

		public void SelectAllFromKey()
		{
			// A single-selection list box has no "all" (SelectAll throws there).
			if (_listBox.SelectionMode != SelectionMode.Single)
			{
				_listBox.SelectAll();
			}
		}

		public void SelectCurrentBySpace()
		{
			var item = FocusedItem();
			if (item == null)
			{
				return;
			}

			if (IsCtrlDown)
			{
				if (item.IsSelected)
				{
					InternalDeselect(item);
				}
				else
				{
					InternalSelect(item);
				}
			}
			else
			{
				SelectFromAnchor(ItemOf(item));
			}
		}

		private static bool IsShiftDown => Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);

		private static bool IsCtrlDown => Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);

		/// <summary>
		/// Moves the focus to the item at the index (nothing happens outside the list); without
		/// Ctrl the selection follows the focus.
		/// </summary>
		private void MoveFromKey(int index)
		{
			if (index < 0 || index >= _listBox.Items.Count)
			{
				return;
			}

			object target = _listBox.Items[index];
			_listBox.ScrollIntoView(target);
			(_listBox.ItemContainerGenerator.ContainerFromIndex(index) as ListBoxItem)?.Focus();

			if (!IsCtrlDown)
			{
				SelectFromAnchor(target);
			}
		}

		/// <summary>
		/// With Shift and an anchor in the list the range from the anchor to the target becomes the
		/// selection; otherwise only the target is selected and becomes the anchor.
		/// </summary>
		private void SelectFromAnchor(object target)
		{
			if (target == null)
			{
				return;
			}

			if (IsShiftDown && _listBox.SelectionMode != SelectionMode.Single && _anchor != null && _listBox.Items.Contains(_anchor))
			{
				var range = _listBox.GetRange(_anchor, target).ToList();
				_listBox.UnselectAll();
				foreach (var item in range)
				{
					_listBox.SelectedItems.Add(item);
				}
				return;
			}

			_listBox.UnselectAll();
			_listBox.SelectedItem = target;
			_anchor = target;
		}

		private int CurrentIndex()
		{
			var focused = FocusedItem();
			return focused != null ? _listBox.ItemContainerGenerator.IndexFromContainer(focused) : _listBox.SelectedIndex;
		}

		private ListBoxItem FocusedItem()
		{
			return _listBox.GetAllGeneratedItems().FirstOrDefault(container => container.IsKeyboardFocused || container.IsKeyboardFocusWithin);
		}

		private object ItemOf(ListBoxItem item)
		{
			return _listBox.ItemContainerGenerator.ItemFromContainer(item);
		}
	}
}
