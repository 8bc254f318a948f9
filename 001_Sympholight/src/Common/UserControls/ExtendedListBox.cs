/*
 * Extends ListBox so that keyboard and mouse selection go through a MultiSelectionLogic instance,
 * and so that items whose DataContext implements IDragSource can be dragged. A left button press
 * records the start point relative to the main window. A move beyond the system drag distance with
 * the button held starts DragDrop.DoDragDrop, and a button release clears the start point.
 * GetRange and GetAllGeneratedItems answer item queries by index order and by generated container.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Sympholight.Common.Behaviors;
using Sympholight.Common.UserControls.MultiSelect;

namespace Sympholight.Common.UserControls
{
	/// <summary>
	/// A ListBox with extended Drag and Drop for multi-select
	/// </summary>
	public class ExtendedListBox : ListBox
	{
		private readonly MultiSelectionLogic _logic;
		public ExtendedListBox()
		{
			_logic = new MultiSelectionLogic(this);
		}

		/// <summary>
		/// Returns only the items whose container has been generated, so under virtualization the
		/// list can be shorter than Items.
		/// </summary>
		public List<ListBoxItem> GetAllGeneratedItems()
		{
			var ret = new List<ListBoxItem>(Items.Count);
			foreach (var item in Items)
			{
				if (ItemContainerGenerator.ContainerFromItem(item) is ListBoxItem con)
				{
					ret.Add(con);
				}
			}

			return ret;
		}

		/// <summary>
		/// Static, so one start point is shared by every ExtendedListBox; null means no drag is
		/// pending.
		/// </summary>
		private static Point? _dragStartPosition = null;

		//Finalises a drag and drop operation if performed.
		protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
		{
			if (_dragStartPosition == null)
				return;

			ContainerFromElement(e.OriginalSource as DependencyObject);

			_dragStartPosition = null;
		}

		//Initiates a drag and drop operation if required
		protected override void OnPreviewMouseMove(MouseEventArgs e)
		{
			var fe = e.OriginalSource as FrameworkElement;

			if (e.LeftButton != MouseButtonState.Pressed)
				return;

			if (_dragStartPosition == null)
				return;

			if (!IsMouseInDragRange(e))
				return;

			// The drag starts only if the element under the mouse has a data context that is an
			// IDragSource and reports some effect.
			if (!(fe?.DataContext is IDragSource dragSource))
				return;

			if (dragSource.GetDragEffects() == DragDropEffects.None)
				return;

			DragDrop.DoDragDrop(fe, dragSource.GetData(), dragSource.GetDragEffects());
		}

		/// <summary>
		/// True once the mouse has moved more than the system minimum on either axis. If the
		/// minimum were 4, a move of 2 pixels on both axes would stay false.
		/// </summary>
		static bool IsMouseInDragRange(MouseEventArgs e)
		{
			Window window = Application.Current.MainWindow;

			if (!_dragStartPosition.HasValue)
				return false;

			// Both the start point and the current position are taken relative to the main window.
			Vector diff = _dragStartPosition.Value - e.GetPosition(window);

			if (Math.Abs(diff.X) <= SystemParameters.MinimumHorizontalDragDistance && Math.Abs(diff.Y) <= SystemParameters.MinimumVerticalDragDistance)
				return false;

			return true;
		}

		#region Key Handling

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);

			// Keys the base ListBox already handled are not passed on to the selection logic.
			if (e.Handled)
				return;

			var key = e.Key;
			switch (key)
			{
				case Key.Down:
					_logic.SelectNextFromKey();
					e.Handled = true;
					break;
				case Key.Up:
					_logic.SelectPreviousFromKey();
					e.Handled = true;
					break;
				case Key.Home:
					_logic.SelectFirstFromKey();
					e.Handled = true;
					break;
				case Key.End:
					_logic.SelectLastFromKey();
					e.Handled = true;
					break;
				case Key.A:
					// Ctrl+A counts only with Control alone; Ctrl+Shift+A falls through.
					if (e.KeyboardDevice.Modifiers == ModifierKeys.Control)
					{
						_logic.SelectAllFromKey();
						e.Handled = true;
					}
					break;
				case Key.Space:
					_logic.SelectCurrentBySpace();
					e.Handled = true;
					break;
			}
		}

		#endregion

		protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			var ht = VisualTreeHelper.HitTest(this, e.GetPosition(this));

			if (ht != null)
			{
				// This branch runs whenever the hit visual is not a ListBoxItem itself. With Ctrl
				// held, the containing item is toggled; without it, the whole selection is
				// cleared. The code below still runs afterwards for the same click.
				if (ht.VisualHit?.GetType() != typeof(ListBoxItem))
				{
					if (Keyboard.IsKeyDown(Key.LeftCtrl) ||
							Keyboard.IsKeyDown(Key.RightCtrl))
					{
						var clickedItem = GetListBoxItem(ht.VisualHit);
						if (clickedItem != null)
						{
							if (clickedItem.IsSelected)
							{
								_logic.InternalDeselect(clickedItem);
							}
							else
							{
								_logic.InternalSelect(clickedItem);
							}
						}
					}
					else
					{
						UnselectAll();
					}
				}
			}

			for (DependencyObject nextParent = e.OriginalSource as DependencyObject; nextParent != null; nextParent = VisualTreeHelper.GetParent(nextParent))
			{
				if (nextParent is System.Windows.Controls.Primitives.ScrollBar)
				{
					// do not support drag and drop if scrollbar pressed
					_dragStartPosition = null;
					return;
				}
			}

			// Recorded against the main window because IsMouseInDragRange measures the current
			// position against the same window.
			_dragStartPosition = e.GetPosition(Application.Current.MainWindow);

			// A non-FrameworkElement source, such as a Run, returns here.
			var fe = e.OriginalSource as FrameworkElement;
			if (fe == null)
				return;

			// The item is found through the clicked element's DataContext, so any element inside
			// an item template resolves to its item.
			var lbItem = ItemContainerGenerator.ContainerFromItem(fe.DataContext) as ListBoxItem;

			// if the click is on no item, let it fall through.
			if (lbItem != null)
			{
				_logic.Select(lbItem);
			}
			else
			{
				// prevent the originalSource from being selected (TextBlock or Border inside the parent panel)
				e.Handled = true;
			}

		}

		/// <summary>
		/// Returns the items from source to target inclusive, in the direction of travel, so
		/// indexes 5 to 2 yield items 5, 4, 3, 2. Either item missing gives an empty list, and
		/// equal items give just the source.
		/// </summary>
		internal IEnumerable<object> GetRange(object source, object target)
		{
			var items = Items;

			int from = items.IndexOf(source);
			int to = items.IndexOf(target);

			if (from >= items.Count)
			{
				throw new InvalidOperationException($"From ({from}) is out of bound ({items.Count})");
			}
			if (to >= items.Count)
			{
				throw new InvalidOperationException($"To ({to}) is out of bound ({items.Count})");
			}

			if (to == -1 || from == -1)
			{
				return new List<object>();
			}

			if (to == from)
			{
				return new List<object> { source };
			}

			var ret = new List<object>();
			if (to > from)
			{
				for (var i = from; i <= to; i += 1)
				{
					ret.Add(items[i]);
				}
			}
			else
			{
				for (var i = from; i >= to; i -= 1)
				{
					ret.Add(items[i]);
				}
			}
			return ret;
		}

		#region Private methods

		private ListBoxItem GetListBoxItem(DependencyObject depObj)
		{
			// The search starts at the parent of depObj, so depObj itself is never returned.
			for (DependencyObject parent = depObj = VisualTreeHelper.GetParent(depObj);
					parent != null;
					parent = VisualTreeHelper.GetParent(parent))
			{
				if (parent is ListBoxItem)
					return (ListBoxItem)parent;
			}

			return null;
		}

		#endregion
	}
}
