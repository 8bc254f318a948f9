/*
 * A list box for task rows that replaces its items' default mouse handling with its own selection,
 * in-place rename, expand and drag logic. The constructor extends the shared item style with
 * preview mouse handlers, so pressing, moving, releasing and double-clicking an item all go
 * through this class. A press records the item and start point, and a move past the system drag
 * distance drags the single selected scene. A release applies a shift range, a ctrl toggle or a
 * plain selection, and clicking the text of an already sole-selected row starts a rename. Clicks
 * on toggle buttons or text boxes are left to those controls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using ActiproSoftware.Windows.Themes;
using Sympholight.Common.DragDrop;
using SympholightCore.Arrangement;
using SympholightCore.DataHandling;
using MessageBox = ActiproSoftware.Windows.Controls.MessageBox;


namespace Sympholight.ContentTab.Tasks
{
    internal sealed class TaskList : ListBox
    {
        /// <summary>
        /// True while the shift-range loop adds items, so OnSelectionChanged skips the base
        /// handling for each single addition.
        /// </summary>
        private bool _ignoreSelectionChanged = false;
        /// <summary>
        /// Set once a drag starts so later moves during the same press do not start another; reset
        /// on the next press and on release.
        /// </summary>
        private bool _dragStarted = false;
        /// <summary>
        /// Item pressed last; the move and release handlers act on it, and it stays set after the
        /// release.
        /// </summary>
        private ListBoxItem _itemForDraggingOverwhelmingly;

        /// <summary>
        /// Press position relative to the list, used to measure how far the mouse has moved for a
        /// drag.
        /// </summary>
        private Point _startPoint;

        public TaskList()
        {
            // If the shared style is not found, the list keeps its default item style and none of
            // the custom mouse handlers are attached.
            Style itemStyle = TryFindResource(SharedResourceKeys.ListBoxItemStyleKey) as Style;

            if (itemStyle == null)
            {
                return;
            }

            // Based on the shared style so the themed look stays, with drop enabled and the four
            // mouse handlers added.
            var extendedStyle = new Style(typeof(ListBoxItem), itemStyle);

            extendedStyle.Setters.Add(new Setter(AllowDropProperty, true));
            extendedStyle.Setters.Add(new EventSetter(PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(PreviewItemMouseLeftButtonDown)));
            extendedStyle.Setters.Add(new EventSetter(PreviewMouseMoveEvent, new MouseEventHandler(PreviewItemMouseMove)));
            extendedStyle.Setters.Add(new EventSetter(PreviewMouseLeftButtonUpEvent, new MouseButtonEventHandler(PreviewItemMouseLeftButtonUp)));
            extendedStyle.Setters.Add(new EventSetter(PreviewMouseDoubleClickEvent, new MouseButtonEventHandler(PreviewItemMouseDoubleClick)));
            
            ItemContainerStyle = extendedStyle;
        }

        /// <summary>
        /// Row whose in-place edit was started by a click; the next press outside a text box ends
        /// that edit.
        /// </summary>
        public RowItem LastEditedItem { get; private set; }

        #region Selection
        public void SelectItems(IEnumerable selected)
        {
            SetSelectedItems(selected);
        }

        //Selection Fix that allows us to select multiple same SceneRowItems
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            // Skipping the base call also skips the SelectionChanged event that Selector raises
            // from it.
            if (_ignoreSelectionChanged == false)
            {
                base.OnSelectionChanged(e);
            }
        }
        
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            // A click inside a text box keeps the running edit; any other click ends it.
            if (e.OriginalSource is TextBox == false)
            {
                if (LastEditedItem != null && LastEditedItem.EditMe)
                {
                    LastEditedItem.EditMe = false;
                }
                LastEditedItem = null;
            }

            base.OnMouseDown(e);
        }

        #endregion

        #region Dragging

        //Selection Fix for expanding tree, font is too smal anyways to drag from there
        private void PreviewItemMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.OriginalSource is TextBox)
            {
                return;
            }

            var clicked = e.OriginalSource as DependencyObject;
            if (clicked != null)
            {
                // Walks up the visual tree from the element that was hit; a press inside a toggle
                // button or text box is left to that control.
                for (DependencyObject x = clicked; x != null; x = VisualTreeHelper.GetParent(x))
                {
                    if (x is ToggleButton || x is TextBox)
                    {
                        return;
                    }
                }
            }

            var item = sender as ListBoxItem;
            if (item != null)
            {
                _dragStarted = false;
                _startPoint = e.GetPosition(this);
                _itemForDraggingOverwhelmingly = (ListBoxItem) sender;

                // Marking the press handled keeps the list box from selecting on mouse down; the
                // selection is decided on release instead.
                e.Handled = true;
                //Focus is acquired before preview mouse event
                item.Focus();

                RowItem rowItem = _itemForDraggingOverwhelmingly.Content as RowItem;
                if (rowItem != null)
                {
                    RowItem itemToHandle = rowItem;
                    // A press outside any text box ends the pending in-place edit; a rename of
                    // itemToHandle starts on release instead.
                    if (LastEditedItem != null && LastEditedItem.EditMe)
                    {
                        LastEditedItem.EditMe = false;
                    }
                    LastEditedItem = null;
                }
            }
        }

        private void PreviewItemMouseMove(object sender, MouseEventArgs e)
        {
            if (e.OriginalSource is TextBox)
            {
                return;
            }

            var clicked = e.OriginalSource as DependencyObject;

            if (clicked != null)
            {
                for (DependencyObject x = clicked; x != null; x = VisualTreeHelper.GetParent(x))
                {
                    if (x is ToggleButton || x is TextBox)
                    {
                        return;
                    }
                }
            }

            // A drag starts only on the first move past the system minimum drag distance while the
            // left button is down. Example: with a minimum of 4, moving from (10,10) to (13,16)
            // gives a vertical distance of 6, which is more than 4, so the drag starts.
            if (e.LeftButton == MouseButtonState.Pressed && _dragStarted == false)
            {
                Point position = e.GetPosition(this);

                Vector diff = _startPoint - position;

                if (SystemParameters.MinimumHorizontalDragDistance < Math.Abs(diff.X) ||
                    SystemParameters.MinimumVerticalDragDistance < Math.Abs(diff.Y))
                {
                    if (e.OriginalSource.GetType() != typeof(TextBox))
                    {
                        _dragStarted = true;
                        // Dragging an unselected item first makes it the only selection, so the
                        // drag carries the item that was pressed.
                        if (_itemForDraggingOverwhelmingly != null && _itemForDraggingOverwhelmingly.IsSelected == false)
                        {
                            SelectedItems.Clear();
                            _itemForDraggingOverwhelmingly.IsSelected = true;
                        }

                        // Collects the distinct scenes of the selected scene rows and ignores rows
                        // of other types. The drag runs only when exactly one scene is found, and
                        // DoDragDrop blocks until the drop ends.
                        var selected = new HashSet<Scene>(SelectedItems.OfType<SceneRowItem>().Select(p => p.Scene));
                        if (selected.Count == 1)
                        {
                            var data = new DataObject(DataFormats.Serializable, selected.First());
                            DragDrop.DoDragDrop(this, data, DragDropEffects.Move);
                        }
                    }
                }
            }
        }

        private void PreviewItemMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (e.OriginalSource is TextBox)
            {
                return;
            }

            var clicked = e.OriginalSource as DependencyObject;
            if (clicked != null)
            {
                for (DependencyObject x = clicked; x != null; x = VisualTreeHelper.GetParent(x))
                {
                    if (x is ToggleButton || x is TextBox)
                    {
                        return;
                    }
                }
            }

            if (_itemForDraggingOverwhelmingly != null)
            {
                _dragStarted = false;
                // Shift with an existing selection adds every item from the clicked index to
                // SelectedIndex, both included. Example: SelectedIndex 2 and a click on index 5
                // add items 2 to 5.
                if ((Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)) && SelectedIndex != -1)
                {
                    int clickedItemIndex = Items.IndexOf(_itemForDraggingOverwhelmingly.Content);
                    if (clickedItemIndex != -1)
                    {
                        _ignoreSelectionChanged = true;

                        if (clickedItemIndex < SelectedIndex)
                        {
                            for (int i = clickedItemIndex; i <= SelectedIndex; i++)
                            {
                                SelectedItems.Add(Items[i]);
                            }
                        }
                        else
                        {
                            for (int i = SelectedIndex; i <= clickedItemIndex; i++)
                            {
                                SelectedItems.Add(Items[i]);
                            }
                        }

                        _ignoreSelectionChanged = false;
                    }

                    // Deselecting and then reselecting the clicked item raises a normal selection
                    // change for it after the guarded range additions.
                    _itemForDraggingOverwhelmingly.IsSelected = false;
                    _itemForDraggingOverwhelmingly.IsSelected = true;
                }
                else if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    // Ctrl toggles only the pressed item and keeps the rest of the selection.
                    _itemForDraggingOverwhelmingly.IsSelected = !_itemForDraggingOverwhelmingly.IsSelected;
                }
                else
                {
                    if (_itemForDraggingOverwhelmingly.IsSelected)
                    {
                        // A plain click on one of several selected items narrows the selection to
                        // that item.
                        if (SelectedItems.Count > 1)
                        {
                            SelectedItems.Clear();
                            _itemForDraggingOverwhelmingly.IsSelected = true;
                        }
                        else
                        {
                            RowItem rowItem = _itemForDraggingOverwhelmingly.Content as RowItem;
                            // Rename starts only when the sole selected, editable row is clicked
                            // on its text block, so the first click selects and a later click
                            // edits.
                            if (rowItem != null && rowItem.IsEditable && e.OriginalSource is TextBlock)
                            {
                                //Mouse selection edit
                                rowItem.EditMe = true;
                                LastEditedItem = rowItem;
                            }
                        }
                    }
                    else
                    {
                        SelectedItems.Clear();
                        _itemForDraggingOverwhelmingly.IsSelected = true;
                    }
                }
                // Handled so the list box does not apply its own selection on top of this one.
                e.Handled = true;
            }
        }

        #endregion

        #region DoubleClick

        /// <summary>
        /// A double click toggles expansion of rows that have children, unless the row is being
        /// renamed; the event is handled for every row item even when nothing changes.
        /// </summary>
        private void PreviewItemMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.OriginalSource is TextBox)
            {
                return;
            }

            var clicked = e.OriginalSource as DependencyObject;

            if (clicked != null)
            {
                for (DependencyObject x = clicked; x != null; x = VisualTreeHelper.GetParent(x))
                {
                    if (x is ToggleButton || x is TextBox)
                    {
                        return;
                    }
                }
            }

            var item = sender as ListBoxItem;

            if (item != null)
            {
                RowItem rowItem = item.Content as RowItem;
                if (rowItem != null)
                {
                    RowItem itemToHandle = rowItem;
                    if (itemToHandle.EditMe == false)
                    {
                        if (itemToHandle.Children != null)
                        {
                            itemToHandle.IsExpanded = !itemToHandle.IsExpanded;
                        }
                    }
                    e.Handled = true; //Will cause a change effect cancel
                }
            }
        }

        #endregion
    }
}
