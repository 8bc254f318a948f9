using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Sympholight.SetupTab.ProjectSetupTree.Controllers.ViewModel;

namespace Sympholight.SetupTab.ProjectSetupTree.Controllers.View
{
    /// <summary>
    /// Interaktionslogik für ControllerLibrary.xaml
    /// </summary>
    public partial class ControllerLibrary : UserControl
    {
        public ControllerLibrary()
        {
            this.InitializeComponent();
        }

        private void LibraryControllerListOnSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // The hard cast throws if DataContext is set to anything other than
            // ControllerLibraryTreeVm.
            var vm = (ControllerLibraryTreeVm) this.DataContext;
            if (vm != null)
            {
                var treeView = (TreeView) sender;
                var itemSelected = treeView.SelectedItem;
                // Selections that are not ControllerTypeViewModel, including group nodes, set
                // SelectedItem to null.
                vm.SelectedItem = itemSelected as ControllerTypeViewModel;
            }
        }

        private void HandleTreeViewLeftMouseButtonDown(object sender, MouseButtonEventArgs e)
        {
            DependencyObject ancestor = e.OriginalSource as DependencyObject;

            // Iterate up the ancestors until we find a treeviewitem, or no ancestoors left
            while (ancestor != null && !(ancestor is TreeViewItem))
            {
                ancestor = VisualTreeHelper.GetParent(ancestor);
            }
            // If we found no treeviewitem then the user has clicked on a blank area so we need to deselect the treeview
            if (ancestor == null && this._treeView.SelectedItem != null)
            {
                // ContainerFromItem only searches the top level, so a selected nested item is not
                // found and stays selected.
                var check = this._treeView.ItemContainerGenerator.ContainerFromItem(this._treeView.SelectedItem);
                var tvi = check as TreeViewItem;
                if (tvi != null)
                {
                    tvi.IsSelected = false;
                }
            }
        }

        private void HandleTreeViewRightMouseButtonDown(object sender, MouseButtonEventArgs e)
        {
            DependencyObject ancestor = e.OriginalSource as DependencyObject;

            // Iterate up the ancestors until we find a treeviewitem, or no ancestoors left
            while (ancestor != null && !(ancestor is TreeViewItem))
            {
                ancestor = VisualTreeHelper.GetParent(ancestor);
            }
            // If we found a treeviewitem then we need to select this item and let the ContextMenu code determine what we right clicked on.
            var treeViewItem = ancestor as TreeViewItem;
            if (treeViewItem != null)
            {
                treeViewItem.Focus();
                // The event is left unhandled so the tree and its context menu still process the
                // right-click after focus moves to the item.
                e.Handled = false;
            }
            else if (this._treeView.SelectedItem != null)
            {
                // We seem to have right clicked on empty space, so we should deselect
                var check = this._treeView.ItemContainerGenerator.ContainerFromItem(this._treeView.SelectedItem);
                var tvi = check as TreeViewItem;
                if (tvi != null)
                {
                    tvi.IsSelected = false;
                }
            }
        }
    }
}
