using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using Sympholight.Wave3D.LayoutLayers;

namespace Sympholight.ShowDeviceTree
{
    /// <summary>
    /// List box of the show tree: keeps the element being renamed (edit mode), the last selected
    /// item and the layer manager the tree checks locks against, and drags the selected layout
    /// groups (data format ShowTreeData.drag) to merge them.
    /// </summary>
    public class MultiSelectionListBox : ListBox, INotifyPropertyChanged
    {
        private ShowElement editedElement;
        private object lastSelectedItem;
        private Point dragStart;
        private bool dragPossible;

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler EditModeChanged;

        /// <summary>
        /// Raised when a drag of groups ends without a drop.
        /// </summary>
        public event Action DragOperationCancelled;

        internal LayoutLayerManager LayoutLayerManager { get; set; }

        public bool IsInEditMode => editedElement != null && editedElement.EditMe;

        public object LastSelectedItem
        {
            get => lastSelectedItem;
            private set
            {
                if (Equals(lastSelectedItem, value))
                    return;
                lastSelectedItem = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LastSelectedItem)));
            }
        }

        /// <summary>
        /// Starts renaming the element; edit mode ends when the element's EditMe goes back to false.
        /// </summary>
        public void EnableEditMode(ShowElement element)
        {
            if (editedElement != null)
                editedElement.PropertyChanged -= EditedElementPropertyChanged;
            editedElement = element;
            editedElement.PropertyChanged += EditedElementPropertyChanged;
            editedElement.EditMe = true;
            EditModeChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Replaces the selection with the given elements.
        /// </summary>
        public void SetSelection(IEnumerable<ShowElement> elements)
        {
            SelectedItems.Clear();
            if (elements == null)
                return;
            foreach (var element in elements)
                SelectedItems.Add(element);
        }

        /// <summary>
        /// Tells automation clients that the selection or the edited names may have changed.
        /// </summary>
        public void AutomationPeerUpdate()
        {
            (UIElementAutomationPeer.FromElement(this) as ListBoxAutomationPeer)?.InvalidatePeer();
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            LastSelectedItem = e.AddedItems.Count > 0 ? e.AddedItems[e.AddedItems.Count - 1]
                             : (SelectedItems.Count > 0 ? SelectedItems[SelectedItems.Count - 1] : null);
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            dragStart = e.GetPosition(this);
            dragPossible = true;
        }

        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            base.OnPreviewMouseMove(e);
            if (!dragPossible || e.LeftButton != MouseButtonState.Pressed || IsInEditMode)
                return;
            var distance = e.GetPosition(this) - dragStart;
            if (Math.Abs(distance.X) < SystemParameters.MinimumHorizontalDragDistance &&
                Math.Abs(distance.Y) < SystemParameters.MinimumVerticalDragDistance)
                return;

            dragPossible = false;
            var groups = SelectedItems.OfType<GroupShowElement>().Select(element => element.Group).Where(group => group != null).ToList();
            if (groups.Count == 0)
                return;
            var result = DragDrop.DoDragDrop(this, new DataObject(ShowTreeData.drag, groups), DragDropEffects.Move | DragDropEffects.Copy);
            if (result == DragDropEffects.None)
                DragOperationCancelled?.Invoke();
        }

        private void EditedElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(ShowElement.EditMe) || editedElement.EditMe)
                return;
            editedElement.PropertyChanged -= EditedElementPropertyChanged;
            editedElement = null;
            EditModeChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
