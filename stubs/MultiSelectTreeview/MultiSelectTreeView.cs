// Stand-in for the MultiSelectTreeview library: a tree view that keeps a list of selected items
// (Ctrl+click adds to the selection, a plain click replaces it).
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MultiSelectTreeViewLib.Controls
{
    /// <summary>A tree view whose SelectedItems holds every selected item.</summary>
    public class MultiSelectTreeView : TreeView
    {
        public static readonly DependencyProperty SelectedItemsProperty = DependencyProperty.Register(
            nameof(SelectedItems), typeof(IList), typeof(MultiSelectTreeView),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty IsSynchronizedWithCurrentItemProperty =
            System.Windows.Controls.Primitives.Selector.IsSynchronizedWithCurrentItemProperty.AddOwner(typeof(MultiSelectTreeView));

        public MultiSelectTreeView()
        {
            SelectedItems = new ObservableCollection<object>();
            SelectedItemChanged += OnSelectedItemChanged;
        }

        /// <summary>The selected items, in the order they were selected.</summary>
        public IList SelectedItems
        {
            get => (IList)GetValue(SelectedItemsProperty);
            set => SetValue(SelectedItemsProperty, value);
        }

        /// <summary>Whether the selection follows the current item of the items' view.</summary>
        public bool? IsSynchronizedWithCurrentItem
        {
            get => (bool?)GetValue(IsSynchronizedWithCurrentItemProperty);
            set => SetValue(IsSynchronizedWithCurrentItemProperty, value);
        }

        /// <summary>The item selected last.</summary>
        public object LastSelectedItem { get; private set; }

        /// <summary>Raised when SelectedItems changed.</summary>
        public event EventHandler SelectionChanged;

        private void OnSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (e.NewValue == null || SelectedItems == null)
            {
                return;
            }
            if ((Keyboard.Modifiers & ModifierKeys.Control) == 0)
            {
                SelectedItems.Clear();
            }
            if (SelectedItems.Contains(e.NewValue))
            {
                SelectedItems.Remove(e.NewValue);
            }
            else
            {
                SelectedItems.Add(e.NewValue);
            }
            LastSelectedItem = e.NewValue;
            SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new MultiSelectTreeViewItem();
        }
    }

    /// <summary>An item of a MultiSelectTreeView.</summary>
    public class MultiSelectTreeViewItem : TreeViewItem
    {
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new MultiSelectTreeViewItem();
        }
    }

    /// <summary>The text box in which an item's name is edited in place.</summary>
    public class EditTextBox : TextBox
    {
    }
}
