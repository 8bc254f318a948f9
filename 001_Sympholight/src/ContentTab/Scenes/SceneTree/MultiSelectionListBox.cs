/*
 * A WPF ListBox that decides selection, drag start, click-to-rename and double-click expand on its
 * own, through preview mouse handlers that the constructor attaches to item containers via a
 * derived item style. A press on an item records the item and the start point and is marked
 * handled. A move past the system drag distance can start a move drag of one scene. The release
 * applies Shift range, Ctrl toggle or plain selection and may switch an element into edit mode.
 * LastEditedItem remembers that element so a later press outside any text box can end the edit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

using ActiproSoftware.Windows;
using ActiproSoftware.Windows.Controls.Navigation;
using ActiproSoftware.Windows.Themes;
using Sympholight.ContentTab.Scenes.Common;


namespace Sympholight.ContentTab.Scenes.SceneTree
{
    public class MultiSelectionListBox : ListBox
    {
        /// <summary>
        /// True only while a Shift range is being added item by item, so OnSelectionChanged
        /// swallows each intermediate change.
        /// </summary>
        private bool disableUpdateSelectedItems;
        /// <summary>
        /// Set by a press on an item and cleared by the release; the move handler starts a drag
        /// only while it is true.
        /// </summary>
        private bool mouseLeftButtonDown;
        /// <summary>
        /// The container under the last press. It is not cleared on release, and the release
        /// handler does nothing while it is still null.
        /// </summary>
        private ListBoxItem originalMouseItem;
        /// <summary>
        /// Press position in this list box's coordinates, compared against later moves to measure
        /// drag distance.
        /// </summary>
        private Point mouseOriginalPoint;
        private TreeElementBase _lastEditedItem;

        /// <summary>
        /// The handlers are attached only when the shared ListBoxItem style resource is found;
        /// otherwise items keep default ListBox behaviour. Basing the new style on that resource
        /// keeps its look, and AllowDrop is set on each item.
        /// </summary>
        public MultiSelectionListBox()
        {
            Style listBoxItemStyle = this.TryFindResource(SharedResourceKeys.ListBoxItemStyleKey) as Style;
            if (listBoxItemStyle != null)
            {
                Style style = new Style(typeof(ListBoxItem), listBoxItemStyle);
                style.Setters.Add(new Setter(AllowDropProperty, true));

                style.Setters.Add(new EventSetter(PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(PreviewItemMouseLeftButtonDown)));
                style.Setters.Add(new EventSetter(PreviewMouseMoveEvent, new MouseEventHandler(PreviewItemMouseMove)));
                style.Setters.Add(new EventSetter(PreviewMouseLeftButtonUpEvent, new MouseButtonEventHandler(PreviewItemMouseLeftButtonUp)));
                style.Setters.Add(new EventSetter(PreviewMouseDoubleClickEvent, new MouseButtonEventHandler(PreviewItemMouseDoubleClick)));

                this.ItemContainerStyle = style;
            }
        }

        /// <summary>
        /// Only this class sets it: to the element put into edit mode on release, and back to null
        /// by the next qualifying press.
        /// </summary>
        public TreeElementBase LastEditedItem
        {
            get { return _lastEditedItem; }

            private set
            {
                _lastEditedItem = value;
            }
        }

        /// <summary>
        /// Public wrapper over ListBox's protected SetSelectedItems, so outside code can replace
        /// the whole selection at once.
        /// </summary>
        public void SetSelection(IEnumerable selectedItems)
        {
            SetSelectedItems(selectedItems);
        }

        /// <summary>
        /// While the flag is set, base handling, which raises SelectionChanged, is skipped. Changes
        /// skipped this way are not raised later on their own.
        /// </summary>
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            if (!disableUpdateSelectedItems)
                base.OnSelectionChanged(e);
        }

        /// <summary>
        /// Ends any rename when the press does not come straight from a TextBox. Item presses are
        /// already marked handled in the preview handler, which ends the rename itself.
        /// </summary>
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            if (!(e.OriginalSource is TextBox))
            {
                if (LastEditedItem != null && LastEditedItem.EditMe)
                    LastEditedItem.EditMe = false;
                LastEditedItem = null;
            }

            base.OnMouseDown(e);
        }

        private void PreviewItemMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Presses inside a text box or on a toggle button (walking up the visual tree) get
            // default handling, so editing text and expander toggles keep working. The other
            // handlers use the same filter.
            if (e.OriginalSource is TextBox)
                return;
            //dont respond to a expander props toggle button click
            DependencyObject originalSource = e.OriginalSource as DependencyObject;
            if (originalSource != null)
            {
                for (DependencyObject obj = originalSource; obj != null; obj = VisualTreeHelper.GetParent(obj))
                {
                    if (obj is ToggleButton || obj is TextBox)
                    {
                        return;
                    }
                }
            }

            ListBoxItem draggedItem = sender as ListBoxItem;
            if (draggedItem != null)
            {
                // Marking the preview press handled keeps ListBoxItem from selecting on press, so
                // selection is applied on release instead.
                this.mouseLeftButtonDown = true;
                //store the current position of the mouse
                this.mouseOriginalPoint = e.GetPosition(this);
                originalMouseItem = (ListBoxItem) sender;
                //We have to do this, or the DragAndDrop wont work
                e.Handled = true;
                // Focus is given to the item explicitly, since the handled press stops the normal
                // handling.
                draggedItem.Focus();
                // Only items whose content is a TreeElementBase end the rename here.
                var tree = originalMouseItem.Content as TreeElementBase;
                if (tree != null)
                {
                    var s = tree as TreeElementBase;
                    // A press outside any text box ends the rename in progress; a rename of s
                    // starts on release instead.
                    if (LastEditedItem != null && LastEditedItem.EditMe)
                        LastEditedItem.EditMe = false;
                    LastEditedItem = null;
                }
            }
        }

        private void PreviewItemMouseMove(object sender, MouseEventArgs e)
        {
            if (e.OriginalSource is TextBox)
                return;
            //dont respond to a expander props toggle button click
            DependencyObject originalSource = e.OriginalSource as DependencyObject;
            if (originalSource != null)
            {
                for (DependencyObject obj = originalSource; obj != null; obj = VisualTreeHelper.GetParent(obj))
                {
                    if (obj is ToggleButton || obj is TextBox)
                    {
                        return;
                    }
                }
            }

            // Continues only while the button is still held after a press that started on an item.
            if (e.LeftButton == MouseButtonState.Pressed && this.mouseLeftButtonDown)
            {
                //get the current position of the mouse
                Point currentMousePosition = e.GetPosition(this);
                //calculate the distance the mouse has traveled since it was first pressed
                Vector diff = this.mouseOriginalPoint - currentMousePosition;

                // The drag starts once either axis passes its system minimum. For example, with a
                // horizontal minimum of 4, a move of 5 pixels in X qualifies, while 3 pixels in
                // both X and Y does not.
                if ((SystemParameters.MinimumHorizontalDragDistance < Math.Abs(diff.X) ||
                    SystemParameters.MinimumVerticalDragDistance < Math.Abs(diff.Y)))
                {
                    if (e.OriginalSource.GetType() != typeof(TextBox))
                    {
                        this.mouseLeftButtonDown = true;
                        //if the clicked item isn't selected already we want to make it selected (thou this might be changed later when the mouse is lifted)
                        if (originalMouseItem != null && !originalMouseItem.IsSelected)
                        {
                            SelectedItems.Clear();
                            originalMouseItem.IsSelected = true;
                        }

                        // Collects the distinct scenes behind the selected SceneTreeElements.
                        // Several elements of one scene count once, and other element types are
                        // ignored. With zero or several scenes no drag starts. Otherwise the scene
                        // is passed under the Serializable format, and DoDragDrop returns only
                        // when the drag ends.
                        HashSet<SympholightCore.Arrangement.Scene> scenes = new HashSet<SympholightCore.Arrangement.Scene>(
                            SelectedItems.OfType<SceneTreeElement>().Select(a => a.Scene));
                        if (scenes.Count == 1)
                        {
                            DataObject dataObject = new DataObject(DataFormats.Serializable, scenes.First());
                            DragDrop.DoDragDrop(this, dataObject, DragDropEffects.Move); //open the doDragDrop window                        
                        }
                    }
                }
            }
        }

        private void PreviewItemMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (e.OriginalSource is TextBox)
                return;
            //dont respond to a expander props toggle button click
            DependencyObject originalSource = e.OriginalSource as DependencyObject;
            if (originalSource != null)
            {
                for (DependencyObject obj = originalSource; obj != null; obj = VisualTreeHelper.GetParent(obj))
                {
                    if (obj is ToggleButton || obj is TextBox)
                    {
                        return;
                    }
                }
            }

            // Runs only after a press on an item has been recorded.
            if (originalMouseItem != null)
            {
                this.mouseLeftButtonDown = false;
                //check for what keys are pressed, when dealing with multiselection
                if ((Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)) && this.SelectedIndex != -1)
                {
                    var index = this.Items.IndexOf(originalMouseItem.Content);

                    if (index != -1)
                    {
                        // Suppresses per-item selection notifications while the range is added.
                        disableUpdateSelectedItems = true;
                        if (index < this.SelectedIndex)
                        {
                            for (int i = index; i <= this.SelectedIndex; i += 1)
                            {
                                SelectedItems.Add(this.Items[i]);
                            }
                        }
                        else
                        {
                            for (int i = this.SelectedIndex; i <= index; i += 1)
                            {
                                SelectedItems.Add(this.Items[i]);
                            }
                        }

                        disableUpdateSelectedItems = false;
                    }
                    //off then on, so the clicked end of the range is selected and a selection change is raised
                    originalMouseItem.IsSelected = false;

                    originalMouseItem.IsSelected = true;
                }
                else if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    // Ctrl flips only the clicked item and leaves the rest of the selection alone.
                    originalMouseItem.IsSelected = !originalMouseItem.IsSelected;
                }
                else
                {
                    // A plain click on an already selected item collapses a multi-selection to
                    // that item. If it was the only selected item and is editable, a click on its
                    // TextBlock text starts a rename.
                    if (originalMouseItem.IsSelected)
                    {
                        if (SelectedItems.Count > 1)
                        {
                            SelectedItems.Clear();
                            originalMouseItem.IsSelected = true;                                
                        }
                        else
                        {
                            var tree = originalMouseItem.Content as TreeElementBase;
                            if(tree!=null && tree.IsEditable)
                            {
                                if(e.OriginalSource is TextBlock)
                                {
                                    TreeElementBase s = tree as TreeElementBase;                                                                                

                                    s.EditMe = true;
                                    LastEditedItem = s;
                                }
                            }
                        }
                    }
                    else
                    {
                        // A plain click on an unselected item makes it the sole selection.
                        SelectedItems.Clear();
                        originalMouseItem.IsSelected = true;
                    }
                }

                // Handled so ListBoxItem does not apply its own click selection on top of this
                // one.
                e.Handled = true;
            }
        }

        /// <summary>
        /// A double-click toggles IsExpanded for elements that have a Children collection and are
        /// not being renamed. It is marked handled for any TreeElementBase content, even when
        /// nothing toggles.
        /// </summary>
        private void PreviewItemMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.OriginalSource is TextBox)
                return;
            //dont respond to a expander props toggle button click
            DependencyObject originalSource = e.OriginalSource as DependencyObject;
            if (originalSource != null)
            {
                for (DependencyObject obj = originalSource; obj != null; obj = VisualTreeHelper.GetParent(obj))
                {
                    if (obj is ToggleButton || obj is TextBox)
                    {
                        return;
                    }
                }
            }

            ListBoxItem draggedItem = sender as ListBoxItem;
            if (draggedItem != null)
            {
                var tree = draggedItem.Content as TreeElementBase;
                if (tree != null)
                {
                    TreeElementBase s = tree as TreeElementBase;
                    if (!s.EditMe && s.Children != null)
                    {
                        s.IsExpanded = !s.IsExpanded;
                    }
                    e.Handled = true;
                }
            }
        }
    }
}
